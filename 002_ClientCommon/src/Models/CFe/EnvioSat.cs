/*
 * Holds the result of a SAT (CF-e) submission and implements IRetornoClient. The status code,
 * reason, XML and timings are kept as public strings, and the getters and setters read and write
 * those same properties. Interface members with no counterpart here are no-ops or return fixed
 * values: false, null or an empty array. A null from GetKeyNfe or GetUrlDanfe therefore means the
 * result has no such data, not a failure.
 */
using Client.Common.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;

namespace Client.Common.Models.CFe
{
    public class EnvioSat : IRetornoClient
    {
        public string TimeProcessing { get; set; }
        public string TimeCommunication { get; set; }
        public string TimeDanfe { get; set; }
        public string TimeXml { get; set; }
        public string cStat { get; set; }
        public bool IsCacheable { get; set; }
        public int? NumeroSessao { get; set; }
        public RetornoPadrao Retorno { get; set; }
        public RetornoPadraoClient RetornoClient { get; set; }
        public string Xml { get; set; }
        public string XmlCompactado { get; set; }
        public string xMotivo { get; set; }
        public bool GetCentralContingencia()
        {
            return false;
        }
        /// <summary>
        /// GetCodStatus and SetCodStatus use the cStat property directly, and GetMotivo and
        /// SetMotivo use xMotivo the same way.
        /// </summary>
        public string GetCodStatus()
        {
            return cStat;
        }
        public bool GetDesvioConsumoIndevido()
        {
            return false;
        }
        public string GetKeyNfe()
        {
            return null;
        }
        public string GetMensagemInteresseCodigo(string codigo)
        {
            return null;
        }
        public string GetMotivo()
        {
            return xMotivo;
        }
        public string GetUrlDanfe()
        {
            return null;
        }
        public string GetXml()
        {
            return Xml;
        }
        public string GetXmlEvento()
        {
            return null;
        }
        /// <summary>
        /// The contingency flag and the XML-return flag are discarded, so GetCentralContingencia
        /// stays false whatever is passed.
        /// </summary>
        public void SetCentralContingencia(bool? centralContingencia)
        {
        }
        public void SetCodStatus(string codStatus)
        {
            cStat = codStatus;
        }
        public void SetDevolveXml(bool? devolveXml)
        {
        }
        public void SetKeyNfe(string keyNfe)
        {
        }
        /// <summary>
        /// An empty array rather than null lets callers test Length without a null check. SetDanfe
        /// stores nothing.
        /// </summary>
        public byte[] GetDanfe()
        {
            return [];
        }
        public void SetDadosNfceCalculado(DadosNFCe dadosNFCe)
        {
        }
        public void SetDanfe(byte[] danfe)
        {
            // No need to implementation!
        }
        public void SetMotivo(string motivo)
        {
            xMotivo = motivo;
        }
        /// <summary>
        /// A zero TimeSpan leaves any earlier value in place. A non-zero value uses the constant
        /// format, so 1.5 seconds becomes "00:00:01.5000000".
        /// </summary>
        public void SetTimeCommunication(TimeSpan timeCommunication)
        {
            if (timeCommunication == default)
                return;

            TimeCommunication = timeCommunication.ToString();
        }
        /// <summary>
        /// TimeDanfe is never set through this method, only by assigning the property directly.
        /// </summary>
        public void SetTimeDanfe(TimeSpan timeDanfe)
        {
            // No need to implementation!
        }
        /// <summary>
        /// Unlike the communication and XML timers, a zero duration is stored here as "00:00:00".
        /// </summary>
        public void SetTimeProcessing(TimeSpan timeProcessing)
        {
            TimeProcessing = timeProcessing.ToString();
        }
        public void SetTimeXml(TimeSpan timeXml)
        {
            if (timeXml == default)
                return;

            TimeXml = timeXml.ToString();
        }
    }
}
