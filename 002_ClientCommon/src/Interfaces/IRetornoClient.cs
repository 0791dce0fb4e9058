/*
 * Mutable result of a client operation, read through getters and filled through setters. It holds
 * status code, reason, key, XML and event XML, DANFE bytes and URL, contingency and consumption
 * flags, and timings for communication, processing, XML and DANFE.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;

namespace Client.Common.Interfaces
{
    public interface IRetornoClient
    {
        bool GetCentralContingencia();

        string GetCodStatus();

        byte[] GetDanfe();

        bool GetDesvioConsumoIndevido();

        string GetKeyNfe();

        string GetMensagemInteresseCodigo(string codigo);

        string GetMotivo();

        string GetUrlDanfe();

        string GetXml();

        string GetXmlEvento();

        bool IsCacheable { get; set; }

        /// <summary>
        /// Takes bool?, while GetCentralContingencia returns bool, so each implementation decides
        /// what a null becomes.
        /// </summary>
        void SetCentralContingencia(bool? centralContingencia);

        void SetCodStatus(string codStatus);

        void SetDadosNfceCalculado(DadosNFCe dadosNFCe);

        void SetDanfe(byte[] danfe);

        void SetDevolveXml(bool? devolveXml);

        void SetKeyNfe(string keyNfe);

        void SetMotivo(string motivo);

        void SetTimeCommunication(TimeSpan timeCommunication);

        void SetTimeDanfe(TimeSpan timeDanfe);

        void SetTimeProcessing(TimeSpan timeProcessing);

        void SetTimeXml(TimeSpan timeXml);
    }
}
