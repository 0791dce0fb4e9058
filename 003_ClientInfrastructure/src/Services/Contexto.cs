/*
 * Exposes query, cancellation, disablement, manifestation and receipt operations under six
 * interfaces. Each call is forwarded unchanged to one injected IOperacoes, and its RetornoPadrao
 * is returned.
 */
using Client.Infrastructure.Interfaces.Services;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.Config;
using System.Threading.Tasks;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Every method awaits the matching IOperacoes call and adds no checks, retries or error
    /// handling, so exceptions from it reach the caller unchanged.
    /// </summary>
    public class Contexto : IConsulta, IInutiliza, ICancela, IManifesta, IManifestaXml, IRecebeNF
    {
        private readonly IOperacoes operacoes;

        /// <summary>
        /// The dependency is stored as given; a null one fails only when a method is first called.
        /// </summary>
        public Contexto(IOperacoes operacoes)
        {
            this.operacoes = operacoes;
        }

        public async Task<RetornoPadrao> CancelaAsync(DadosCancelamento dadosCancelamento)
        {
            return await operacoes.CancelaAsync(dadosCancelamento);
        }

        public async Task<RetornoPadrao> ConsultaAsync(DadosConsulta dadosConsulta, bool bConsulta_PDV, bool bSomente_Consulta = false, bool verificaProcessoIncompleto = true, bool consultaExterna = false, bool consultaGeral = false)
        {
            // Unlike the other methods, this one casts operacoes to IConsulta, so the injected
            // object must also implement IConsulta or the call throws InvalidCastException. All
            // flags, including the defaults, are passed through as received.
            return await ((IConsulta)operacoes).ConsultaAsync(dadosConsulta, bConsulta_PDV, bSomente_Consulta, verificaProcessoIncompleto, consultaExterna, consultaGeral);
        }

        public async Task<RetornoPadrao> GetUltimaNotaAsync(string CNPJ, string serie)
        {
            return await operacoes.GetUltimaNotaAsync(CNPJ, serie);
        }

        public async Task<RetornoPadrao> GetValidadeCertificadoAsync(DadosConsulta dadosConsulta)
        {
            return await operacoes.GetValidadeCertificadoAsync(dadosConsulta);
        }

        public async Task<RetornoPadrao> InutilizaAsync(DadosInutilizacao dadosInutilizacao)
        {
            return await operacoes.InutilizaAsync(dadosInutilizacao);
        }

        public async Task<RetornoPadrao> ManifestaAsync(DadosCancelamento dadosManifestacao)
        {
            return await operacoes.ManifestaAsync(dadosManifestacao);
        }

        /// <summary>
        /// The SemNFe variants take the same payload types as their counterparts and differ only in
        /// which IOperacoes member they reach.
        /// </summary>
        public async Task<RetornoPadrao> ManifestaSemNFeAsync(DadosCancelamento dadosManifestacao)
        {
            return await operacoes.ManifestaSemNFeAsync(dadosManifestacao);
        }

        public async Task<RetornoPadrao> ManifestaXmlAsync(DadosXml dadosXml)
        {
            return await operacoes.ManifestaXmlAsync(dadosXml);
        }

        public async Task<RetornoPadrao> ManifestaXmlSemNFeAsync(DadosXml dadosXml)
        {
            return await operacoes.ManifestaXmlSemNFeAsync(dadosXml);
        }

        public async Task<RetornoPadrao> RecebeNFAsync(DadosXml dadosXML)
        {
            return await operacoes.RecebeNFAsync(dadosXML);
        }
    }
}
