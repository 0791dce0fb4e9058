using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common.External.Model;
using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Filters;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Models;
using MidaZa.Domain.Models;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Client.Controllers.API
{
    /// <summary>
    /// Every action here answers with a fixed status built in place. None reads its arguments or
    /// calls the device or the database, so null or missing query values get the same answer.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    [ServiceFilter(typeof(WebApiFilters))]
    public class SatController : ControllerBase
    {
        /// <summary>
        /// All of these are built in the constructor from the injected unit of work and logger.
        /// None is injected on its own.
        /// </summary>
        private readonly GerenciadorSat _gerenciadorSAT;
        private readonly ILogger<SatController> _logger;
        private readonly Common.Interfaces.ILoggerAdapter _loggerAdapter;
        private readonly Mid _mid;
        private readonly SatInNetWork _satInNetWork;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Exactly one member of the pair is meaningful: either a failure status with a default
        /// Sat, or a default status with a loaded Sat. Callers must check which one is set before
        /// using the Sat.
        /// </summary>
        private async Task<(RetornoSat retornoSat, Sat sat)> InicializarSatLocal(string metodo, string parameters)
        {
            // Null, empty or whitespace-only parameters skip this log entry entirely, and the
            // method name is not logged on its own.
            if (!string.IsNullOrWhiteSpace(parameters))
                _logger.LogAsInformation(metodo + "|" + parameters);


            var sat = new Sat(this._unitOfWork, this._loggerAdapter, metodo, parameters);
            // The driver load must finish before the check below reads
            // SatDeviceDriver.Initialized.
            await sat.Carrega_DLLAsync(metodo, parameters);

            // Both conditions are required. A configured SAT whose driver did not initialise is
            // refused the same way as no SAT at all.
            var ativo = sat.Utiliza_SAT && SatDeviceDriver.Initialized;
            if (!ativo)
            {
                // When Utiliza_SAT is true, the message points to the manufacturer setting.
                // Otherwise it names the Integrador.
                var retSat = sat.RetornaMensagemComunicacaoSAT("Não foi possível carregar DLL do " + (sat.Utiliza_SAT ? " SAT. Verifique se o Fabricante está configurado." : "Integrador"));
                // The failure path never hands back a Sat, so nothing can be called on a device
                // that did not load.
                return (
                    retSat, 
                    default); //para retornar ao invés do redirect
            }

            // On success no status is returned, so a set status always means the load failed.
            return (default, sat);
        }

        /// <summary>
        /// Função para associar a Chave de Assinatura.
        /// </summary>
        /// <param name="cnpj">Parâmetro para enviar o CNPJ informando a qual chave se refere.</param>
        /// <returns>Retorna o status do mesmo.</returns>
        [HttpGet]
        [Route("AssociarAssinatura")]
        public async Task<RetornoSat> AssociarAssinaturaAsync(string cnpj)
        {
            // AssociarAssinatura answers with the same code as GerarAssinatura. All actions share
            // one message and differ only in the code.
            return new RetornoSat
            {
                EEEEE = "13099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };            
        }

        /// <summary>
        /// Função para ativar o modo de contingência offline (Persistência de Sessão).
        /// </summary>
        /// <param name="configuracoes_pdv"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("Ativa_PersistenciaSessao")]
        public async Task<RetornoSat> Ativa_PersistenciaSessaoAsync(ConfiguracoesPdv configuracoes_pdv)
        {
            // Ativa_PersistenciaSessao answers with the same code as Ativar.
            return new RetornoSat
            {
                EEEEE = "04099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para ativar o modo de contingência offline (Persistência de Sessão) - Sistema via Tela ou Agente.
        /// </summary>
        /// <param name="persistenciaSessao">Quantidade de dias e senha para ativar o processo de CFe na persistência para cnpj informado.</param>
        /// <returns></returns>
        [HttpPost]
        [Route("Ativa_PersistenciaSessaoTela")]
        public async Task<RetornoPadrao> Ativa_PersistenciaSessaoTelaAsync(PersistenciaSessao persistenciaSessao)
        {
            // The screen variants return RetornoPadrao with cStat 999 instead of a RetornoSat
            // code, so their clients read cStat and xMotivo.
            return new RetornoPadrao
            {
                cStat = "999",
                xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para ativar o equipamento SAT.
        /// </summary>
        /// <param name="tipoCertificado">Baseado no tipo do certificado será feito a ativação. Os possíveis são A1 = 1 ou A3 = 2.</param>
        /// <param name="cnpj">Número de CNPJ do estabelecimento que comporta o primeiro CNPJ correspondente ao usado na autenticação.</param>
        /// <param name="uf">Parâmetro obrigatório que define qual código de Unidade da Federação é usado.</param>
        /// <returns></returns>
        [HttpGet]
        [Route("Ativar")]
        public async Task<RetornoSat> AtivarAsync(TipoCertificado tipoCertificado, string cnpj, UfCode uf, string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "04099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para atualizar o software básico do equipamento SAT.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("AtualizarSB")]
        public async Task<RetornoSat> AtualizarSBAsync(string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "14099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para bloquear o equipamente SAT.
        /// </summary>
        /// <param name="codigoDeAtivacao"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("Bloquear")]
        public async Task<RetornoSat> BloquearAsync(string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "16099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para atualizar o certificado do equipamento SAT.
        /// </summary>
        /// <param name="certificado">Informar a string do arquivo PKCS#12 (string corresponde ao conteúdo do arquivo .pfx ou.p12)</param>
        /// <returns></returns>
        [HttpGet]
        [Route("ComunicarCertificado")]
        public async Task<RetornoSat> ComunicarCertificadoAsync(string certificado, string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "05099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para configurar os parâmetros de rede do equipamento SAT.
        /// </summary>
        /// <param name="dadosConfiguracao">XML com os dados de configuração</param>
        /// <returns></returns>
        [HttpGet]
        [Route("ConfigurarRede")]
        public async Task<RetornoSat> ConfigurarRedeAsync(string dadosConfiguracao, string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "12099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para consultar equipamento SAT.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("Consultar")]
        public async Task<RetornoSat> ConsultarAsync(bool usingIntegracao = false)
        {
            return new RetornoSat
            {
                EEEEE = "08099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para retornar cupons não emitidos no SAT.
        /// </summary>
        /// <param name="numeroSessao">String caracteres referente ao número de sessão.</param>
        /// <returns></returns>
        [HttpGet]
        [Route("ConsultarNumeroSessao")]
        public async Task<RetornoSat> ConsultarNumeroSessaoAsync(int numeroSessao)
        {
            return new RetornoSat
            {
                EEEEE = "11099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para consultar o status do equipamento SAT.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("ConsultarStatus")]
        public async Task<RetornoSat> ConsultarStatusAsync(string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "10099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para desbloquear o equipamento SAT.
        /// </summary>
        /// <param name="codigoDeAtivacao"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("Desbloquear")]
        public async Task<RetornoSat> DesbloquearAsync(string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "17099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para extrair o log do equipamento SAT.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("ExtrairLog")]
        public async Task<RetornoSat> ExtrairLogAsync(string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "15099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para gerar as chaves de assinatura entre o equipamento SAT-fiscal e a CONTRIBUINTE.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("GerarAssinatura")]
        public async Task<RetornoSat> GerarAssinaturaAsync()
        {
            // GerarAssinatura answers with the same code as AssociarAssinatura.
            return new RetornoSat
            {
                EEEEE = "13099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para consultar o status do modo de Persistência de Sessão - Sistema via Tela ou Agente.
        /// </summary>
        /// <param name="persistenciaSessao"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("Situacao_PersistenciaSessaoTela")]
        public async Task<RetornoPadrao> Situacao_PersistenciaSessaoTelaAsync(PersistenciaSessao persistenciaSessao)
        {
            return new RetornoPadrao
            {
                cStat = "999",
                xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Função para troca de codigo de ativacao.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("TrocarCodigoDeAtivacao")]
        public async Task<RetornoSat> TrocarCodigoDeAtivacaoAsync(int opcao, string novoCodigo, string confNovoCodigo, string codigoDeAtivacao = null)
        {
            return new RetornoSat
            {
                EEEEE = "18099",
                mensagem = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// ASP.NET Core creates a controller per request, so the three SAT helpers below are
        /// rebuilt on every call.
        /// </summary>
        public SatController(IUnitOfWork unitOfWork, ILogger<SatController> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            // This runs before the logger is wrapped, so the adapter and every helper built below
            // share the logger it acted on.
            _logger.InitializeContextId();
            _loggerAdapter = new LoggerDelegate(_logger);

            // The adapter must exist before these helpers are built, because each one receives it.
            // Mid is given an empty string here.
            _mid = new Mid(_unitOfWork, string.Empty, _loggerAdapter);
            _gerenciadorSAT = new GerenciadorSat(_unitOfWork, _loggerAdapter); 
            _satInNetWork = new SatInNetWork(_unitOfWork, _loggerAdapter);
        }
    }
}
