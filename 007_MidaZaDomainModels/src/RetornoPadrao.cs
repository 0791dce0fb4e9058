/*
 * Response model that carries a status code, a message, files and timing fields, plus static
 * factories for common outcomes. Each factory sets cStat to a fixed code and builds xMotivo from a
 * CodeResult or CommonConsts text, trimming it or appending detail as each method shows. CodStatus
 * is a separate property that no factory sets.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using static MidaZa.Domain.Models.CommonConsts;

namespace MidaZa.Domain.Models
{
    public class RetornoPadrao : IOutputCacheContent
    {
        /// <summary>
        /// Walks the exception and its InnerException chain, outermost first, and joins the
        /// messages with commas. An outer "A" wrapping "B" gives "Ocorreu um erro inesperado. -
        /// Errors: A,B"; a null exception leaves the list empty, so only the base text remains.
        /// </summary>
        public static RetornoPadrao AsMotivo999(Exception exception)
        {
            List<string> erros = new List<string>();
            if (exception != null)
            {
                for (var erro = exception; erro != null; erro = erro.InnerException)
                {
                    erros.Add(erro.Message);
                }
            }

            var customMsg = erros.Any() ?
                $" - Errors: {String.Join(",", erros)}" : string.Empty;

            return new RetornoPadrao
            {
                cStat = CommonConsts.UnexpectedErrorStatusCode,
                xMotivo = $"{CommonConsts.UnexpectedErrorDescrStatus}{customMsg}"
            };
        }

        /// <summary>
        /// Appends the detail after one space and then trims, so an empty or null errorMessage
        /// yields just the CodeResult.M0020 text with no trailing space.
        /// </summary>
        public static RetornoPadrao AsMotivoM0020(string errorMessage = "")
        {
            return new RetornoPadrao
            {
                cStat = "M0020",
                xMotivo = $"{CodeResult.M0020} {errorMessage}".Trim()
            };
        }

        /// <summary>
        /// A null or empty argument selects the default CodeResult.M0072 text; any other value
        /// replaces that text after trimming, so whitespace-only input ends up as an empty xMotivo.
        /// </summary>
        public static RetornoPadrao AsMotivoM0072(string xMotivo = "") => new RetornoPadrao
        {
            cStat = "M0072",
            xMotivo = string.IsNullOrEmpty(xMotivo) ? CodeResult.M0072 : xMotivo.Trim()
        };

        /// <summary>
        /// Unlike M0072, the argument is appended to the default text rather than replacing it.
        /// </summary>
        public static RetornoPadrao AsMotivoM0073(string xMotivo = "") => new RetornoPadrao
        {
            cStat = "M0073",
            xMotivo = $"{CodeResult.M0073} {xMotivo}".Trim()
        };

        public static RetornoPadrao AsMotivoNotaNotFound(DateTime? dataAlteracao)
        {
            return new RetornoPadrao
            {
                cStat = "M0018",
                xMotivo = CodeResult.M0018,
                DataAlteracao = dataAlteracao
            };
        }

        public string TimeProcessing { get; set; }
        public string TimeCommunication { get; set; }
        public string TimeDanfe { get; set; }
        public string TimeXml { get; set; }

        public string Arquivo_Danfe { get; set; }
        public string Arquivo_XML { get; set; }
        public bool BdCorrompido { get; set; }
        public bool? Cache { get; set; }
        public string CCCC { get; set; }
        public bool? Central_Contingencia { get; set; }
        public string chNFe { get; set; }
        public string Cod { get; set; }
        public string CodStatus { get; set; }
        public string cStat { get; set; }
        public string CustomTimeToLiveIdentifier { get; set; }
        public DadosNFCe dadosNfceCalculado { get; set; }
        public byte[] Danfe { get; set; }
        public DateTime? DataAlteracao { get; set; }
        public bool DesvioConsumoIndevido { get; set; }
        public string dhRetorno { get; set; }
        public IEnumerable<Excesso> ExcessoList { get; set; }
        /// <summary>
        /// For a nullable bool, default is null, so the flag starts out unknown rather than false.
        /// </summary>
        public bool? ExisteAgendamentoCancelamento { get; set; } = default;
        public string IndicaPDVAutorizacao { get; set; }
        public string IndicaPDVCancInut { get; set; }
        public string IndicaPDVConsulta { get; set; }
        public bool IsCacheable { get; set; }

        public MensagemInteresseSefaz MensagemInteresse { get; set; }

        public string MensagemSEFAZ { get; set; }
        public string nCFe { get; set; }
        public string nProt { get; set; }
        public string nProtAut { get; set; }
        public string nSerieSAT { get; set; }
        public string NumeroSessao { get; set; }
        public IEnumerable<RetornoIntegrador> RetornoIntegradorList { get; set; }

        public string tpEvento { get; set; }
        public string UltimoDocumento { get; set; }
        public bool Usuario_Senha_Invalido { get; set; }
        public string ValorTotalCFe { get; set; }
        public string XmlCompactado { get; set; }
        public string XmlEventoCompactado { get; set; }
        public string xMotivo { get; set; }
        public string xUrlDanfe { get; set; }
        public string xURLDanfeAutorizacao { get; set; }
    }
}
