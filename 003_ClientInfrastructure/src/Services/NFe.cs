using Client.Common;
using Client.Common.External.Model;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services.Core;
using DanfeGenerator.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// The NF-e (model 55) operations: each validates the issuer, posts to the cloud's
    /// api/NFWebApi/... path as NFCe and NFEntrada post theirs, and stores the answers that close
    /// a note (authorization, cancellation, voiding, correction letter) against it.
    /// </summary>
    public class NFe(IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate, IDanfeFactory danfeFactory, IHttpClientEvo httpClient)
        : AbstractProduto(unitOfWork, loggerDelegate, new UtilCommon(unitOfWork, loggerDelegate, danfeFactory), httpClient)
    {
        private const string Api = "api/NFWebApi/";

        public async Task<RetornoPadrao> AssinarXMLAsync(DadosXml dadosXml) => await EnviaCloudAsync<RetornoPadrao>(dadosXml, Api + "AssinarXML");

        public async Task<RetornoPadrao> AtorInteressadoAsync(DadosCancelamento dadosEvento) => await EnviaCloudAsync<RetornoPadrao>(dadosEvento, Api + "AtorInteressado");

        public async Task<RetornoPadrao> EventoEntregaAsync(DadosCancelamento dadosEvento) => await EnviaCloudAsync<RetornoPadrao>(dadosEvento, Api + "EventoEntrega");

        public async Task<IEnumerable<DadosConsultaEventoInsucesso>> ConsultaEventoEntregaAsync(DadosCancelamento dadosEvento)
            => await EnviaCloudAsync<List<DadosConsultaEventoInsucesso>>(dadosEvento, Api + "ConsultaEventoEntrega");

        public async Task<RetornoConsultaCadastral> ConsultaCadastroAsync(DadosConsultaCadastral dadosConsulta)
            => await EnviaCloudAsync<RetornoConsultaCadastral>(dadosConsulta, Api + "ConsultaCadastro", dadosConsulta.CNPJSolicitante);

        public async Task<List<RetornoEfdReinf>> Envia_EFD_ReinfAsync(DadosEFdReinf dadosEFdReinf)
            => await EnviaCloudAsync<List<RetornoEfdReinf>>(dadosEFdReinf, Api + "Envia_EFD_Reinf", dadosEFdReinf.CNPJ);

        public async Task<CabecalhoChavesDestinacao> GetChaves_ManifestacaoAsync(ConsultaDestinacao consultaDestinacao)
            => await EnviaCloudAsync<CabecalhoChavesDestinacao>(consultaDestinacao, Api + "GetChaves_Manifestacao", consultaDestinacao.CNPJ);

        public async Task<IEnumerable<NotaDetalheRetorno>> GetByStatusAlteracaoAsync(DadosConsulta dadosConsulta) => await ListaNotasAlteradasAsync(dadosConsulta, TipoProduto.NFe);

        public async Task<RetornoPadrao> GetUltimaNotaAsync(string CNPJ, string serie)
            => await EnviaCloudAsync<RetornoPadrao>(new { CNPJ }, ConstsApi.ApiGetUltimaNota, CNPJ, TipoHttp.Get, $"?cnpj={CNPJ}&serie={serie}&modelo=55");

        /// <summary>
        /// Authorizes the signed XML (recebeNFeEntrada also books it as an incoming note of the
        /// recipient), prints the DANFE and stores the answer.
        /// </summary>
        public async Task<RetornoPadrao> AutorizaAsync(DadosXml dadosXml, bool recebeNFeEntrada)
        {
            retorno = await EnviaCloudAsync<RetornoPadrao>(dadosXml, Api + (recebeNFeEntrada ? "AutorizaERecebeNFeEntrada" : "Autoriza"));
            return await FinalizaAsync(retorno, TipoProcessamento.Autorizacao, retorno?.chNFe, dadosXml.Xml, dadosXml);
        }

        /// <summary>
        /// Sends a note issued in EPEC contingency, kept in the pending authorizations.
        /// </summary>
        public async Task<RetornoPadrao> AutorizaDpecAsync(long idContingencia)
        {
            var item = await _unitOfWork.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(idContingencia);
            if (item is null)
                return msgErros.RetornaErro(CodigosErro.ErroGenerico, $"Contingência {idContingencia} não encontrada");

            retorno = await AutorizaAsync(new DadosXml { Xml = item.xml, GeraDanfe = false }, false);
            if (ConstsCommon.CodStatusFinalAutorizacao.Contains(retorno?.cStat))
                item.Lx_status = (int)StatusContingencia.Enviado;
            item.retorno = Common.Helpers.JsonSerializerHelper.Serialize(retorno);
            await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);
            return retorno;
        }

        public async Task<RetornoPadrao> CancelaAsync(DadosCancelamento dadosCancelamento)
            => await FinalizaAsync(await EnviaCloudAsync<RetornoPadrao>(dadosCancelamento, Api + "Cancela"), TipoProcessamento.Cancelamento, dadosCancelamento.ChNFe);

        public async Task<RetornoPadrao> CartaCorrecaoAsync(DadosCancelamento dadosEvento)
            => await FinalizaAsync(await EnviaCloudAsync<RetornoPadrao>(dadosEvento, Api + "CartaCorrecao"), TipoProcessamento.Evento, dadosEvento.ChNFe);

        public async Task<RetornoPadrao> InutilizaAsync(DadosInutilizacao dadosInutilizacao)
        {
            retorno = await EnviaCloudAsync<RetornoPadrao>(dadosInutilizacao, Api + "Inutiliza", dadosInutilizacao.Cnpj);
            if (ConstsCommon.CodStatusFinalInutilizacao.Contains(retorno?.cStat))
                await _utilRetorno.Salva_Retorno_AutorizacaoAsync(TipoProduto.NFe, TipoProcessamento.Inutilizacao, dadosInutilizacao.NNfIni, dadosInutilizacao.Serie, dadosInutilizacao.Cnpj, "", retorno, _dadosAutorizacao.UrlAutorizacao);
            return retorno;
        }

        public async Task<RetornoPadrao> ConsultaAsync(DadosConsulta dadosConsulta, bool bConsulta_PDV, bool bSomente_Consulta = true, bool verificaProcessoIncompleto = true, bool consultaExterna = false, bool consultaGeral = false)
        {
            retorno = await EnviaCloudAsync<RetornoPadrao>(dadosConsulta, Api + (bSomente_Consulta ? "ConsultaNFeNumero" : "ConsultaNFe") + (consultaGeral ? "Geral" : ""), dadosConsulta.Cnpj);
            return await FinalizaAsync(retorno, TipoProcessamento.Consulta, retorno?.chNFe, null, dadosConsulta);
        }

        /// <summary>
        /// Stores a final answer against its note and prints the DANFE of an authorized one.
        /// </summary>
        private async Task<RetornoPadrao> FinalizaAsync(RetornoPadrao resposta, TipoProcessamento tipoProcessamento, string chave, string xml = null, MidaZa.Domain.Models.RequestPayload.DadosBase danfe = null)
        {
            var final = ConstsCommon.CodStatusFinalAutorizacao.Contains(resposta?.cStat) || ConstsCommon.CodStatusFinalCancelamento.Contains(resposta?.cStat);
            if (final && chave?.Length == 44)
                await _utilRetorno.Salva_Retorno_AutorizacaoAsync(TipoProduto.NFe, tipoProcessamento, long.Parse(UtilCommon.GetnfNumeroByChave(chave)), int.Parse(UtilCommon.GetSerieByChave(chave)),
                    UtilCommon.GetCNPJByChave(chave), xml, resposta, _dadosAutorizacao.UrlAutorizacao);

            if (final && danfe is not null && ConstsCommon.CodStatusFinalAutorizacao.Contains(resposta.cStat))
            {
                await _utilRetorno.Gera_DanfeAsync(resposta, danfe.GeraDanfe, danfe.GeraDanfe56mm, danfe.TpDanfe, null, danfe.ExtensaoDanfe);
                if (danfe.DevolveXml != true)
                    resposta.XmlCompactado = null;
            }

            return resposta;
        }
    }
}
