/*
 * Adapts the RetornoPadrao response model to IRetornoClient by exposing its fields through get and
 * set methods. Most members pass values straight through. The rest apply rules: nullable inputs
 * decide whether stored values are kept or cleared, zero durations are ignored, and times are
 * stored as TimeSpan strings. Call SetDevolveXml and SetUlrDanfe after the XML and URL are filled,
 * since these methods can only clear values.
 */
using Client.Common.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using Client.Common.Models.IntegradorFiscal;

namespace Client.Common.Models
{
    public class RetornoPadraoClient : RetornoPadrao, IRetornoClient
    {
        /// <summary>
        /// A null Central_Contingencia reads as false, so callers can't tell an unset value from
        /// false.
        /// </summary>
        public bool GetCentralContingencia()
        {
            if (!Central_Contingencia.HasValue)
            {
                return false;
            }

            return Central_Contingencia.Value;
        }

        public string GetCodStatus()
        {
            return cStat;
        }

        public byte[] GetDanfe()
        {
            return Danfe;
        }

        public bool GetDesvioConsumoIndevido()
        {
            return DesvioConsumoIndevido;
        }

        public string GetKeyNfe()
        {
            return chNFe;
        }

        public string GetMotivo()
        {
            return xMotivo;
        }

        public string GetUrlDanfe()
        {
            return xUrlDanfe;
        }

        public string GetXml()
        {
            return XmlCompactado;
        }

        public string GetXmlEvento()
        {
            return XmlEventoCompactado;
        }

        /// <summary>
        /// A null argument leaves the current value unchanged instead of clearing it.
        /// </summary>
        public void SetCentralContingencia(bool? centralContingencia)
        {
            if(!centralContingencia.HasValue)
            {
                return;
            }

            Central_Contingencia = centralContingencia.Value;
        }

        public void SetCodStatus(string codStatus)
        {
            cStat = codStatus;
        }

        public void SetDadosNfceCalculado(DadosNFCe dadosNFCe)
        {
            dadosNfceCalculado = dadosNFCe;
        }

        public void SetDanfe(byte[] danfe)
        {
             Danfe = danfe;
        }

        /// <summary>
        /// Null and false both clear the two compacted XML fields; only true keeps them.
        /// </summary>
        public void SetDevolveXml(bool? devolveXml)
        {
            if (!devolveXml.GetValueOrDefault())
            {
                XmlCompactado = null;
                XmlEventoCompactado = null;
            }    
        }

        public void SetKeyNfe(string keyNfe)
        {
            chNFe = keyNfe;
        }

        public void SetMotivo(string motivo)
        {
            xMotivo = motivo;
        }

        /// <summary>
        /// TimeSpan.Zero is skipped, so an unmeasured step keeps its earlier value. Otherwise the
        /// constant "c" format is stored: 1.5 seconds becomes "00:00:01.5000000".
        /// </summary>
        public void SetTimeCommunication(TimeSpan timeCommunication)
        {
            if(timeCommunication == default)
            {
                return;
            }

            TimeCommunication = timeCommunication.ToString();
        }

        public void SetTimeDanfe(TimeSpan timeDanfe)
        {
            if(timeDanfe == default)
            {
                return;
            }

            TimeDanfe = timeDanfe.ToString();
        }

        /// <summary>
        /// Unlike the other timing setters, this one also writes zero, giving "00:00:00".
        /// </summary>
        public void SetTimeProcessing(TimeSpan timeProcessing)
        {
            TimeProcessing = timeProcessing.ToString();
        }

        public void SetTimeXml(TimeSpan timeXml)
        {
            if(timeXml == default)
            {
                return;
            }

            TimeXml = timeXml.ToString();
        }

        /// <summary>
        /// Both branches clear the URL, so the effect matches SetDevolveXml: null or false drops
        /// it, and true keeps it.
        /// </summary>
        public void SetUlrDanfe(bool? devolveXml)
        {
            if(!devolveXml.HasValue)
            {
                xUrlDanfe = null;
                return;
            }

            if(!devolveXml.Value)
            {
                xUrlDanfe = null;
            }
        }

        /// <summary>
        /// Returns Descricao when the Codigo of MensagemInteresse equals codigo under ordinal
        /// comparison. For a non-null codigo, a missing MensagemInteresse or a different code
        /// returns null.
        /// </summary>
        public string GetMensagemInteresseCodigo(string codigo)
        {
            if(MensagemInteresse?.Codigo == codigo)
            {
                return MensagemInteresse.Descricao;
            }
            return null;
        }
    }
}
