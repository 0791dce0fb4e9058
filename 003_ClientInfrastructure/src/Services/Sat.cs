using Client.Common;
using Client.Common.Exceptions;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Tools.Extensions;
using Client.Tools.IO;
using Client.VALNENEX;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// The SAT (or MF-e) device of this PC: loads the vendor's library through SatDeviceDriver,
    /// sends each command with a fresh session number and the activation code, and parses the
    /// '|'-separated reply into RetornoSat. metodo and parametros name the operation in the log
    /// and, for sales and cancellations, in the stored history.
    /// </summary>
    public class Sat(IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate, string metodo, string parametros = "")
    {
        private const string SemRetorno = "O comando não obteve retorno. Erro de comunicação com o SAT.";

        private readonly Erros _msgErros = new();
        private Configuracoes _config;
        private string _ultimaResposta;

        public bool Utiliza_SAT { get; private set; }

        public static bool UtilizaSAT(DadosEmissor emissor, Configuracoes config)
            => config is not null && config.utilizaSAT == (byte)TipoSolicitacaoVenda.SAT && (emissor is null || emissor.Estado_Utiliza_CFe_SAT == (int)EstadoUtilizaCfeSat.Sim || emissor.Permite_CFe_SAT == 1);

        public static bool UtilizaSAT(Emit emit, Configuracoes config)
            => UtilizaSAT(string.IsNullOrEmpty(emit?.dadosEmissor) ? null : JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor), config);

        /// <summary>
        /// Loads the library of the configured maker and model (the MF-e one when the issuer uses
        /// the Integrador). A failure is logged and leaves SatDeviceDriver.Initialized false.
        /// </summary>
        public async Task Carrega_DLLAsync(string metodoCarga, string parametrosCarga = "")
        {
            _config = await unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            var emissor = await EmissorPrincipalAsync();
            var usaMFe = emissor?.Utiliza_Integrador_Sefaz == (int)UtilizaIntegradorSefaz.Sim;
            Utiliza_SAT = UtilizaSAT(emissor, _config) || usaMFe;

            if (!Utiliza_SAT || SatDeviceDriver.Initialized)
                return;

            try
            {
                var modelo = await unitOfWork.ModeloSatRepository.GetByIdModeloSatAsync(_config.modeloSAT);
                SatDeviceDriver.Load((Fabricante)_config.fabricante, modelo?.Nome_Modelo, usaMFe);
            }
            catch (Exception ex)
            {
                loggerDelegate.LogAsError(ex, $"{metodoCarga}|{parametrosCarga} Não foi possível carregar a biblioteca do SAT");
            }
        }

        private async Task<DadosEmissor> EmissorPrincipalAsync()
        {
            var principal = await unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            var emit = principal is null ? null : await unitOfWork.EmitRepository.GetEmitByCNPJAsync(principal.CNPJ);
            return string.IsNullOrEmpty(emit?.dadosEmissor) ? null : JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
        }

        public (bool isInitialized, RetornoPadrao retornoNaoInicializado) CheckIfIsInitialized()
        {
            if (!Utiliza_SAT || SatDeviceDriver.Initialized)
                return (true, null);

            return (false, RetornaMensagemComunicacaoPadrao("Não foi possível carregar DLL do SAT"));
        }

        /// <summary>
        /// In homologation a "SimulaExcesso.txt" in the working folder makes the concentrator
        /// answer as if its queue were full.
        /// </summary>
        public async Task<bool> VerifySimulationInHomologacaoAsync(bool checkSimulation)
        {
            if (!checkSimulation)
                return false;

            var emissor = await EmissorPrincipalAsync();
            return emissor?.Ambiente_Homologacao == 1
                && File.Exists(PathExtensions.CombineOSPlatform(AppDirectories.WorkingDirectoryFullPath, "SimulaExcesso.txt"));
        }

        public RetornoSat RetornaMensagemComunicacaoSAT(string mensagem) => new()
        {
            cStat = GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.NenhumRetornoSAT),
            EEEEE = GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.NenhumRetornoSAT),
            mensagem = mensagem,
            dhRetorno = DateTime.Now.ToStandardFormat()
        };

        public RetornoPadrao RetornaMensagemComunicacaoPadrao(string mensagem) => _msgErros.RetornaErro(CodigosErro.ERROR, mensagem);

        public async Task<RetornoSat> ConsultarSATAsync() => await ExecutaAsync(nameof(SatDeviceDriver.ConsultarSAT), SatDeviceDriver.ConsultarSAT);

        public async Task<RetornoSat> ConsultarStatusOperacionalAsync(string codigoAtivacao)
            => await ExecutaAsync(nameof(SatDeviceDriver.ConsultarStatusOperacional), sessao => SatDeviceDriver.ConsultarStatusOperacional(sessao, codigoAtivacao ?? CodigoAtivacao));

        /// <summary>
        /// Queries an earlier session; when converter is false the reply's message is kept as the
        /// device wrote it.
        /// </summary>
        public async Task<RetornoSat> ConsultarNumeroSessaoAsync(int numeroSessao, bool converter)
        {
            var retornoSat = await ExecutaAsync(nameof(SatDeviceDriver.ConsultarNumeroSessao), sessao => SatDeviceDriver.ConsultarNumeroSessao(sessao, CodigoAtivacao, numeroSessao));
            if (converter && !string.IsNullOrEmpty(retornoSat.mensagem))
                retornoSat.mensagem = retornoSat.mensagem.Trim();
            return retornoSat;
        }

        public async Task<RetornoSat> AssociarAssinaturaAsync(string cnpj)
            => await ExecutaAsync(nameof(SatDeviceDriver.AssociarAssinatura), sessao => SatDeviceDriver.AssociarAssinatura(sessao, CodigoAtivacao, (_config.cnpjSoftwareSAT ?? "") + cnpj, _config.assinaturaSAT));

        /// <summary>
        /// dadosVenda is the test sale's CF-e XML, built by the caller (a concentrator's peer sends
        /// it). A peer that sends no activation code gets this PC's, as in every other command.
        /// </summary>
        public async Task<RetornoPadrao> TesteFimAFimAsync(string codigoAtivacao, string dadosVenda = "")
        {
            var retornoSat = await ExecutaAsync(nameof(SatDeviceDriver.TesteFimAFim), sessao => SatDeviceDriver.TesteFimAFim(sessao, codigoAtivacao ?? CodigoAtivacao, dadosVenda));
            return ToRetornoPadrao(retornoSat);
        }

        /// <summary>
        /// Sends the sale's CF-e (the XML the requesting PDV put in the record) to the device. With
        /// validaAssinatura, an AC signature the device refuses (06004) throws so the caller can
        /// try once more.
        /// </summary>
        public async Task<RetornoPadraoConcentradorSat> EnviarDadosVendaAsync(DadosNFCe dadosVenda, JsonTable json, bool validaAssinatura = true)
        {
            var xml = json?.xmlSAT ?? dadosVenda?.JsonCompactado?.DecodeToZIP();
            var retornoSat = await ExecutaAsync(nameof(SatDeviceDriver.EnviarDadosVenda), sessao => SatDeviceDriver.EnviarDadosVenda(sessao, CodigoAtivacao, xml));

            if (validaAssinatura && retornoSat.EEEEE == "06004")
                throw new AssinaturaSatInvalidaException(retornoSat.mensagem);

            return await RegistraAsync(retornoSat, json, "06000");
        }

        public async Task<RetornoPadraoConcentradorSat> CancelarUltimaVendaAsync(DadosCancelamento dadosCancelamento, JsonTable json)
        {
            var chave = "CFe" + dadosCancelamento.ChNFe?.Replace("CFe", "");
            var retornoSat = await ExecutaAsync(nameof(SatDeviceDriver.CancelarUltimaVenda), sessao => SatDeviceDriver.CancelarUltimaVenda(sessao, CodigoAtivacao, chave, json?.xmlSAT));
            return await RegistraAsync(retornoSat, json, "07000");
        }

        /// <summary>
        /// Fills the request's record with the device's answer, keeps a copy in this PC's history
        /// under metodo, and returns both with the standard result.
        /// </summary>
        private async Task<RetornoPadraoConcentradorSat> RegistraAsync(RetornoSat retornoSat, JsonTable json, string codigoSucesso)
        {
            json ??= new JsonTable();
            json.retornoSAT = _ultimaResposta;
            json.status = retornoSat.EEEEE == codigoSucesso ? "C" : "E";
            json.Session = int.TryParse(retornoSat.numeroSessao, out var sessao) ? sessao : null;
            if (retornoSat.EEEEE == codigoSucesso)
            {
                json.xmlSAT = retornoSat.arquivoCFeBase64;
                json.chave_Autorizacao = retornoSat.chaveConsulta;
                json.nCFe_SAT = UtilCommon.GetnfNumeroSATByChave(retornoSat.chaveConsulta);
            }

            var historico = UtilCommon.ConvertObjectDSjson2BMDjson(UtilCommon.ConvertObjectBMDjson2DSjson(json));
            historico.Id_json = 0;
            historico.API = metodo;
            historico.data = DateTime.Now;
            await unitOfWork.JsonRepository.SaveAsync(historico);

            return new RetornoPadraoConcentradorSat
            {
                codRetorno = 0,
                oJSON = UtilCommon.ConvertObjectBMDjson2DSjson(json),
                ret_padrao = ToRetornoPadrao(retornoSat)
            };
        }

        private string CodigoAtivacao => _config?.codigoAtivacaoSAT;

        /// <summary>
        /// Runs one command with a new session number; a missing library or an empty reply gives
        /// the no-answer result.
        /// </summary>
        private async Task<RetornoSat> ExecutaAsync(string comando, Func<int, string> chamada)
        {
            if (!SatDeviceDriver.Initialized)
                return RetornaMensagemComunicacaoSAT("Não foi possível carregar DLL do SAT");

            var sessao = await unitOfWork.JsonRepository.GetSessionAsync();
            loggerDelegate.LogAsInformation($"{metodo}|{parametros} {comando} sessão {sessao}");

            var resposta = await Task.Run(() => chamada(sessao));
            _ultimaResposta = resposta;
            return Parse(comando, resposta?.Split('|') ?? []) ?? RetornaMensagemComunicacaoSAT(SemRetorno);
        }

        /// <summary>
        /// Reads a SAT reply by the layout of the command that produced it. A reply to
        /// ConsultarNumeroSessao has the layout of the command it reports, told by its code
        /// (06xxx sale, 07xxx cancellation, 09xxx end-to-end test, 10xxx status). Null when there is
        /// no session number.
        /// </summary>
        public static RetornoSat Parse(string comando, string[] campos)
        {
            if (campos.Length == 0 || string.IsNullOrWhiteSpace(campos[0]))
                return null;

            string Campo(int i) => i < campos.Length ? campos[i] : string.Empty;
            var eeeee = Campo(1);
            if (comando == nameof(SatDeviceDriver.ConsultarNumeroSessao))
                comando = eeeee.StartsWith("06") ? nameof(SatDeviceDriver.EnviarDadosVenda)
                    : eeeee.StartsWith("07") ? nameof(SatDeviceDriver.CancelarUltimaVenda)
                    : eeeee.StartsWith("09") ? nameof(SatDeviceDriver.TesteFimAFim)
                    : eeeee.StartsWith("10") ? nameof(SatDeviceDriver.ConsultarStatusOperacional) : comando;

            var retornoSat = new RetornoSat { numeroSessao = Campo(0), EEEEE = eeeee, cStat = eeeee, dhRetorno = DateTime.Now.ToStandardFormat() };

            if (comando is nameof(SatDeviceDriver.EnviarDadosVenda) or nameof(SatDeviceDriver.CancelarUltimaVenda))
            {
                retornoSat.CCCC = Campo(2);
                retornoSat.mensagem = Campo(3);
                retornoSat.cod = Campo(4);
                retornoSat.mensagemSEFAZ = Campo(5);
                retornoSat.arquivoCFeBase64 = string.IsNullOrEmpty(Campo(6)) ? string.Empty : Campo(6).ToBase64Decode();
                retornoSat.timeStamp = Campo(7);
                retornoSat.chaveConsulta = Campo(8);
                retornoSat.valorTotalCFe = Campo(9);
                retornoSat.CPFCNPJValue = Campo(10);
                retornoSat.assinaturaQRCOD = Campo(11);
                return retornoSat;
            }

            retornoSat.mensagem = Campo(2);
            retornoSat.cod = Campo(3);
            retornoSat.mensagemSEFAZ = Campo(4);

            if (comando == nameof(SatDeviceDriver.TesteFimAFim))
            {
                retornoSat.arquivoCFeBase64 = string.IsNullOrEmpty(Campo(5)) ? string.Empty : Campo(5).ToBase64Decode();
                retornoSat.timeStamp = Campo(6);
                retornoSat.numDocFiscal = Campo(7);
                retornoSat.chaveConsulta = Campo(8);
            }
            else if (comando == nameof(SatDeviceDriver.AtivarSAT))
            {
                retornoSat.CSR = Campo(5);
            }
            else if (comando == nameof(SatDeviceDriver.ConsultarStatusOperacional) && campos.Length > 5)
            {
                retornoSat.NSERIE = Campo(5);
                retornoSat.TIPO_LAN = Campo(6);
                retornoSat.LAN_IP = Campo(7);
                retornoSat.LAN_MAC = Campo(8);
                retornoSat.LAN_MASK = Campo(9);
                retornoSat.LAN_GW = Campo(10);
                retornoSat.LAN_DNS_1 = Campo(11);
                retornoSat.LAN_DNS_2 = Campo(12);
                retornoSat.STATUS_LAN = Campo(13);
                retornoSat.NIVEL_BATERIA = Campo(14);
                retornoSat.MT_TOTAL = Campo(15);
                retornoSat.MT_USADA = Campo(16);
                retornoSat.DH_ATUAL = Campo(17);
                retornoSat.VER_SB = Campo(18);
                retornoSat.VER_LAYOUT = Campo(19);
                retornoSat.ULTIMO_CFE_SAT = Campo(20);
                retornoSat.LISTA_INICIAL = Campo(21);
                retornoSat.LISTA_FINAL = Campo(22);
                retornoSat.DH_CFE = Campo(23);
                retornoSat.DH_ULTIMA = Campo(24);
                retornoSat.CERT_EMISSAO = Campo(25);
                retornoSat.CERT_VENCIMENTO = Campo(26);
                retornoSat.ESTADO_OPERACAO = Campo(27);
            }

            return retornoSat;
        }

        private static RetornoPadrao ToRetornoPadrao(RetornoSat retornoSat) => new()
        {
            cStat = retornoSat.EEEEE,
            xMotivo = retornoSat.mensagem,
            MensagemSEFAZ = retornoSat.mensagemSEFAZ,
            CCCC = retornoSat.CCCC,
            NumeroSessao = retornoSat.numeroSessao,
            chNFe = retornoSat.chaveConsulta?.Replace("CFe", ""),
            nCFe = string.IsNullOrEmpty(retornoSat.chaveConsulta) ? null : UtilCommon.GetnfNumeroSATByChave(retornoSat.chaveConsulta),
            ValorTotalCFe = retornoSat.valorTotalCFe,
            XmlCompactado = string.IsNullOrEmpty(retornoSat.arquivoCFeBase64) ? null : retornoSat.arquivoCFeBase64.EncodeToZIP(),
            dhRetorno = retornoSat.dhRetorno
        };
    }
}
