/*
 * Runs the NF-e operations through the cloud's api/NFWebApi/ paths. Plain events are posted as
 * they are. Typed queries go through a wrapper that turns a refusal before sending into an answer
 * of their own type. Authorization, query and cancellation pass through FinalizaAsync, which
 * stores a final answer against the note, prints the DANFE of an authorized one and saves the
 * DANFE and the XML. Voiding stores its answer only when the code is final.
 */
using Client.Common;
using Client.Common.Exceptions;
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
    /// a note (authorization, cancellation, voiding) against it.
    /// </summary>
    public class NFe(IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate, IDanfeFactory danfeFactory, IHttpClientEvo httpClient)
        : AbstractProduto(unitOfWork, loggerDelegate, new UtilCommon(unitOfWork, loggerDelegate, danfeFactory), httpClient)
    {
        /// <summary>
        /// Every operation path is this prefix plus the operation name.
        /// </summary>
        private const string Api = "api/NFWebApi/";

        /// <summary>
        /// The product id placed in the last-note query.
        /// </summary>
        protected override TipoProduto Produto => TipoProduto.NFe;

        /// <summary>
        /// These three posts pass no CNPJ, and the cloud's answer is returned as it is.
        /// </summary>
        public async Task<RetornoPadrao> AssinarXMLAsync(DadosXml dadosXml) => await EnviaCloudAsync<RetornoPadrao>(dadosXml, Api + "AssinarXML");

        public async Task<RetornoPadrao> AtorInteressadoAsync(DadosCancelamento dadosEvento) => await EnviaCloudAsync<RetornoPadrao>(dadosEvento, Api + "AtorInteressado");

        public async Task<RetornoPadrao> EventoEntregaAsync(DadosCancelamento dadosEvento) => await EnviaCloudAsync<RetornoPadrao>(dadosEvento, Api + "EventoEntrega");

        /// <summary>
        /// A refusal comes back as a one-element list marked IndicaErro, which carries the code and
        /// the reason.
        /// </summary>
        public async Task<IEnumerable<DadosConsultaEventoInsucesso>> ConsultaEventoEntregaAsync(DadosCancelamento dadosEvento)
            => await EnviaCloudAsync(dadosEvento, "ConsultaEventoEntrega", null, recusa => new List<DadosConsultaEventoInsucesso> { new() { CodStatus = recusa.cStat, DescrStatus = recusa.xMotivo, IndicaErro = true } });

        public async Task<RetornoConsultaCadastral> ConsultaCadastroAsync(DadosConsultaCadastral dadosConsulta)
            => await EnviaCloudAsync(dadosConsulta, "ConsultaCadastro", dadosConsulta.CNPJSolicitante, recusa => new RetornoConsultaCadastral { RetornoPadrao = recusa });

        public async Task<List<RetornoEfdReinf>> Envia_EFD_ReinfAsync(DadosEFdReinf dadosEFdReinf)
            => await EnviaCloudAsync(dadosEFdReinf, "Envia_EFD_Reinf", dadosEFdReinf.CNPJ, recusa => new List<RetornoEfdReinf> { new() { codigo = recusa.cStat, descricao = recusa.xMotivo } });

        public async Task<CabecalhoChavesDestinacao> GetChaves_ManifestacaoAsync(ConsultaDestinacao consultaDestinacao)
            => await EnviaCloudAsync(consultaDestinacao, "GetChaves_Manifestacao", consultaDestinacao.CNPJ, recusa => new CabecalhoChavesDestinacao { xMotivo = $"{recusa.cStat} - {recusa.xMotivo}" });

        /// <summary>
        /// An answer of its own type: a refusal before sending (an unknown or inactive issuer)
        /// comes back in it.
        /// </summary>
        private async Task<T> EnviaCloudAsync<T>(object dados, string operacao, string cnpj, Func<RetornoPadrao, T> recusa) where T : class
        {
            try
            {
                // Only RetornoPadraoException is turned into the refusal answer. Any other
                // exception reaches the caller.
                return await EnviaCloudAsync<T>(dados, Api + operacao, cnpj);
            }
            catch (RetornoPadraoException ex)
            {
                return recusa(ex.RetornoPadrao);
            }
        }

        public async Task<IEnumerable<NotaDetalheRetorno>> GetByStatusAlteracaoAsync(DadosConsulta dadosConsulta) => await ListaNotasAlteradasAsync(dadosConsulta, TipoProduto.NFe);

        /// <summary>
        /// The cloud answers the last number in plain digits, as UltimoDocumentoWorker reads it.
        /// </summary>
        public async Task<RetornoPadrao> GetUltimaNotaAsync(string CNPJ, string serie)
        {
            try
            {
                // A GET with the product id, the CNPJ and the series. The number is read as a
                // JsonNode and returned as text, and a null node gives a null UltimoDocumento.
                var ultima = await EnviaCloudAsync<System.Text.Json.Nodes.JsonNode>(new { CNPJ }, ConstsApi.ApiGetUltimaNota, CNPJ, TipoHttp.Get, $"?IdProduto={(int)Produto}&Cnpj={CNPJ}&Serie={serie}");
                return new RetornoPadrao { UltimoDocumento = ultima?.ToString() };
            }
            catch (RetornoPadraoException ex)
            {
                // A refusal before sending is returned as the result.
                return ex.RetornoPadrao;
            }
        }

        /// <summary>
        /// Authorizes the signed XML (recebeNFeEntrada also books it as an incoming note of the
        /// recipient), prints the DANFE and stores the answer.
        /// </summary>
        public async Task<RetornoPadrao> AutorizaAsync(DadosXml dadosXml, bool recebeNFeEntrada)
        {
            // recebeNFeEntrada picks the AutorizaERecebeNFeEntrada endpoint. The key for storing
            // comes from the answer, and the request's options drive the DANFE.
            retorno = await EnviaCloudAsync<RetornoPadrao>(dadosXml, Api + (recebeNFeEntrada ? "AutorizaERecebeNFeEntrada" : "Autoriza"));
            return await FinalizaAsync(retorno, TipoProcessamento.Autorizacao, retorno?.chNFe, dadosXml.Xml, dadosXml);
        }

        /// <summary>
        /// Sends a note issued in EPEC contingency, kept in the pending authorizations.
        /// </summary>
        public async Task<RetornoPadrao> AutorizaDpecAsync(long idContingencia)
        {
            // An unknown id returns an error, and nothing is sent.
            var item = await _unitOfWork.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(idContingencia);
            if (item is null)
                return msgErros.RetornaErro(CodigosErro.ErroGenerico, $"Contingência {idContingencia} não encontrada");

            // The note is resent through AutorizaAsync without a DANFE, so FinalizaAsync stores a
            // final answer.
            retorno = await AutorizaAsync(new DadosXml { Xml = item.xml, GeraDanfe = false }, false);
            // The entry becomes Enviado only on a final authorization. The whole answer is saved
            // as JSON either way.
            if (ConstsCommon.CodStatusFinalAutorizacao.Contains(retorno?.cStat))
                item.Lx_status = (int)StatusContingencia.Enviado;
            item.retorno = Common.Helpers.JsonSerializerHelper.Serialize(retorno);
            await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);
            return retorno;
        }

        public async Task<RetornoPadrao> CancelaAsync(DadosCancelamento dadosCancelamento)
            => await FinalizaAsync(await EnviaCloudAsync<RetornoPadrao>(dadosCancelamento, Api + "Cancela"), TipoProcessamento.Cancelamento, dadosCancelamento.ChNFe);

        public async Task<RetornoPadrao> CartaCorrecaoAsync(DadosCancelamento dadosEvento) => await EnviaCloudAsync<RetornoPadrao>(dadosEvento, Api + "CartaCorrecao");

        public async Task<RetornoPadrao> InutilizaAsync(DadosInutilizacao dadosInutilizacao)
        {
            retorno = await EnviaCloudAsync<RetornoPadrao>(dadosInutilizacao, Api + "Inutiliza", dadosInutilizacao.Cnpj);
            // The answer is stored against NNfIni only when its code is a final voiding.
            if (ConstsCommon.CodStatusFinalInutilizacao.Contains(retorno?.cStat))
                await _utilRetorno.Salva_Retorno_AutorizacaoAsync(TipoProduto.NFe, TipoProcessamento.Inutilizacao, dadosInutilizacao.NNfIni, dadosInutilizacao.Serie, dadosInutilizacao.Cnpj, "", retorno, _dadosAutorizacao.UrlAutorizacao);
            return retorno;
        }

        public async Task<RetornoPadrao> ConsultaAsync(DadosConsulta dadosConsulta, bool bConsulta_PDV, bool bSomente_Consulta = true, bool verificaProcessoIncompleto = true, bool consultaExterna = false, bool consultaGeral = false)
        {
            // The endpoint name is built from the flags. bSomente_Consulta and consultaGeral both
            // true give "ConsultaNFeNumeroGeral", and both false give "ConsultaNFe".
            retorno = await EnviaCloudAsync<RetornoPadrao>(dadosConsulta, Api + (bSomente_Consulta ? "ConsultaNFeNumero" : "ConsultaNFe") + (consultaGeral ? "Geral" : ""), dadosConsulta.Cnpj);
            return await FinalizaAsync(retorno, TipoProcessamento.Consulta, retorno?.chNFe, null, dadosConsulta);
        }

        /// <summary>
        /// Stores a final answer against its note, prints the DANFE of an authorized one and saves it
        /// and its XML in the configured folders.
        /// </summary>
        private async Task<RetornoPadrao> FinalizaAsync(RetornoPadrao resposta, TipoProcessamento tipoProcessamento, string chave, string xml = null, MidaZa.Domain.Models.RequestPayload.DadosBase danfe = null)
        {
            // Only a final authorization or cancellation with a 44-character key is stored. A
            // missing or shorter key skips the storage.
            var final = ConstsCommon.CodStatusFinalAutorizacao.Contains(resposta?.cStat) || ConstsCommon.CodStatusFinalCancelamento.Contains(resposta?.cStat);
            if (final && chave?.Length == 44)
                await _utilRetorno.Salva_Retorno_AutorizacaoAsync(TipoProduto.NFe, tipoProcessamento, long.Parse(UtilCommon.GetnfNumeroByChave(chave)), int.Parse(UtilCommon.GetSerieByChave(chave)),
                    UtilCommon.GetCNPJByChave(chave), xml, resposta, _dadosAutorizacao.UrlAutorizacao);

            // The DANFE is made only when options were passed and the code is a final
            // authorization.
            if (final && danfe is not null && ConstsCommon.CodStatusFinalAutorizacao.Contains(resposta.cStat))
            {
                await _utilRetorno.Gera_DanfeAsync(resposta, danfe.GeraDanfe, danfe.GeraDanfe56mm, danfe.TpDanfe, null, danfe.ExtensaoDanfe);
                // The settings are read on every call. The folders are used only when
                // Permite_Salvar_XML_Danfe is 1; otherwise empty paths are passed.
                var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();
                _utilRetorno.Salva_Danfe_XML(resposta, danfe.DevolveXml, config?.Permite_Salvar_XML_Danfe == 1 ? config.PathDanfe : "", config?.Permite_Salvar_XML_Danfe == 1 ? config.PathXML : "", danfe.ExtensaoDanfe);
                // The XML stays in the answer only when devolveXml is true.
                if (danfe.DevolveXml != true)
                    resposta.XmlCompactado = null;
            }

            return resposta;
        }
    }
}
