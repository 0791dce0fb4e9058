/*
 * Contract for a CF-e handler, generic over the request payload. It builds and schema-checks the
 * XML, sends it with issuer data and a serial number, parses and treats the SAT reply, and queries
 * by number and series or by protocol.
 */
using Client.Common.External.Model;
using Client.Common.Models;
using MidaZa.Domain.Models.Config;
using System.Xml.Linq;

namespace Client.Interfaces
{
    public interface ICfeHandler<TPayload>
    {
        Task<RetornoPadraoClient> ConsultaNumeroSerieAsync(long numeroCfe, int serieCfe);
        Task<RetornoPadraoClient> ConsultaProtocoloAsync(string protocolo);
        Task<RetornoPadraoClient> EnviarDadosCfeAsync(TPayload payload, DadosEmissor emissor, string numeroSerie);
        RetornoSat ExecuteParse(string retornoSat);
        /// <summary>
        /// Also returns the built XML and the time that schema validation took.
        /// </summary>
        Task<(RetornoPadraoClient retornoPadraoClient, XDocument envXml, TimeSpan tempoValidacaoSchema)> GenerateAndValidateXmlSchemaAsync(TPayload payload, SefazActionSchema sefazActionSchema);
        Task<int> GetSessionAsync();
        void SetJsonTableIntegracao(VALNENEX.JsonTable jsonTableIntegracao);
        Task<RetornoPadraoClient> TreatsCfeReturnAsync(string xmlCfe, RetornoSat retornoSat, string retornoCfe, string cnpjCpf, string email);
    }
}
