/*
 * Exposes the MID web API: status, server access, download scheduling, queries, certificate and
 * coupon operations. Most endpoints pass straight through to a per-request Mid service. Each
 * controller instance builds its own NFCe and Mid services bound to the caller's IP address, so
 * nothing is shared between requests. AgendarDownloadAsync is the only stateful path: it stores
 * its outcome in the result field and may retry once through ReenviarAsync after loading a new
 * issuer. AcessoServidorAsync and ListaCodigosStatusSefazAsync read repositories directly and log
 * failures instead of throwing.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Extensions;
using Client.Handler;
using Client.Helpers;
using Client.Helpers.Login;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Repositories;
using Client.Infrastructure.Services;
using Client.Interfaces;
using Client.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Client.Controllers.API
{
    [ApiController]
    [Route("[controller]")]
    public class MidController : ControllerBase
    {
        /// <summary>
        /// Adapter used to load a new issuer during the download retry and to refresh the Sefaz
        /// status table when it is empty.
        /// </summary>
        private readonly IAdapter _defaultAdapter;
        private readonly ILogger<MidController> _logger;
        private readonly ILoggerAdapter _loggerAdapter;
        private readonly Client.Infrastructure.Services.Mid _mid;
        private readonly NFCe _nfce;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Shared by AgendarDownloadAsync and ReenviarAsync, so ReenviarAsync can overwrite its
        /// Mensagem when loading the new issuer fails; it lives as long as the controller instance.
        /// </summary>
        private DadosAgendamentoDownloadXml result;

        /// <summary>
        /// Decides whether AgendarDownloadAsync should run again. It returns true only when
        /// retrying is allowed, the last scheduling call reported a new issuer, and that issuer
        /// loaded without error.
        /// </summary>
        private async Task<bool> ReenviarAsync(bool reenviarFaltaCnpj)
        {
            if (!reenviarFaltaCnpj)
                return false;

            if (string.IsNullOrEmpty(_nfce.CarregarNovoEmissor))
                return false;

            var msgErros = new Erros();

            var novoEmissor = _nfce.CarregarNovoEmissor;
            // The pending issuer is cleared before loading, so a later call in the same request
            // does not try to load it again, even if loading fails.
            _nfce.CarregarNovoEmissor = "";

            var erro = await _defaultAdapter.Carrega_EmissorAsync(novoEmissor);
            if (!string.IsNullOrEmpty(erro))
            {
                // On failure the scheduling result is kept, but its message is replaced with the
                // XML047 error text built from the adapter's error, and no retry happens.
                result.Mensagem = msgErros.RetornaErro(CodigosErro.XML047_ErrorReading, erro).xMotivo;
                return false;
            }
            return true;
        }


        public MidController(IUnitOfWork unitOfWork, IHttpContextAccessor httpContextAccessor, IAdapter defaultAdapter, ILogger<MidController> logger)
        {
            _unitOfWork = unitOfWork;

            _logger = logger;
            // Sets a context id on the logger so that entries from this request can be grouped
            // together.
            _logger.InitializeContextId();
            _loggerAdapter = new LoggerDelegate(_logger);

            _defaultAdapter = defaultAdapter;

            // The caller's IP is read once here and handed to both services. This needs an active
            // HttpContext, so the controller only works inside a request.
            var _ipOrigem = HttpRequestHelper.GetIPAdress(httpContextAccessor.HttpContext.Request);
            _nfce = new NFCe(_unitOfWork, _ipOrigem, _loggerAdapter, null, null);
            _mid = new Client.Infrastructure.Services.Mid(_unitOfWork, _ipOrigem, _loggerAdapter);

        }

        #region Endpoints

        [HttpGet("AcessoServidor")]
        public async Task<RetornoConsultaStatus> AcessoServidorAsync()
        {
            // Starts with no server access, so a failure in either repository read still returns a
            // valid object with access 0.
            var oRetorno = new RetornoConsultaStatus() { Indica_Acesso_Servidor = 0 };

            try
            {
                var dados_emissorprincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
                oRetorno.Indica_Acesso_Servidor = dados_emissorprincipal.Indica_Acesso_Servidor;

                var dadosemit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(dados_emissorprincipal.CNPJ);
                var empresa = JsonSerializerHelper.Deserialize<MidaZa.Domain.Models.Config.DadosEmissor>(dadosemit.dadosEmissor);
                // Only the value 1 counts as the homologation environment; any other value, or a
                // missing one, gives false.
                oRetorno.Ambiente_Homologacao = empresa.Ambiente_Homologacao == 1;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, and the caller gets whatever fields were set
                // before the failure.
                _logger.LogAsError(e);
            }

            return oRetorno;
        }

        [HttpPost("AgendarDownload")]
        public async Task<DadosAgendamentoDownloadXml> AgendarDownloadAsync(DadosAgendamentoDownloadXml DadosAgendamentoDownloadXml, bool reenviarFaltaCnpj = true)
        {

            // InitAsync must run before AgendarDownload, because the retry depends on the
            // CarregarNovoEmissor value written into _nfce on the next line.
            await _nfce.InitAsync();
            (result, _nfce.CarregarNovoEmissor) = await _mid.AgendarDownload(DadosAgendamentoDownloadXml);

            // The recursive call passes false, so there is at most one retry. For example, if the
            // first call returns a new issuer that loads cleanly, the second call cannot trigger
            // another reload.
            if (await ReenviarAsync(reenviarFaltaCnpj))
            {
                result = await AgendarDownloadAsync(DadosAgendamentoDownloadXml, false);
            }

            // Runs after the retry. On the retry path it therefore runs twice, once inside the
            // inner call and once here, both times with _nfce.RecarregarCnpj.
            DefaultAdapter.UpdateIssuerData(_nfce.RecarregarCnpj);
            return result;
        }

        [HttpPost("ConsultaFechamento")]
        public async Task<IList<DadosConsultaFechamento>> ConsultaFechamentoAsync(DadosConsultaFechamento dadosConsulta)
        => await _mid.ConsultaFechamentoAsync(dadosConsulta);

        [HttpGet("ConsultaGTIN")]
        public async Task<RetornoConsultaGtin> ConsultaGTINAsync(Int64 GTIN, string CNPJ, string VersaoSchema = null)
        => await _mid.ConsultaGTINAsync(GTIN, CNPJ, VersaoSchema);

        [HttpPost("ConsultaNfSintetico")]
        public async Task<IList<DadosConsultaNf>> ConsultaNfSinteticoAsync(DadosConsultaNf dadosConsulta)
        => await _mid.ConsultaNfSinteticoAsync(dadosConsulta);

        [HttpPost("ConsultaNotasInutilizadasCanceladasC")]
        public async Task<RetornoNotasCanceladasInutilizadas> ConsultaNotasInutilizadasCanceladasCAsync(DadosConsultaCanceladaInutilizada dados)
        => await _mid.ConsultaNotasInutilizadasCanceladasAsync(dados);

        [HttpPost("ConsultaNotasRangeC")]
        public async Task<RetornoNotasRangeStatus> ConsultaNotasRangeCAsync(DadosConsultaRange dados)
        => await _mid.ConsultaNotasRangeAsync(dados);

        [HttpPost("ConsultaProcessoIncompleto")]
        public async Task<IList<DadosConsultaProcessoIncompleto>> ConsultaProcessoIncompletoAsync(FiltroConsultaProcessoIncompleto dadosConsulta)
        => await _mid.ConsultaProcessoIncompletoAsync(dadosConsulta);

        [HttpGet("Consulta_Status")]
        public RetornoConsultaStatus ConsultaStatus()
        {
            // Returns only the client version stored in the database and touches no external
            // service.
            var version = VersionInfo.ClientInDatabaseVersion.ToString();

            var retornoConsultaStatus = new RetornoConsultaStatus()
            {
                Versao_MIDe = version
            };
            return retornoConsultaStatus;
        }

        [HttpPost("CuponsNaoIntegrados")]
        public async Task<RetornoConsultaSap> CuponsNaoIntegradosAsync(MidaZa.Domain.Models.RequestPayload.Consulta.DadosConsulta dadosConsulta)
        => await _mid.CuponsNaoIntegradosAsync(dadosConsulta);

        [HttpPost("EnviaDadosPdv")]
        public async Task<MidaZa.Domain.Models.RetornoPadrao> EnviaDadosPdvAsync(DadosPdv dadosPdv)
        => await _mid.EnviaDadosPdvAsync(dadosPdv);

        [HttpGet("GetChavePublica")]
        public async Task<string> GetChavePublicaAsync()
        => await _mid.GetChavePublicaAsync();

        [HttpGet("GetMid")]
        public string GetMid(string urlcomunicacao, byte proxyUtiliza, string proxyServidor, int? proxyPorta, string proxyDominioUsuario, string proxyUsuario, string proxySenhaUsuario)
        {
            // An empty or null URL is reported as text, not as an HTTP error.
            if (string.IsNullOrEmpty(urlcomunicacao))
            {
                _logger.LogAsInformation("URL de Comunicação não foi informada");
                return "URL de Comunicação não foi informada.";
            }

            var dadosAutorizacao = new DadosAutorizacao();
            var _comunicacao = new Comunicacao(_unitOfWork, dadosAutorizacao, _loggerAdapter);

            var dadosAutenticacao = new DadosAutenticacao()
            {
                ProxyUtiliza = proxyUtiliza == LoginConstants.ProxyEnabled,
                ProxyPorta = proxyPorta,
                ProxyDominioUsuario = proxyDominioUsuario,
                ProxySenhaUsuario = proxySenhaUsuario,
                ProxyServidor = proxyServidor,
                ProxyUsuario = proxyUsuario
            };

            try
            {
                using (WebClient Http = new WebClient())
                {
                    Http.Proxy = _comunicacao.ConfiguraProxy(dadosAutenticacao);
                    // The path is appended with no separator, so the URL must end with a slash.
                    // The response body is ignored: the check only needs the request to succeed.
                    Http.DownloadString(urlcomunicacao + "api/MIDWebApi/GetMid");
                    // An empty string means the MID server was reached; every failure returns a
                    // non-empty message.
                    return "";
                }
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex);
                // Any exception, including proxy or DNS failures, is turned into a user-facing
                // message that includes the exception text.
                return "O Mid-e Client não conseguiu se conectar ao Mid-e. Verifique a 'URL Comunicação Mid-e'. Erro: " + ex.Message;
            }
        }

        [HttpPost("GetNotaDetalhes")]
        public async Task<NotaDetalheCabecalho> GetNotaDetalhesAsync(NotaDetalhePesquisa notaDetalhePesquisa)
        => await _mid.GetNotaDetalhesAsync(notaDetalhePesquisa);

        [HttpGet("GetStatusClient")]
        public async Task<RetornoPadrao> GetStatusClientAsync()
        => await _mid.GetStatusClientAsync();

        [HttpPost("GetValidadeCertificado")]
        public async Task<RetornoPadrao> GetValidadeCertificadoAsync(MidaZa.Domain.Models.RequestPayload.Consulta.DadosConsulta dadosConsulta)
        {
            // NFCe must be initialised before Contexto is built on top of it.
            await _nfce.InitAsync();
            var _contexto = new Contexto(_nfce);
            return await _contexto.GetValidadeCertificadoAsync(dadosConsulta);
        }

        [HttpPost("IntegrarCupom")]
        public async Task<RetornoConsultaSap> IntegrarCupomAsync(MidaZa.Domain.Models.RequestPayload.Consulta.DadosConsulta dadosConsulta)
        => await _mid.IntegrarCupomAsync(dadosConsulta);

        [HttpPost("ListaCodigosStatusSefaz")]
        public async Task<IList<Client.VALNENEX.StatusSefaz>> ListaCodigosStatusSefazAsync()
        {
            // Starts as an empty list, so an exception before the first read still returns an
            // empty list.
            IList<Client.VALNENEX.StatusSefaz> statusSefaz = new List<Client.VALNENEX.StatusSefaz>();

            try
            {
                _logger.LogAsDebug("Consultando lista de Status da Sefaz");
                statusSefaz = await _unitOfWork.StatusSefazRepository.GetAllStatusSefazAsync();

                // A non-empty stored table is returned as is; the adapter is asked to refresh only
                // when the table is empty.
                if (statusSefaz.Count > 0)
                {
                    return statusSefaz;
                }

                await _defaultAdapter.Atualiza_Status_SefazAsync();
                // Read again after the refresh. If the refresh stored nothing, the result is still
                // an empty list.
                statusSefaz = await _unitOfWork.StatusSefazRepository.GetAllStatusSefazAsync();
            }
            catch (Exception e)
            {
                _logger.LogAsError(e);
            }

            return statusSefaz;
        }

        [HttpGet("ParametrosContingencia")]
        public async Task<RetornoParametrosContingencia> ParametrosContingenciaAsync(string cnpj)
        => await _mid.ParametrosContingenciaAsync(cnpj);

        [HttpPost("StatusCupom")]
        public async Task<RetornoConsultaSap> StatusCupomAsync(MidaZa.Domain.Models.RequestPayload.Consulta.DadosConsulta dadosConsulta)
        => await _mid.StatusCupomAsync(dadosConsulta);       

        [HttpPost("UploadCertificadoC")]
        public async Task<RetornoPadrao> UploadCertificadoCAsync(UploadCertificado uploadCertificado)
        => await _mid.UploadCertificadoAsync(uploadCertificado);

        #endregion
    }
}
