/*
 * Turns a SEFAZ response into a StatusNota by reading its last cStat element and looking it up in
 * a code table. The constructor builds the table once per instance, putting shared codes first and
 * then codes supplied by the subclass. A missing, blank or unmapped code falls back to
 * GetStatusRejeicaoDefault, which subclasses may override.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System.Collections.Generic;
using System.Xml.Linq;

namespace XmlFactory.Handlers
{
    public abstract class StatusNotaHandlerBase : IStatusNotaHandler
    {
        /// <summary>
        /// Keys are cStat strings such as "100", and lookups are exact string matches.
        /// </summary>
        private readonly IDictionary<string, StatusNota> _sefazStatusCodeConverter;

        /// <summary>
        /// Called from the base constructor before the subclass constructor body runs, so it cannot
        /// rely on fields the subclass sets there. Returning null adds nothing.
        /// </summary>
        protected abstract IDictionary<string, StatusNota> GetSpecificStatusDefinitions();

        // https://www.nfe.fazenda.gov.br/portal/exibirArquivo.aspx?conteudo=tPN0wu1VAdA=
        // tabela que deve ser buscar os status aqui: EXIGÊNCIAS DE LEIAUTE E PADRÕES MÍNIMOS DA SEFAZ
        private static IDictionary<string, StatusNota> InitializeSefazStatusCode()
        {
            return new Dictionary<string, StatusNota>
            {
                { "100", StatusNota.Emitida_DocumentoAutorizado },
                { "101", StatusNota.Cancelada },
                // inutilizar
                { "102", StatusNota.Inutilizada_Pendente },
                { "110", StatusNota.Denegada },
                { "135", StatusNota.Cancelada },
                { "136", StatusNota.Cancelada },
                { "150", StatusNota.Emitida_DocumentoAutorizado },
                { "155", StatusNota.Cancelada },
                { "205", StatusNota.Denegada },
                { "301", StatusNota.Denegada },
                { "302", StatusNota.Denegada },
                { "303", StatusNota.Denegada },
                { "307", StatusNota.Denegada },
                { "999", StatusNota.Erro_ConsultarNovamente },
            };
        }

        protected virtual StatusNota GetStatusRejeicaoDefault()
        {
            return StatusNota.Rejeitada;
        }

        public StatusNota GetStatusNota(XDocument xmlSefazResponse)
        {
            string cStat = xmlSefazResponse.GetLastElementByName("cStat")?.Value;

            if (string.IsNullOrWhiteSpace(cStat))
                return GetStatusRejeicaoDefault();

            // For example, "135" maps to Cancelada, while an unlisted code such as "204" gets the
            // default status.
            if (!_sefazStatusCodeConverter.TryGetValue(cStat, out StatusNota statusNota))
                statusNota = GetStatusRejeicaoDefault();

            return statusNota;
        }

        protected StatusNotaHandlerBase()
        {
            _sefazStatusCodeConverter = InitializeSefazStatusCode();

            var otherStatusCodes = GetSpecificStatusDefinitions();

            if (otherStatusCodes != null)
                foreach (var item in otherStatusCodes)
                {
                    // Dictionary.Add throws ArgumentException on a duplicate key. Subclasses can
                    // therefore add new codes but cannot remap one already in the shared table.
                    _sefazStatusCodeConverter.Add(item.Key, item.Value);
                }
        }
    }
}
