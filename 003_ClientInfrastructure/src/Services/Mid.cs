/*
 * Connects the client to the MID central service and builds local reports on SAT, contingency and
 * SAP-integration data. Every call to the central service follows one path: optional checks on the
 * input and on the emitter JSON stored through the unit of work, then a new Comunicacao whose
 * RetornaDadosComunicacao gives back either an error object or refreshed authorization data, then
 * a PUT or GET of JSON to an api resource, and finally deserialization of the reply. Two report
 * methods then merge the server's per-series counts with rows read from the local
 * pending-authorization repository. The comunicacao and _dadosAutorizacao fields are reassigned by
 * those calls, so authorization data obtained in one call is passed into the next call on the same
 * instance. SAT work goes through a Sat object, which must load its device library before any
 * device operation.
 */
#nullable enable
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.External;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using DanfeGenerator.Interfaces;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Consulta;


namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Each instance owns one NFCe helper and one UtilCommon helper, both built from the
    /// constructor's arguments. It also keeps the last Comunicacao and the authorization data
    /// between calls, so one instance carries state from one public method to the next.
    /// </summary>
    public class Mid
    { 
        /// <summary>
        /// Media type given to every ExecutaHttpAsync call in this class, including the GET
        /// requests that send only a query string and no body.
        /// </summary>
        private const string contentType = "application/json; charset=utf-8";
        /// <summary>
        /// Authorization data handed to each new Comunicacao and then replaced by the value that
        /// RetornaDadosComunicacao returns. Whatever one call obtains is therefore the input of the
        /// next call on this instance. It starts as an empty object.
        /// </summary>
        protected Client.VALNENEX.Model.DadosAutorizacao _dadosAutorizacao = new();

        private readonly ILoggerAdapter _logger;
        /// <summary>
        /// NFCe helper built with the constructor's IP address. AgendarDownload and
        /// IntegrarCupomAsync call its InitAsync before they use any other member.
        /// </summary>
        private readonly NFCe _nfce;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used only by GetStatusClientAsync to fill the status reply with configuration and
        /// emitter details.
        /// </summary>
        private readonly UtilCommon _utilRetorno;
        /// <summary>
        /// Reassigned by every method that talks to the central service and left null until the
        /// first such call. The finally blocks read its timing values through the null-conditional
        /// operator for that reason.
        /// </summary>
        protected Comunicacao comunicacao;
        /// <summary>
        /// Error catalogue that turns CodigosErro values into messages. Several methods build a
        /// fresh Erros instead of using this instance.
        /// </summary>
        protected Erros msgErros;

        public Mid(IUnitOfWork unitOfWork, string ipAdress, ILoggerAdapter loggerAdapter)
        {
            _unitOfWork = unitOfWork;
            _logger = loggerAdapter;
            msgErros = new Erros();
            // Must come after the two assignments above, because NFCe and UtilCommon receive the
            // unit of work and logger fields. Placing these lines first would hand both helpers
            // null. comunicacao is not created here.
            _nfce = new NFCe(_unitOfWork, ipAdress, _logger);
            _utilRetorno = new UtilCommon(_unitOfWork, _logger);
        }

        /// <summary>
        /// Checks a report query in a fixed order and stops at the first failure. It returns that
        /// failure text with null dates, or a null message with both parsed dates. Both dates must
        /// match yyyy-MM-dd exactly, so a value with a time part or a month written with one digit
        /// fails.
        /// </summary>
        private static (string? ErrorMessage, DateTime? StartDate, DateTime? EndDate) ValidateDadosFechamento(string dataInicial, string dataFinal, string cnpj)
        {
            if (!DateTime.TryParseExact(dataInicial, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime startDate))
            {
                return ("Data Inicial inválida e/ou formato não aceito! (yyyy-mm-dd)", null, null);
            }

            if (!DateTime.TryParseExact(dataFinal, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime endDate))
            {
                return ("Data Final e/ou formato não aceito! (yyyy-mm-dd)", null, null);
            }

            // Equal dates pass, so a query covering a single day is allowed.
            if (startDate > endDate)
            {
                return ("Data inicial não pode ser maior que a final!", null, null);
            }

            // The span rule fires only when both conditions hold. A range that ends 40 days later
            // in another month gives Days 40 with different months and is rejected. A span of
            // exactly 31 days is accepted.
            TimeSpan sDiff = endDate.Subtract(startDate);
            if (startDate.Month != endDate.Month && sDiff.Days > 31)
            {
                return ("Periodo méximo de 31 dias (um més)!", null, null);
            }

            // The CNPJ is checked last, so a date message wins when both the dates and the CNPJ
            // are wrong.
            if (string.IsNullOrEmpty(cnpj))
            {
                return ("CNPJ não informado!", null, null);
            }

            return (null, startDate, endDate);
        }

        /// <summary>
        /// Returns true, meaning there is no usable SAT, when Sat.UtilizaSAT reports false for this
        /// emitter and configuration. It also returns true when SAT is in use but the configured
        /// manufacturer byte equals Fabricante.Unknown.
        /// </summary>
        private static bool ValidateFabricanteDesabilitado(DadosEmissor emissor, Configuracoes config)
        {
            if (!Sat.UtilizaSAT(emissor, config))
            {
                return true;
            }

            return config.fabricante == (byte)Fabricante.Unknown;
        }

        /// <summary>
        /// Null, empty or short keys of 37 characters or fewer give 0, and the increment is not
        /// added to them. Otherwise the six characters at offset 31 are parsed: if they were 000123
        /// the result is 123, or 124 with increment 1. A failed parse leaves 0, so the result is
        /// then just the increment.
        /// </summary>
        private static long ValidateUltimoCfe(string keyCfe, int increment = 0)
        {
            if (string.IsNullOrEmpty(keyCfe) || keyCfe.Length <= 37)
            {
                return 0;
            }

            long.TryParse(keyCfe.AsSpan(31, 6), out long ultimoCfe);
            return ultimoCfe + increment;
        }

        /// <summary>
        /// Builds a copy for logging with the password replaced by *** when it is non-empty.
        /// ListaRetornoSap and RetornoSap are the same references as in the original, not
        /// duplicates. The caller's object keeps the real password.
        /// </summary>
        private static RetornoConsultaSap OcultaSenha(RetornoConsultaSap retorno)
        {
            return new RetornoConsultaSap
            {
                EnderecoSap = retorno.EnderecoSap,
                Usuario = retorno.Usuario,
                Senha = string.IsNullOrEmpty(retorno.Senha) ? retorno.Senha : "***",
                ListaRetornoSap = retorno.ListaRetornoSap,
                RetornoSap = retorno.RetornoSap
            };
        }

        #region ** MID Central

        /// <summary>
        /// Associates the software-house signature with the SAT device and returns the device
        /// reply. On success signAC and cnpjSoftwareHouse are written back into that reply, because
        /// the Sat call returns a new object without them.
        /// </summary>
        private async Task<RetornoSat> AssociarAssinaturaSATAsync(string cnpj, string signAC, string cnpjSoftwareHouse,
            byte idFabricante, int ambienteHomologacao, bool isEmuladorInativo)
        {
            // Preset reply used only by the early return below, for homologation with an inactive
            // emulator. Every other path replaces it with the reply built by the Sat object.
            RetornoSat retornoSat = new RetornoSat
            {
                SignAC = signAC,
                CNPJ_Software_House = cnpjSoftwareHouse,
                mensagem = "ASSINATURA SAT ASSOCIADA - AMBIENTE DE HOMOLOGAção"
            };

            // With ambienteHomologacao 1 and the emulator marked inactive, no device library is
            // loaded. The preset reply, carrying the homologation wording and the signature
            // fields, is returned at once.
            if (ambienteHomologacao == 1 && isEmuladorInativo)
                return retornoSat;

            Sat sistemaSat = new Sat(_unitOfWork, _logger, "AssociarAssinatura_SAT", cnpj);
            // Carrega_DLLAsync must complete before Utiliza_SAT and SatDeviceDriver.Initialized
            // are read on the next line. Both are only meaningful after the load attempt.
            await sistemaSat.Carrega_DLLAsync("AssociarAssinatura_SAT", cnpj);

            // When loading failed, the message points to the manufacturer setting if SAT is in use
            // and names the Integrador otherwise.
            if (!sistemaSat.Utiliza_SAT || !SatDeviceDriver.Initialized)
                retornoSat = sistemaSat.RetornaMensagemComunicacaoSAT($"Não foi possível carregar DLL do {(sistemaSat.Utiliza_SAT ? " SAT. Verifique se o Fabricante está configurado." : "Integrador")}");
            else
                retornoSat = await sistemaSat.AssociarAssinaturaAsync(cnpj);

            string retornoString;

            // Only reply code 13000 gets the associated wording and has the signature fields
            // restored. Any other code, including the load failure built above, is logged with its
            // code and message and returned as is.
            if (retornoSat.EEEEE == "13000")
            {
                // Casting the byte to Fabricante prints the enum member's name, or the bare number
                // when the byte matches no member.
                retornoString = $"Assinatura SAT do CNPJ {cnpj} associada ao aparelho do fabricante {(Fabricante)idFabricante}";
                retornoSat.SignAC = signAC;
                retornoSat.CNPJ_Software_House = cnpjSoftwareHouse;
            }
            else
            {
                retornoString = $"Assinatura SAT do CNPJ {cnpj} não associada ao aparelho do fabricante {(Fabricante)idFabricante} pelo seguinte erro: {retornoSat.EEEEE} - {retornoSat.mensagem}";
            }

            _logger.LogAsInformation("Retorno", retornoString);
            return retornoSat;
        }

        
        private async Task<IList<DadosConsultaNf>> BuscaContingenciaClientAsync(IList<DadosConsultaNf> notas, DateTime dataIni, DateTime dataFim, DadosConsultaNf dadosConsulta)
        {
            // The end is moved to 23:59:59 of its day, so records from the whole last day match.
            // The start keeps the time it was parsed with.
            var span = new TimeSpan(23, 59, 59);
            dataFim = dataFim.Date + span;

            // Local records are counted per status and per series, so one series can yield several
            // groups. Each group is added separately in the loop below.
            var contingenciaGrouped = (await _unitOfWork.AutorizacoesPendentesRepository.GetContingenciaNFSinteticoAsync((int)TipoProduto.NFCe,
                                                                                                            dadosConsulta.CNPJ,
                                                                                                            dadosConsulta.Serie,
                                                                                                            dataIni,
                                                                                                            dataFim,
                                                                                                            dadosConsulta.NfNumeroInicial,
                                                                                                            dadosConsulta.NfNumeroFinal))
                                                                 .GroupBy(t => new { status = t.Lx_status, t.serie })
                                                                 .OrderBy(g => g.Key.serie)
                                                                 .ThenBy(g => g.Key.status)
                                                                 .Select(g => new { g.Key.status, g.Key.serie, total = g.Count() })
                                                                 .ToList();

            foreach (var item in contingenciaGrouped)
            {
                bool hasContingencie = false;

                // Linear search for the first row whose series equals the group's series; only
                // that row is updated.
                for (int i = 0; i < notas.Count; i++)
                {
                    if (item.serie.Equals(notas[i].Serie))
                    {
                        // Example: a server row for series 1 with Contingencia 0, plus local
                        // groups of 3 and 2 for that series, ends with Contingencia 5.
                        notas[i].Contingencia = notas[i].Contingencia + item.total;
                        hasContingencie = true;
                        break;
                    }
                }

                // A series found only locally becomes a new row. It copies the CNPJ and both dates
                // from the query, sets Mensagem to Ok and leaves every other counter at its
                // default.
                if (!hasContingencie)
                {
                    var newContingencie = new DadosConsultaNf
                    {
                        CNPJ = dadosConsulta.CNPJ,
                        Produto = (int)TipoProduto.NFCe,
                        DataInicial = dadosConsulta.DataInicial,
                        DataFinal = dadosConsulta.DataFinal,
                        Serie = item.serie,
                        Contingencia = item.total,
                        Mensagem = "Ok"
                    };

                    notas.Add(newContingencie);
                }
            }

            // Runs over every row, whether it came from the server or was added above.
            for (int i = 0; i < notas.Count; i++)
            {
                // TotalEmitidas is summed before Autorizadas absorbs Contingencia, so contingency
                // notes are counted once. Autorizadas 10, Canceladas 1, Contingencia 5 and zeros
                // elsewhere give TotalEmitidas 16, then Autorizadas 15 and TotalAutorizadas 15.
                notas[i].TotalEmitidas = notas[i].Autorizadas
                                       + notas[i].Canceladas
                                       + notas[i].Rejeitadas
                                       + notas[i].Denegadas
                                       + notas[i].Contingencia
                                       + notas[i].Inutilizadas
                                       + notas[i].Pendentes;

                // Moving this step above the sum would count contingency notes twice in
                // TotalEmitidas.
                notas[i].Autorizadas = notas[i].Autorizadas + notas[i].Contingencia;
                notas[i].TotalAutorizadas = notas[i].Autorizadas;
            }

            return notas;
        }

        /// <summary>
        /// Adds local offline CF-e contingency records to the server's per-series closing rows.
        /// Pending or sending records raise Autorizadas, and pending or sending cancellations raise
        /// Canceladas.
        /// </summary>
        private async Task<IList<DadosConsultaFechamento>> BuscaSatClientAsync(IList<DadosConsultaFechamento> notas, DateTime dataIni, DateTime dataFim, DadosConsultaFechamento dadosConsulta)
        {
            var span = new TimeSpan(23, 59, 59);
            dataFim = dataFim.Date + span;

            // The emitter is looked up by the query's CNPJ. If none exists, reading Id_emit
            // throws, and the catch in ConsultaFechamentoAsync turns the exception into a message
            // row.
            var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(dadosConsulta.CNPJ);
            int Id_emit = emit.Id_emit;

            // These four statuses are copied into local constants used inside the filter below.
            // Records in any other status are ignored by both counting passes.
            const int iPendente = (int)StatusContingencia.Pendente;
            const int iEnviando = (int)StatusContingencia.Enviando;
            const int iPendente_Cancelamento = (int)StatusContingencia.Cancelar_Pendente;
            const int iEnviando_Cancelamento = (int)StatusContingencia.Cancelar_Enviando;

            var ctx = _unitOfWork.AutorizacoesPendentesRepository.QueryContingenciaOff((int)TipoProduto.CFe);

            // Filters by emitter, by the stretched date range and by the four statuses.
            ctx = ctx.Where(f => f.Id_emit == Id_emit
                              && (f.data >= dataIni && f.data <= dataFim)
                              && (f.Lx_status == iPendente || f.Lx_status == iEnviando || f.Lx_status == iPendente_Cancelamento || f.Lx_status == iEnviando_Cancelamento));

            // An empty Serie means every series is included.
            if (!string.IsNullOrEmpty(dadosConsulta.Serie))
            {
                ctx = ctx.Where(f => f.serie == dadosConsulta.Serie);
            }

            // The query runs once here, and both grouping passes then work on this in-memory list.
            var context = ctx.ToList();

            #region ** Notas autorizadas/contingenciadas

            // Same merge as in the NFC-e report, but the counts go straight into Autorizadas.
            // Example: a server Autorizadas of 8, plus 2 pending and 1 sending locally for that
            // series, gives 11.
            var contingenciaGrouped = context.Where(t => t.Lx_status == (int)StatusContingencia.Pendente
                                                     || t.Lx_status == (int)StatusContingencia.Enviando)
                                                     .GroupBy(t => new { status = t.Lx_status, t.serie })
                                                     .OrderBy(g => g.Key.serie)
                                                     .ThenBy(g => g.Key.status)
                                                     .Select(g => new { g.Key.status, g.Key.serie, total = g.Count() })
                                                     .ToList();

            foreach (var item in contingenciaGrouped)
            {
                bool hasContingencie = false;

                for (int i = 0; i < notas.Count; i++)
                {
                    if (item.serie.Equals(notas[i].Serie))
                    {
                        notas[i].Autorizadas = notas[i].Autorizadas + item.total;
                        hasContingencie = true;
                        break;
                    }
                }

                // New rows set Canceladas to 0 explicitly. The cancellation pass below may still
                // add to them, because it searches the list after this pass has grown it.
                if (!hasContingencie)
                {
                    var newContingencie = new DadosConsultaFechamento
                    {
                        CNPJ = dadosConsulta.CNPJ,
                        DataInicial = dadosConsulta.DataInicial,
                        DataFinal = dadosConsulta.DataFinal,
                        Serie = item.serie,
                        Autorizadas = item.total,
                        Canceladas = 0,
                        Mensagem = "Ok"
                    };

                    notas.Add(newContingencie);
                }
            }

            #endregion

            #region ** Notas Canceladas

            // Runs after the authorization pass, so a series first added there is found here. Its
            // cancellations then land on that same row instead of creating a second row.
            var contingenciaGrouped_Cancelamento = context.Where(t => t.Lx_status == (int)StatusContingencia.Cancelar_Pendente
                                                                   || t.Lx_status == (int)StatusContingencia.Cancelar_Enviando)
                                                           .GroupBy(t => new { status = t.Lx_status, t.serie })
                                                           .OrderBy(g => g.Key.serie)
                                                           .ThenBy(g => g.Key.status)
                                                           .Select(g => new { g.Key.status, g.Key.serie, total = g.Count() })
                                                           .ToList();

            foreach (var item in contingenciaGrouped_Cancelamento)
            {
                bool hasContingencie = false;

                for (int i = 0; i < notas.Count; i++)
                {
                    if (item.serie.Equals(notas[i].Serie))
                    {
                        notas[i].Canceladas = notas[i].Canceladas + item.total;
                        hasContingencie = true;
                        break;
                    }
                }

                if (!hasContingencie)
                {
                    var newContingencie = new DadosConsultaFechamento
                    {
                        CNPJ = dadosConsulta.CNPJ,
                        DataInicial = dadosConsulta.DataInicial,
                        DataFinal = dadosConsulta.DataFinal,
                        Serie = item.serie,
                        Autorizadas = 0,
                        Canceladas = item.total,
                        Mensagem = "Ok"
                    };

                    notas.Add(newContingencie);
                }
            }

            #endregion
            // Returns the same list instance it received, changed in place and possibly extended.
            return notas;
        }

        public async Task<(DadosAgendamentoDownloadXml, string)> AgendarDownload(DadosAgendamentoDownloadXml? DadosAgendamentoDownloadXml)
        {
            // Logged before the null check, so a null request is logged as well.
            _logger.LogAsInformation("DadosAgendamentoDownloadXml", DadosAgendamentoDownloadXml);
            DadosAgendamentoDownloadXml agendamentoDownload = new DadosAgendamentoDownloadXml();

            try
            {
                // Checks run in this order and stop at the first failure, each returning a message
                // in Mensagem: null request, start date, end date, CNPJ, product id 0, then
                // e-mail.
                if (DadosAgendamentoDownloadXml == null)
                {
                    agendamentoDownload.Mensagem = msgErros.RetornaErro(CodigosErro.EntradaInvalida).xMotivo;
                    return (agendamentoDownload, string.Empty);
                }

                // The parsed dates serve only as a check; the service receives the original
                // strings inside the serialized request. Unlike the report queries, any format
                // that parses under the invariant culture is accepted here.
                if (!DateTime.TryParse(DadosAgendamentoDownloadXml.DataInicial, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime startDate))
                {
                    agendamentoDownload.Mensagem = "Data Inicial não informada/inválida!";
                    return (agendamentoDownload, string.Empty);
                }

                if (!DateTime.TryParse(DadosAgendamentoDownloadXml.DataFinal, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime endDate))
                {
                    agendamentoDownload.Mensagem = "Data Final não informada/inválida!";
                    return (agendamentoDownload, string.Empty);
                }

                if (string.IsNullOrEmpty(DadosAgendamentoDownloadXml.CNPJ))
                {
                    agendamentoDownload.Mensagem = "CNPJ não informado!";
                    return (agendamentoDownload, string.Empty);
                }

                if (DadosAgendamentoDownloadXml.IdProduto == 0)
                {
                    agendamentoDownload.Mensagem = "Id do Produto não informado!";
                    return (agendamentoDownload, string.Empty);
                }

                if (string.IsNullOrEmpty(DadosAgendamentoDownloadXml.Email))
                {
                    agendamentoDownload.Mensagem = "E-mail não informado!";
                    return (agendamentoDownload, string.Empty);
                }

                // InitAsync must run before ValidateRequestData. The validation may set
                // CarregarNovoEmissor, which is checked next.
                await _nfce.InitAsync();
                await _nfce.ValidateRequestData(DadosAgendamentoDownloadXml, new DataAutorizacaoBll(), DadosAgendamentoDownloadXml.CNPJ!);

                // A non-blank CarregarNovoEmissor is returned as the second element, with a blank
                // result object as the first.
                if (!string.IsNullOrWhiteSpace(_nfce.CarregarNovoEmissor))
                    return (agendamentoDownload, _nfce.CarregarNovoEmissor);

                var emitDataBase = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(DadosAgendamentoDownloadXml.CNPJ);

                DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitDataBase.dadosEmissor);

                // The stored emitter JSON decides the inactive check, and its inactivity reason
                // becomes the reply message.
                if (dadosEmissor.Inativo == (int)SituacaoEmissor.Inativo)
                {
                    agendamentoDownload.Mensagem = dadosEmissor.MotivoInativacao;
                    return (agendamentoDownload, string.Empty);
                }

                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (RetornoPadrao retornoPadrao, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                // A non-null RetornoPadrao from RetornaDadosComunicacao means the communication
                // data could not be obtained. The reply then reports a missing authentication URL
                // whatever the object contains.
                if (retornoPadrao is not null)
                {
                    agendamentoDownload.Mensagem = msgErros.RetornaErro(CodigosErro.SemUrlAutenticacao).xMotivo;
                    return (agendamentoDownload, string.Empty);
                }

                string sData = JsonSerializerHelper.Serialize(DadosAgendamentoDownloadXml);

                // The reply body is deserialized and returned directly, so the server's object
                // replaces the local one.
                var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                    "api/MIDWebApi/AgendarDownload",
                                                    sData,
                                                    contentType);

                var DadosAgendamentoDownload = JsonSerializerHelper.Deserialize<DadosAgendamentoDownloadXml>(retornoString);

                _logger.LogAsInformation("Retorno", DadosAgendamentoDownload);

                return (DadosAgendamentoDownload, string.Empty);
            }
            catch (Exception ex)
            {
                // Any exception, from the helpers, the HTTP call or parsing, becomes a generic
                // error message, and the second element is empty.
                _logger.LogAsError(ex, "Erro inesperado");

                agendamentoDownload.Mensagem = msgErros.RetornaErro(CodigosErro.ErroGenerico, new[] { ex.Message }).xMotivo;
                return (agendamentoDownload, string.Empty);
            }
        }

        /// <summary>
        /// Solicita a nuvem a alteração da configuração de Fabricantes Autorizados.
        /// </summary>
        /// <param name="configuracoesPdv"></param>
        /// <returns>RetornoSat</returns> 
        public async Task<RetornoSat> Ativa_PersistenciaSessaoAsync(ConfiguracoesPdv configuracoesPdv)
        {
            _logger.LogAsInformation("Configuracoes_PDV", configuracoesPdv);

            RetornoSat oretorno = new RetornoSat();
            // The first pass only looks up each manufacturer id and collects the unknown ones.
            // Nothing is updated unless every id in the list exists.
            var sFabricantes_Invalidos = new StringBuilder();
            foreach (var fabricante in configuracoesPdv.Fabricantes_AutorizadosList.Select(dto => dto.Fabricante))
            {
                var dadosFabricante = await _unitOfWork.FabricantesAutorizadosRepository.GetFabricanteAsync(fabricante);

                if (dadosFabricante is null)
                {
                    if (sFabricantes_Invalidos.Length != 0)
                        sFabricantes_Invalidos.Append(',');

                    sFabricantes_Invalidos.Append(fabricante);
                }
            }

            if (sFabricantes_Invalidos.Length != 0)
            {
                oretorno.EEEEE = "08099";
                // A comma means two or more unknown ids and switches the text to the plural. Ids 3
                // and 7 give Fabricantes inválidos 3,7, while a single id 3 gives Fabricante
                // inválido 3.
                oretorno.mensagem = $"Fabricante{(sFabricantes_Invalidos.ToString().Contains(',') ? "s" : "")} inválido{(sFabricantes_Invalidos.ToString().Contains(',') ? "s" : "")} {sFabricantes_Invalidos?.ToString()}";
            }
            else
            {
                // The second pass reads each manufacturer again and writes the requested flag with
                // Session reset to 0. An id listed twice is written twice, and the later entry
                // wins. An empty list skips both loops and still reports success.
                foreach (var dto in configuracoesPdv.Fabricantes_AutorizadosList)
                {
                    var dadosFabricante = await _unitOfWork.FabricantesAutorizadosRepository.GetFabricanteAsync(dto.Fabricante);
                    dadosFabricante.usa_persistencia_sessao = dto.PersistenciaSessao;
                    dadosFabricante.Session = 0;
                    await _unitOfWork.FabricantesAutorizadosRepository.UpdateFabricantesAutorizadosAsync(dadosFabricante);
                }

                oretorno.EEEEE = "08000";
                oretorno.mensagem = "Solicitação efetuada com sucesso";
            }

            _logger.LogAsInformation("Retorno", oretorno);

            return oretorno;
        }

        /// <summary>
        /// Solicita a nuvem a alteração da configuração de Fabricantes Autorizados.
        /// </summary>
        /// <param name="persistenciaSessao"></param>
        /// <returns></returns>
        public async Task Ativa_PersistenciaSessaoTelaAsync(PersistenciaSessao persistenciaSessao)
        {
            _logger.LogAsInformation("PersistenciaSessao", persistenciaSessao);

            // Applies the single screen setting to every authorized manufacturer, resetting
            // Session to 0 on each, with one update call per row.
            var fabricantes = await _unitOfWork.FabricantesAutorizadosRepository.GetAllAsync();
            foreach (var fabricante in fabricantes)
            {
                fabricante.usa_persistencia_sessao = persistenciaSessao.Persistencia_Sessao;
                fabricante.Session = 0;
                await _unitOfWork.FabricantesAutorizadosRepository.UpdateFabricantesAutorizadosAsync(fabricante);
            }
        }

        /// <summary>
        /// Método para comunicar com a nuvem e retornar o StatusSat, ou seja a próxima chave
        /// </summary>
        /// <returns></returns>
        public async Task<StatusSat> Comunica_MIDe_CentralAsync()
        {
            // dtInicio feeds the elapsed-time log in the finally block.
            DateTime dtInicio = DateTime.Now;
            StatusSat StatusSat = new StatusSat();

            // These loads and the deserialization run outside the try. A failure here reaches the
            // caller without the timing log being written.
            var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            var emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            var emitPrincipaldataBase = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(emissorPrincipal.CNPJ);
            DadosEmissor emissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitPrincipaldataBase.dadosEmissor);

            try
            {
                // Early exits, in order: offline sale mode with an empty message, no usable SAT,
                // an inactive emitter, no stored communication record, and a SAT operation already
                // running. Each returns the blank StatusSat with only Mensagem_Retorno set.
                if (config.utilizaSAT == (int)TipoSolicitacaoVenda.Offline)
                {
                    StatusSat.Mensagem_Retorno = "";
                    return StatusSat;
                }

                if (ValidateFabricanteDesabilitado(emissor, config))
                {
                    StatusSat.Mensagem_Retorno = "Não existe SAT Configurado";
                    return StatusSat;
                }

                if (emissor.Inativo == (int)SituacaoEmissor.Inativo)
                {
                    StatusSat.Mensagem_Retorno = emissor.MotivoInativacao;
                    return StatusSat;
                }

                if (await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync() == null)
                {
                    StatusSat.Mensagem_Retorno = new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao);
                    return StatusSat;
                }

                if (await _unitOfWork.JsonRepository.Verifica_SAT_ProcessandoAsync())
                {
                    StatusSat.Mensagem_Retorno = $"SAT em processamento neste momento: {DateTime.Now:HH:mm:sszzz} - Operação cancelada";
                    return StatusSat;
                }

                // The same context text goes to the constructor and to Carrega_DLLAsync. The
                // library must be loaded before the device is queried.
                var sat = new Sat(_unitOfWork, _logger, "Comnica_MIDe_Central ConsultarStatusOperacional");
                await sat.Carrega_DLLAsync("Comnica_MIDe_Central ConsultarStatusOperacional");

                if (!(sat.Utiliza_SAT && SatDeviceDriver.Initialized))
                {
                    _logger.LogAsInformation("Não foi possível carregar a DLL do Fabricante.");
                    StatusSat.Mensagem_Retorno = "Não foi possível carregar a DLL do Fabricante.";
                    return StatusSat;
                }

                // Queries the device with the activation code stored in the configuration.
                RetornoSat retorno = await sat.ConsultarStatusOperacionalAsync(config.codigoAtivacaoSAT);

                // A null reply is only logged, and the StatusSat returned carries no message at
                // all.
                if (retorno == null)
                {
                    _logger.LogAsInformation("Não houve retorno do SAT");
                    return StatusSat;
                }

                // Any reply code other than 10000 passes the device's message back unchanged.
                if (retorno.EEEEE != "10000")
                {
                    StatusSat.Mensagem_Retorno = retorno.mensagem;
                    return StatusSat;
                }

                // The number is taken from LISTA_INICIAL as it is. Only when that yields 0 is
                // ULTIMO_CFE_SAT used, with 1 added. Example: a short LISTA_INICIAL, and 000123 at
                // the parsed offset of ULTIMO_CFE_SAT, gives 124.
                long ultimoCfe = ValidateUltimoCfe(retorno.LISTA_INICIAL);

                if (ultimoCfe == 0)
                {
                    ultimoCfe = ValidateUltimoCfe(retorno.ULTIMO_CFE_SAT, 1);
                }

                // A short or empty ULTIMO_CFE_SAT gives 0 without the increment and stops here. A
                // long one that fails to parse gives 1 and continues.
                if (ultimoCfe <= 0)
                {
                    StatusSat.Mensagem_Retorno = "Não foi encontrado número válido";
                    return StatusSat;
                }

                string cnpj = emissorPrincipal.CNPJ;
                // In homologation the CNPJ sent is the SAT model's homologation manufacturer CNPJ
                // instead of the principal emitter's CNPJ.
                if (emissor.Ambiente_Homologacao == 1)
                {
                    cnpj = (await _unitOfWork.ModeloSatRepository.GetByIdModeloSatAsync(config.modeloSAT)).CNPJ_Fabricante_Homol;
                }

                StatusSat.Ultimo_CFe = ultimoCfe;
                StatusSat.Serie_SAT = retorno.NSERIE;
                StatusSat.CNPJ_Emissor = cnpj;

                _logger.LogAsInformation("Status", StatusSat);

                // The error result of RetornaDadosComunicacao is discarded here, unlike several
                // other calls. Only the existence of a communication record was checked earlier.
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (_, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                string sData = JsonSerializerHelper.Serialize(StatusSat);

                var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                              "api/NFCWebApi/Atualiza_Status_CFe",
                                                              sData,
                                                              contentType);

                // The server's reply replaces the local status object. The caller and the finally
                // log both see the server's version.
                StatusSat = JsonSerializerHelper.Deserialize<StatusSat>(retornoString);

                return StatusSat;
            }
            finally
            {
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio),StatusSat);
            }
        }

        /// <summary>
        /// Consulta notas emitidas em um determinado período e que estão prontas para serem colocadas em contingência.
        /// </summary>
        /// <param name="dadosConsulta"></param>
        /// <returns></returns>
        public async Task<IList<DadosConsultaFechamento>> ConsultaFechamentoAsync(DadosConsultaFechamento dadosConsulta)
        {
            // Fetches the server's closing counts and merges in local pending CF-e contingency
            // records. A null query or a failed date or CNPJ check returns a one-row list holding
            // only Mensagem. Those returns happen before the try, so no timing log is written for
            // them.
            DateTime dtInicio = DateTime.Now;
            IList<DadosConsultaFechamento> retorno = new List<DadosConsultaFechamento>();
            _logger.LogAsInformation("DadosConsultaFechamento", dadosConsulta);

            if (dadosConsulta == null)
            {
                retorno.Add(new DadosConsultaFechamento { Mensagem = msgErros.RetornaErro(CodigosErro.EntradaInvalida).xMotivo });
                return retorno;
            }

            // StartDate and EndDate are non-null whenever ErrorMessage is null, which is why they
            // are dereferenced with ! further down.
            var (ErrorMessage, StartDate, EndDate) = ValidateDadosFechamento(dadosConsulta.DataInicial, dadosConsulta.DataFinal, dadosConsulta.CNPJ);

            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                retorno.Add(new DadosConsultaFechamento { Mensagem = ErrorMessage });
                return retorno;
            }

            try
            {
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (var retornoPadrao, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                // A non-null error object stops the call with a one-row list, before anything is
                // sent.
                if (retornoPadrao != null)
                {
                    retorno.Add(new DadosConsultaFechamento { Mensagem = "URL de comunicação não encontrada!" });
                    return retorno;
                }

                string sDados = JsonSerializerHelper.Serialize(dadosConsulta);

                var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                              "api/MIDWebApi/ConsultaFechamento",
                                                              sDados,
                                                              contentType);

                // If deserialization throws, the catch adds the exception message to the list,
                // which is still empty at that point.
                retorno = JsonSerializerHelper.Deserialize<IList<DadosConsultaFechamento>>(retornoString);
                return await BuscaSatClientAsync(retorno, StartDate!.Value, EndDate!.Value, dadosConsulta);

            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
                retorno.Add(new DadosConsultaFechamento {  Mensagem = ex.Message});
                return retorno;
            }
            finally
            {
                // Logs the elapsed time, the authentication and authorization times recorded by
                // this call's Comunicacao, and the final list.
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio,comunicacao?.Tempo_Autenticacao,comunicacao?.Tempo_Autorizacao),retorno);
            }
        }

        /// <summary>
        /// Consulta Código GTIN, informado na grade dos produtos do emissor. 
        /// </summary>
        /// <param name="GTIN"></param>
        /// <param name="CNPJ"></param>
        /// <param name="VersaoSchema"></param>
        /// <returns></returns>
        public async Task<RetornoConsultaGtin> ConsultaGTINAsync(long GTIN, string CNPJ, string VersaoSchema)
        {
            try
            {
                // The GTIN and CNPJ form a query string appended to the resource, with
                // VersaoSchema added only when it is non-empty, as in
                // ?GTIN=123&CNPJ=456&VersaoSchema=2.
                string apiEVOParams = $"?GTIN={GTIN}&CNPJ={CNPJ}";

                if (!string.IsNullOrEmpty(VersaoSchema))
                {
                    apiEVOParams += $"&VersaoSchema={VersaoSchema}";
                }

                // A missing communication record throws here. The catch turns that into the fixed
                // M0089 reply, like any other failure.
                if (await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync() == null)
                {
                    throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao));
                }

                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (_, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                var recurso = "api/MIDWebApi/ConsultaGTIN";

                // For this GET the third argument carries the query string, where the PUT calls
                // pass a JSON body.
                var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Get,
                                                                       recurso,
                                                                       apiEVOParams,
                                                                       contentType);

                return JsonSerializerHelper.Deserialize<RetornoConsultaGtin>(retornoString);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
                // Every failure, including parse errors, yields this same code and text. The real
                // exception appears only in the log.
                return new RetornoConsultaGtin { cStat = "M0089", xMotivo = "Problemas de comunicação: Erro interno." };
            }
        }

        /// <summary>
        /// Retorna uma lista com o número de notas organizadas por status.
        /// </summary>
        /// <param name="dadosConsulta"></param>
        /// <returns></returns>
        public async Task<IList<DadosConsultaNf>> ConsultaNfSinteticoAsync(DadosConsultaNf dadosConsulta)
        {
            // Fetches the server's per-series NFC-e counts and merges in local contingency
            // records. The query's series and note-number range are passed on to that local
            // lookup. Early returns before the try write no timing log.
            DateTime dtInicio = DateTime.Now;
            _logger.LogAsInformation("DadosConsultaNf", dadosConsulta);

            IList<DadosConsultaNf> retorno = new List<DadosConsultaNf>();

            if (dadosConsulta == null)
            {
                retorno.Add(new DadosConsultaNf { Mensagem = msgErros.RetornaErro(CodigosErro.EntradaInvalida).xMotivo });
                return retorno;
            }

            var (ErrorMessage, StartDate, EndDate) = ValidateDadosFechamento(dadosConsulta.DataInicial, dadosConsulta.DataFinal, dadosConsulta.CNPJ);

            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                retorno.Add(new DadosConsultaNf { Mensagem = ErrorMessage });
                return retorno;
            }

            try
            {
                #region ** BUSCA MID
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (var retornoPadrao, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                if (retornoPadrao != null)
                {
                    retorno.Add(new DadosConsultaNf { Mensagem = "URL de comunicação não encontrada!" });
                    return retorno;
                }

                string sDados = JsonSerializerHelper.Serialize(dadosConsulta);

                var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                              "api/MIDWebApi/ConsultaNfSintetico",
                                                              sDados,
                                                              contentType);

                retorno = JsonSerializerHelper.Deserialize<IList<DadosConsultaNf>>(retornoString);
                #endregion

                // The dates validated above are the range for the local contingency query. The
                // merged list is returned, with the totals recomputed.
                return await BuscaContingenciaClientAsync(retorno, StartDate!.Value, EndDate!.Value, dadosConsulta);
            }
            catch (Exception ex)
            {
                // Any failure adds the exception message to whatever the list holds at that
                // moment.
                _logger.LogAsError(ex, "Erro inesperado");
                retorno.Add(new DadosConsultaNf { Mensagem = ex.Message});
                return retorno;
            }
            finally
            {
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio,comunicacao?.Tempo_Autenticacao,comunicacao?.Tempo_Autorizacao),retorno);
            }
        }

        /// <summary>
        /// Retorna uma lista com as notas Canceladas ou Inutilizadas, caso existam na faixa informada.
        /// </summary>
        /// <param name="dados"></param>
        /// <returns></returns>
        public async Task<RetornoNotasCanceladasInutilizadas> ConsultaNotasInutilizadasCanceladasAsync(DadosConsultaCanceladaInutilizada dados)
        {
            // This method has no try/catch. A missing emitter or emitter JSON, an inactive
            // emitter, missing communication data, and any HTTP or parse failure all reach the
            // caller as exceptions.
            var emitPrincipaldataBase = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(dados.cnpj);

            if (emitPrincipaldataBase?.dadosEmissor == null)
            {
                throw new InvalidOperationException("Não existe dados do emissor");
            }

            DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitPrincipaldataBase.dadosEmissor);

            if (dadosEmissor.Inativo == (int)SituacaoEmissor.Inativo)
            {
                // The emitter's inactivity reason becomes the exception message.
                throw new InvalidOperationException(dadosEmissor.MotivoInativacao);
            }

            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
            (var retornoPadrao, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

            if (retornoPadrao != null)
            {
                // A non-null error object from RetornaDadosComunicacao throws, instead of being
                // returned as a reply.
                throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao));
            }

            string sDados = JsonSerializerHelper.Serialize(dados);

            var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                          "api/MIDWebApi/ConsultaNotasInutilizadasCanceladas",
                                                          sDados,
                                                          contentType);

            return JsonSerializerHelper.Deserialize<RetornoNotasCanceladasInutilizadas>(retornoString);
        }

        #region notas emitidas na faixa informada

        /// <summary>
        /// Retorna uma lista com as notas emitidas na faixa informada.
        /// </summary>
        /// <param name="dados"></param>
        /// <returns></returns>
        public async Task<RetornoNotasRangeStatus> ConsultaNotasRangeAsync(DadosConsultaRange dados)
        {
            // Same sequence as ConsultaNotasInutilizadasCanceladasAsync; only the resource and the
            // result type differ. Every failure propagates to the caller as an exception.
            var emitPrincipaldataBase = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(dados.cnpj);

            if (emitPrincipaldataBase?.dadosEmissor == null)
            {
                throw new InvalidOperationException("Não existe dados do emissor");
            }

            DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitPrincipaldataBase.dadosEmissor);

            if (dadosEmissor.Inativo == (int)SituacaoEmissor.Inativo)
            {
                throw new InvalidOperationException(dadosEmissor.MotivoInativacao);
            }

            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
            (var retornoPadrao, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

            if (retornoPadrao != null)
            {
                throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao));
            }

            string sDados = JsonSerializerHelper.Serialize(dados);

            var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                          "api/MIDWebApi/ConsultaNotasRange",
                                                          sDados,
                                                          contentType);

            return JsonSerializerHelper.Deserialize<RetornoNotasRangeStatus>(retornoString);
        }

        #endregion

        public async Task<IList<DadosConsultaProcessoIncompleto>> ConsultaProcessoIncompletoAsync(FiltroConsultaProcessoIncompleto dadosConsulta)
        {
            // Builds the incomplete-process report from local repositories only; no central call
            // is made. Failed checks return a one-row list with cStat XXX.
            DateTime dtInicio = DateTime.Now;
            IList<DadosConsultaProcessoIncompleto> retorno = new List<DadosConsultaProcessoIncompleto>();
            _logger.LogAsInformation("FiltroConsultaProcessoIncompleto", dadosConsulta);


            if (dadosConsulta == null)
            {
                retorno.Add(new DadosConsultaProcessoIncompleto { cStat = "XXX", xMotivo = msgErros.RetornaErro(CodigosErro.EntradaInvalida).xMotivo });
                return retorno;
            }

            // The results of TryParse are ignored. A failed parse leaves DateTime.MinValue, which
            // the next check detects, and a date that really parses to MinValue is rejected as
            // well.
            DateTime.TryParse(dadosConsulta.DataInicial, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime startDate);
            DateTime.TryParse(dadosConsulta.DataFinal, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime endDate);
            if (startDate == DateTime.MinValue || endDate == DateTime.MinValue)
            {
                retorno.Add(new DadosConsultaProcessoIncompleto { cStat = "XXX", xMotivo = "Data inicial/final inválida!" });
                return retorno;
            }

            var span = new TimeSpan(23, 59, 59);
            // Only the end is stretched to 23:59:59. The start keeps any time it was given, so a
            // range on a single day passes the order check.
            endDate = endDate.Date + span;
            if (startDate > endDate)
            {
                retorno.Add(new DadosConsultaProcessoIncompleto { cStat = "XXX", xMotivo = "Data inicial não pode ser maior que a final!" });
                return retorno;
            }

            try
            {
                // Reads every incomplete-process note in the range, for all emitters.
                var listaNotasProcesso = await _unitOfWork.NotaProcessoIncompletoRepository.SearchListAsync(t => t.data >= startDate && t.data <= endDate);

                foreach (var item in listaNotasProcesso)
                {
                    var dado = new DadosConsultaProcessoIncompleto
                    {
                        CNPJ = item.Cnpj,
                        Data = item.data.ToString("yyyy-MM-dd HH:mm:ss"),
                        NrNota = item.numeroNota,
                        Serie = item.serie,
                    };

                    // Enviando and Processando_Sefaz are both reported as Enviando. Other statuses
                    // leave Status unset unless a branch below fills it.
                    if (item.lx_status_nota.Equals((int)StatusNotaProcessoIncompleto.Enviando) ||
                       (item.lx_status_nota.Equals((int)StatusNotaProcessoIncompleto.Processando_Sefaz)))
                    {
                        dado.Status = StatusNotaProcessoIncompleto.Enviando.ToString();
                    }

                    // Each note is matched to a pending authorization by emitter id, number and
                    // series, with one query per note.
                    var autorizacaoPendente = await _unitOfWork.AutorizacoesPendentesRepository.FirstOrDefaultAsync(t => t.Id_emit == item.id_emit
                                                                                                                      && t.numeroNota == item.numeroNota
                                                                                                                      && t.serie == item.serie);
                    if (autorizacaoPendente != null)
                    {
                        RetornoPadrao? RetornaPadrao = null;

                        if (!string.IsNullOrEmpty(autorizacaoPendente.retorno))
                            RetornaPadrao = JsonSerializerHelper.Deserialize<RetornoPadrao>(autorizacaoPendente.retorno);

                        // Only Aut_Sefaz_Erro and Cancelar_Enviando count as resolved, and the
                        // stored SEFAZ reply fields are copied when retorno holds JSON. Any other
                        // pending status marks the note as still being sent.
                        if (autorizacaoPendente.Lx_status.Equals((int)StatusContingencia.Aut_Sefaz_Erro) || autorizacaoPendente.Lx_status.Equals((int)StatusContingencia.Cancelar_Enviando))
                        {
                            if (RetornaPadrao != null)
                            {
                                dado.cStat = RetornaPadrao.cStat;
                                dado.xMotivo = RetornaPadrao.xMotivo;
                                dado.dhRetorno = RetornaPadrao.dhRetorno;
                                dado.nProt = RetornaPadrao.nProt;
                            }
                            dado.Status = StatusNotaProcessoIncompleto.Resolvido.ToString();
                        }
                        else
                        {
                            dado.Status = StatusNotaProcessoIncompleto.Enviando.ToString();
                        }
                    }
                    else
                    {
                        // With no pending authorization, only a note already marked Resolvido gets
                        // a status and the XXX advice. Any other note keeps what the first check
                        // set.
                        if (item.lx_status_nota.Equals((int)StatusNotaProcessoIncompleto.Resolvido))
                        {
                            dado.Status = StatusNotaProcessoIncompleto.Resolvido.ToString();
                            dado.cStat = "XXX";
                            dado.xMotivo = "Nota Já processada. Favor realizar uma consulta a Nuvem";
                        }

                    }

                    retorno.Add(dado);
                }

                return retorno;
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
                // Any failure appends an error row to the rows built so far.
                retorno.Add(new DadosConsultaProcessoIncompleto { cStat = "XXX", xMotivo = ex.Message});
                return retorno;
            }
            finally
            {
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio),retorno);
            }
        }

        public async Task<RetornoConsultaSap> CuponsNaoIntegradosAsync(DadosConsulta dadosConsulta)
        {
            // For one CNPJ, lists the SAP integration records that are still waiting or in error:
            // one entry per record, plus one more per cancellation event. The emitter's SAP
            // address and credentials are returned alongside them, and only the logged copy hides
            // the password.
            int iAguardandoSincronizacao;
            int iErro;

            RetornoConsultaSap olstRetorno = new RetornoConsultaSap { ListaRetornoSap = new List<RetornoSap>() };
            RetornoSap oRetorno = new RetornoSap();
            DateTime dtInicio = DateTime.Now;
            _logger.LogAsInformation("dadosConsulta", dadosConsulta);

            try
            {
                var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(dadosConsulta.Cnpj);

                // A missing emitter or emitter JSON adds this message row without stopping. A
                // missing emitter then throws below, and the catch adds a second row.
                if (emit?.dadosEmissor == null)
                {
                    oRetorno.Mensagem = "Não existe dados do emissor";
                    olstRetorno.ListaRetornoSap.Add(oRetorno);
                }

                if (emit == null)
                    throw new InvalidOperationException("Emissor não cadastrado na aplicação");
                DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);

                if (string.IsNullOrEmpty(dadosEmissor.Endereco_API_SAP))
                    throw new InvalidOperationException("Emissor não utiliza integração Sap");

                olstRetorno.EnderecoSap = dadosEmissor.Endereco_API_SAP;
                // Usuario_API_SAP holds the user and password separated by |, so u1|p1 gives
                // Usuario u1 and Senha p1. Without a | the access to index 1 throws, and the catch
                // reports it.
                olstRetorno.Usuario = dadosEmissor.Usuario_API_SAP.Split('|')[0];
                olstRetorno.Senha = dadosEmissor.Usuario_API_SAP.Split('|')[1];

                iAguardandoSincronizacao = (int)StatusSincronizacaoSap.AguardandoSincronizacao;
                iErro = (int)StatusSincronizacaoSap.Erro;

                // A record qualifies when either the note's status or the event's status is
                // waiting or in error.
                var listaIntegracao = await _unitOfWork.IntegracaoSapRepository
                                                       .SearchListAsync(f => f.CNPJ == dadosConsulta.Cnpj && 
                                                                       (f.StatusSincronizacaoSAP == iAguardandoSincronizacao || f.StatusSincronizacaoSAP == iErro ||
                                                                        f.StatusSincronizacaoSAPEv == iAguardandoSincronizacao || f.StatusSincronizacaoSAPEv == iErro));


                // When nothing qualifies, a single entry with this message is returned, together
                // with the SAP fields already filled.
                if (!listaIntegracao.Any())
                {
                    oRetorno.Mensagem = "Não existem cupons com pendéncia de Integração";
                    olstRetorno.ListaRetornoSap.Add(oRetorno);
                    return olstRetorno;
                }


                foreach (var dadosIntegracao in listaIntegracao)
                {
                    oRetorno = new RetornoSap();

                    // Stored replies may be a JSON array. Removing every [ and ] turns a
                    // one-element array into a single object, and if parsing still fails, the raw
                    // text becomes the message.
                    if (!string.IsNullOrEmpty(dadosIntegracao.Retorno))
                    {
                        try
                        {
                            oRetorno = JsonSerializerHelper.Deserialize<RetornoSap>(dadosIntegracao.Retorno.Replace("[", "").Replace("]", ""));
                        }
                        catch
                        {
                            oRetorno.CupomFiscal = dadosIntegracao.NumeroNota.ToString();
                            oRetorno.Mensagem = dadosIntegracao.Retorno;
                        }
                    }
                    else
                    {
                        oRetorno.CupomFiscal = dadosIntegracao.NumeroNota.ToString();
                        oRetorno.Mensagem = "Cupom de autorização/inutilização ainda não foi integrado";
                    }

                    // The authorization or inutilization entry is added before the event check, so
                    // a cancelled note yields two consecutive entries.
                    olstRetorno.ListaRetornoSap.Add(oRetorno);
                    // Verificar se o Cupom é de cancelamento 
                    if (!string.IsNullOrEmpty(dadosIntegracao.xmlEvento))
                    {
                        oRetorno = new RetornoSap();
                        if (!string.IsNullOrEmpty(dadosIntegracao.RetornoEvento))
                        {
                            try
                            {
                                oRetorno = JsonSerializerHelper.Deserialize<RetornoSap>(dadosIntegracao.RetornoEvento.Replace("[", "").Replace("]", ""));
                            }
                            catch
                            {
                                oRetorno.Mensagem = dadosIntegracao.Retorno;
                                oRetorno.CupomFiscal = dadosIntegracao.NumeroNota.ToString();
                            }
                        }
                        else
                        {
                            oRetorno.CupomFiscal = dadosIntegracao.NumeroNota.ToString();
                            oRetorno.Mensagem = "Cupom de cancelamento ainda não foi integrado";
                        }

                        olstRetorno.ListaRetornoSap.Add(oRetorno);
                    }
                }

                return olstRetorno;
            }
            catch (Exception e)
            {
                // oRetorno is whichever entry was being built when the error happened. It receives
                // the error text and is appended to the list.
                oRetorno.Mensagem = $"Erro ao verificar status da Integração. Erro={e.Message}";
                olstRetorno.ListaRetornoSap.Add(oRetorno);

                _logger.LogAsError(e, "Erro inesperado");
                return olstRetorno;
            }
            finally
            {
                // OcultaSenha masks the password only for the log; the returned object keeps the
                // real one.
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio),OcultaSenha(olstRetorno));
            }
        }

        public async Task<MidaZa.Domain.Models.RetornoPadrao> EnviaDadosPdvAsync(DadosPdv dadosPdv)
        {
            // Every outcome returns a RetornoPadrao with only xMotivo set. Validation errors,
            // missing communication data and HTTP failures are all caught and described there.
            var retornoPadrao = new RetornoPadrao();

            _logger.LogAsInformation("DadosPdv", dadosPdv);

            try
            {
                if (string.IsNullOrWhiteSpace(dadosPdv.Nome))
                {
                    throw new InvalidOperationException("Nome do Pdv deve ser informado.");
                }

                if (string.IsNullOrWhiteSpace(dadosPdv.Versao))
                {
                    throw new InvalidOperationException("Verséo do Pdv deve ser informada.");
                }

                // IdSolucao 0 and 1 are rejected, so 2 is the smallest value accepted.
                if (dadosPdv.IdSolucao <= 1)
                {
                    throw new InvalidOperationException("Identificador da Solução deve ser informada e ser maior que 1.");
                }

                // The client version is written into the caller's object before it is serialized.
                // When an authentication record exists, its digital identification is written too.
                dadosPdv.VersaoClient = VersionInfo.ClientInDatabaseVersion.ToString();

                var autenticacao = await _unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();
                if (autenticacao != null)
                {
                    dadosPdv.IdentificacaoDigital = autenticacao.Identificacaodigital;
                }

                if (await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync() == null)
                {
                    throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao));
                }

                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (_, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                string sData = JsonSerializerHelper.Serialize<DadosPdv>(dadosPdv);

                // The service reply is not read; reaching the next line counts as success.
                await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                   "api/MIDWebApi/EnviaDadosPdv",
                                                   sData,
                                                   contentType);

                retornoPadrao.xMotivo = "Os dados do PDV foram enviados para a Nuvem.";
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
                retornoPadrao.xMotivo = string.Format("Ocorreu um erro no processo: {0}", ex.Message);
            }

            return retornoPadrao;
        }

        /// <summary>
        /// Método para extrair o signAC e o CNPJ do Emissor
        /// 
        /// Inserido pela mudança do Client que trabalha com DB suja. 
        /// SignAC e CNPJ eram parte do de comunicação
        /// e foram separados no Json de configuração do emissor.
        /// Mas o método de migração do client não resolve esse
        /// problema, sendo apenas um paliativo.
        /// </summary>
        /// <returns></returns>
        public async Task<RetornoSat> GerarAssinaturaSATAsync()
        {
            // Only the Online sale mode continues. Other modes and a missing emitter return a
            // RetornoSat holding only a message, while an inactive emitter throws.
            var configuracoes = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

            if (configuracoes.utilizaSAT != (int)TipoSolicitacaoVenda.Online)
                return LogAndReturnSatMessage("Tipo de emissão não é CFe");

            var emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

            // The SAT emulator's manufacturer row is read before the emitter checks. Its Inativo
            // flag decides the homologation shortcut in AssociarAssinaturaSATAsync.
            var fabricante = await _unitOfWork.FabricantesAutorizadosRepository.GetFabricanteAsync((byte)Fabricante.SAT_Emulador);

            bool isEmuladorInativo = fabricante.Inativo == (int)FabricanteStatus.Inativo;

            if (emissorPrincipal == null)
                return LogAndReturnSatMessage("Emissor Principal não cadastrado na aplicação");

            var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(emissorPrincipal.CNPJ);

            if (emit == null)
                return LogAndReturnSatMessage("Emissor não cadastrado na aplicação");

            DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);

            // In homologation this may swap in the emitter data stored under the SAT model's
            // manufacturer CNPJ.
            dadosEmissor = await GetDadosEmissorHmlAsync(dadosEmissor, configuracoes, emissorPrincipal);

            if (dadosEmissor.Inativo == (int)SituacaoEmissor.Inativo)
            {
                throw new InvalidOperationException(dadosEmissor.MotivoInativacao);
            }

            // Both SignAC and CNPJ_Software_House must be present for a direct association. If
            // either is empty, the signature is first requested from the central service.
            bool hasSignAcAndCnpj = !(string.IsNullOrEmpty(dadosEmissor.CNPJ_Software_House) || string.IsNullOrEmpty(dadosEmissor.SignAC));

            // The direct branch passes dadosEmissor.CnpjCpf as the CNPJ, while the generation
            // branch passes emit.CNPJ.
            return hasSignAcAndCnpj
                ? await AssociarAssinaturaSATAsync(dadosEmissor.CnpjCpf, dadosEmissor.SignAC, dadosEmissor.CNPJ_Software_House, configuracoes.fabricante, dadosEmissor.Ambiente_Homologacao, isEmuladorInativo)
                : await GerarAssinaturaSatMidAsync(emit, dadosEmissor, configuracoes, isEmuladorInativo);
        }

        // Método para retornar a Assinatura do AC

        private async Task<RetornoSat> GerarAssinaturaSatMidAsync(
            Emit emit,
            DadosEmissor dadosEmissor,
            Configuracoes configuracoes,
            bool isEmuladorInativo)
        {
            // Any error object from RetornaDadosComunicacao throws before the GET is sent.
            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
            (RetornoPadrao retornoPadrao, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

            if (retornoPadrao is not null)
            {
                _logger.LogAsInformation("Retorno", retornoPadrao);
                throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao));
            }

            // The query carries the emitter's CNPJ and the current software-house CNPJ. The reply
            // is emitter JSON holding the generated values.
            var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Get,
                                                                   "api/MIDWebApi/GerarAssinaturaSAT",
                                                                  $"?cnpj={emit.CNPJ}&cnpjSoftwareHouse={dadosEmissor.CNPJ_Software_House}",
                                                                   contentType);

            // Retorno não pode ser nulo, se retornar é pq foi possível gerar a assinatura
            if (!string.IsNullOrEmpty(retornoString))
            {
                // Only SignAC and CNPJ_Software_House are taken from the reply. The whole
                // dadosEmissor is then serialized back into emit.dadosEmissor, AssCFe is set to 1
                // and the row is saved. With an empty reply nothing is saved, and the association
                // below runs with the values already held.
                DadosEmissor dadosEmissorCallback = JsonSerializerHelper.Deserialize<DadosEmissor>(retornoString);
                dadosEmissor.SignAC = dadosEmissorCallback.SignAC;
                dadosEmissor.CNPJ_Software_House = dadosEmissorCallback.CNPJ_Software_House;
                emit.dadosEmissor = JsonSerializerHelper.Serialize(dadosEmissor);
                emit.AssCFe = 1;

                await _unitOfWork.EmitRepository.UpdateEmissorAsync(emit);
            }

            // Assim podemos pegar o AssCFe atualizado e fazer a associação da assinatura
            return await AssociarAssinaturaSATAsync(emit.CNPJ,
                                                    dadosEmissor.SignAC,
                                                    dadosEmissor.CNPJ_Software_House,
                                                    configuracoes.fabricante, 
                                                    dadosEmissor.Ambiente_Homologacao,
                                                    isEmuladorInativo);
        }

        private async Task<DadosEmissor> GetDadosEmissorHmlAsync(DadosEmissor dadosEmissor, Configuracoes configuracoes, EmissorPrincipal emissorPrincipal)
        {
            // The input is returned unchanged outside homologation or with an Unknown
            // manufacturer.
            if (dadosEmissor.Ambiente != (int)TipoAmbiente.Homologacao)
                return dadosEmissor;

            if (configuracoes.fabricante == (int)Fabricante.Unknown)
                return dadosEmissor;

            // Reads the homologation manufacturer CNPJ of the configured SAT model.
            string CNPJ_Fabricante = (await _unitOfWork.ModeloSatRepository
                                                           .GetByIdModeloSatAsync(configuracoes.modeloSAT)).CNPJ_Fabricante_Homol;

            // When that CNPJ is non-empty and differs from the principal emitter's CNPJ, the
            // emitter stored under it replaces the input. A row must exist for it, because its
            // dadosEmissor is read directly.
            if (CNPJ_Fabricante != "" && CNPJ_Fabricante != emissorPrincipal.CNPJ)
            {
                var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(CNPJ_Fabricante);
                dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
            }

            return dadosEmissor;
        }

        private RetornoSat LogAndReturnSatMessage(string message)
        {
            _logger.LogAsInformation(message);
            // The returned RetornoSat carries only the message; EEEEE and the other fields keep
            // their defaults.
            return new RetornoSat() { mensagem = message };
        }

        /// <summary>
        /// Obtém a chave pública utilizada pelo server para criptografar dados no server e decriptografar aqui no Client.
        /// 
        /// Esta atualização é realizada na tabela Configuração do Client, na coluna "ChavePublica".
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetChavePublicaAsync()
        {
            string retorno;
            try
            {
                // A key already stored in the configuration is returned without a network call.
                // Only an empty value triggers the fetch below.
                var configCA = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

                retorno = configCA.ChavePublica;

                // recupera a chave pública na base
                if (!string.IsNullOrEmpty(retorno))
                    return retorno;

                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (RetornoPadrao retornoPadrao, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                if (retornoPadrao is not null)
                    throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao));

                // GET with no parameters; the whole reply body is taken as the key.
                retorno = await comunicacao.ExecutaHttpAsync(TipoHttp.Get,
                                                             "api/MIDWebApi/GetChavePublica",
                                                             "",
                                                             contentType);


                if (!string.IsNullOrEmpty(retorno))
                {
                    _logger.LogAsInformation("Atualizando ChavePublica", retorno);
                    // Double quotes are stripped before storing, so a reply of "abc" is saved as
                    // abc. The database and the cache are both updated.
                    configCA.ChavePublica = retorno.Replace("\"", "");
                    await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(configCA);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and then rethrown unchanged to the caller.
                _logger.LogAsError(e, "Erro inesperado");
                throw;
            }

            // An empty reply is returned as empty and nothing is stored, so the next call fetches
            // the key again.
            return retorno.Replace("\"", "");
        }

        public async Task<Client.Common.External.Model.NotaDetalheCabecalho> GetNotaDetalhesAsync(NotaDetalhePesquisa notaDetalhePesquisa)
        {
            DateTime dtInicio = DateTime.Now;
            // retorno is assigned only on success. Failure paths return a new object, so the
            // finally block logs null for them.
            Client.Common.External.Model.NotaDetalheCabecalho retorno = null!;

            try
            {
                _logger.LogAsInformation("NotaDetalhePesquisa", notaDetalhePesquisa);

                if (string.IsNullOrEmpty(notaDetalhePesquisa.CNPJ))
                {
                    throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.CNPJemissorNaoCadastrado).Replace("{0}", ""));
                }

                // The CNPJ root is the first eight characters after left-padding with zeros to 14.
                // 1234567000199 becomes 01234567000199, with root 01234567.
                string sRaiz_CNPJ = notaDetalhePesquisa.CNPJ.PadLeft(14, '0')[..8];

                // Some registered emitter's CNPJ must contain that root anywhere in the string,
                // not necessarily at its start.
                if ((await _unitOfWork.EmitRepository.GetEmissoresAsync()).FirstOrDefault(f => f.CNPJ.Contains(sRaiz_CNPJ)) is null)
                {
                    throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.CNPJemissorNaoCadastrado).Replace("{0}", sRaiz_CNPJ));
                }

                var emitPrincipaldataBase = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(notaDetalhePesquisa.CNPJ);

                // When the exact CNPJ has no row, the principal emitter's data is used for the
                // inactive check instead.
                if (emitPrincipaldataBase == null)
                {
                    var emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
                    emitPrincipaldataBase = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(emissorPrincipal.CNPJ);
                }

                if (emitPrincipaldataBase?.dadosEmissor == null)
                {
                    throw new InvalidOperationException("Não existe dados do emissor");
                }

                DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitPrincipaldataBase.dadosEmissor);

                if (dadosEmissor.Inativo == (int)SituacaoEmissor.Inativo)
                {
                    throw new InvalidOperationException(dadosEmissor.MotivoInativacao);
                }

                if (await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync() == null)
                {
                    throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao));
                }

                // The error object from RetornaDadosComunicacao is not checked here.
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (RetornoPadrao retornoPadrao, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                string sData = JsonSerializerHelper.Serialize<NotaDetalhePesquisa>(notaDetalhePesquisa);
                var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                              "api/MIDWebApi/GetNotaDetalhes",
                                                              sData,
                                                              contentType);

                RetornoPadrao retRetornoPadrao = JsonSerializerHelper.Deserialize<RetornoPadrao>(retornoString);

                // A non-empty xMotivo in the reply counts as failure. Otherwise XmlCompactado is
                // unpacked with DecodeToZIP, and the resulting text is parsed as JSON into the
                // header object.
                if (!string.IsNullOrEmpty(retRetornoPadrao.xMotivo))
                {
                    _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio) + "Falha na Solicitação",retRetornoPadrao);
                    return new Client.Common.External.Model.NotaDetalheCabecalho { HasErrors = true, Message = retRetornoPadrao.xMotivo };
                }
                else
                {
                    string sCompactado = retRetornoPadrao.XmlCompactado.DecodeToZIP();
                    retorno = JsonSerializerHelper.Deserialize<Client.Common.External.Model.NotaDetalheCabecalho>(sCompactado);
                }

                return retorno;
            }
            catch (Exception e)
            {
                // Exceptions become a reply with HasErrors set. They are not logged as errors and
                // show up only through the finally log.
                return new Client.Common.External.Model.NotaDetalheCabecalho { HasErrors = true, Message = e.Message };
            }
            finally
            {
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio),retorno);
            }
        }

        /// <summary>
        /// Método para obter informações de configuração do client, como versão do fabricante, mensagens de atualização, etc.
        /// </summary>
        /// <returns></returns>
        public async Task<RetornoPadrao> GetStatusClientAsync()
        {
            _logger.LogAsInformation("Recuperando informaéées de saéde do serviéo");

            // UtilCommon fills this reply from the configuration and the principal emitter's data.
            var oRetorno = new RetornoPadrao();

            var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            var emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

            var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(emissorPrincipal.CNPJ);
            // Stays null when the principal emitter has no row, and the helper then receives null.
            DadosEmissor dadosEmissor = null;

            if (emit != null)
            {
                dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
            }

            await _utilRetorno.Complementa_Informacoes_RetornoAsync(oRetorno, config, dadosEmissor);

            return oRetorno;
        }

        /// <summary>
        /// Método para integrar cupom de venda
        /// </summary>
        /// <param name="dadosConsulta"></param>
        /// <returns></returns>
        public async Task<RetornoConsultaSap> IntegrarCupomAsync(DadosConsulta dadosConsulta)
        {
            // Requests SAP integration of one note identified by CNPJ, series and number.
            // ListaRetornoSap stays null, and the single outcome is written to RetornoSap.
            RetornoConsultaSap oRetorno = new RetornoConsultaSap
            {
                ListaRetornoSap = null,
                RetornoSap = new RetornoSap()
            };
            DateTime dtInicio = DateTime.Now;
            _logger.LogAsInformation("dadosConsulta", dadosConsulta);


            try
            {
                bool bVerficarSituacaoIntegracao = true;
                // An existing integration record means the note is queued again. A missing one
                // means the XML is rebuilt from a note query and handed to the SAP transfer.
                var oDadosIntegracao = await _unitOfWork.IntegracaoSapRepository.FirstOrDefaultAsync(f => f.CNPJ == dadosConsulta.Cnpj && f.Serie == dadosConsulta.Serie && f.NumeroNota == dadosConsulta.NNF);

                var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(dadosConsulta.Cnpj);
                // The emitter must exist and Usuario_API_SAP must contain a |; otherwise the catch
                // reports the exception.
                DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);

                oRetorno.EnderecoSap = dadosEmissor.Endereco_API_SAP;
                oRetorno.Usuario = dadosEmissor.Usuario_API_SAP.Split('|')[0];
                oRetorno.Senha = dadosEmissor.Usuario_API_SAP.Split('|')[1];

                // Se não encontrar o cupom na Metadado,  busca o XML completo na VALNENEX pra fazer o reenvio
                // Acontece quando deleta o metadado para solicitar o reenvio, pois não guarda o XML dos cupons
                if (oDadosIntegracao == null)
                {
                    // The note query is asked to return the XML and to skip the DANFE.
                    dadosConsulta.DevolveXml = true;
                    dadosConsulta.GeraDanfe = false;
                    await _nfce.InitAsync();
                    var retornoPadrao = await _nfce.ConsultaAsync(dadosConsulta, true, true, true, false, false);

                    // Se cStat válido então Redirecionar para Web Service
                    if (ConstsCommon.CodStatusFinalAutorizacao.Contains(retornoPadrao.cStat)
                        || ConstsCommon.CodStatusFinalCancelamento.Contains(retornoPadrao.cStat)
                        || ConstsCommon.CodStatusFinalInutilizacao.Contains(retornoPadrao.cStat))
                    {
                        // Only cStat values in the final authorization, cancellation or
                        // inutilization sets reach the transfer. Any other value returns the
                        // query's xMotivo instead.
                        var configuracoes = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

                        // Only cStat 135 goes through this rewrite, which cuts the retEvento
                        // content out and recompresses the XML. Every other final status transfers
                        // XmlCompactado untouched.
                        if (retornoPadrao.cStat == "135")
                        {
                            // Remove a tag de retorno referente ao xml.
                            string xml_Auth = retornoPadrao.XmlCompactado.DecodeToZIP();
                            string tagRetEvento = UtilTransformadores.GetConteudoTag(xml_Auth, "retEvento");
                            xml_Auth = xml_Auth.Replace(tagRetEvento, "");

                            retornoPadrao.XmlCompactado = xml_Auth.EncodeToZIP();
                        }

                        // cStat 102 is stored as Inutilizacao and every other final status as
                        // Venda.
                        DataNotaClient DataNota = new DataNotaClient
                        {
                            GravarNovoRegistro = true,
                            Xml = retornoPadrao.XmlCompactado,
                            TipoIntegracao = configuracoes.TipoIntegracao,
                            TipoProcessamento = retornoPadrao.cStat == "102"
                                                ? (int)TipoProcessamento.Inutilizacao
                                                : (int)TipoProcessamento.Venda,
                            EnderecoApiSap = dadosEmissor.Endereco_API_SAP,
                            IdProduto = (int)TipoProduto.NFCe,
                        };

                        
                        // A 135 note is transferred with status 100; any other note keeps the
                        // cStat the query returned.
                        if(retornoPadrao.cStat == "135")
                        {
                           DataNota.CodStatusSefaz = "100";
                        }
                        else
                        {
                           DataNota.CodStatusSefaz = retornoPadrao.cStat; 
                        }
                        
                        var transfer = new TransferDataToRepositoryResolve(_unitOfWork,_logger);
                        await transfer.TryTransferXmlToSAPRepositoryAsync(DataNota);

                        // Se for cancelamento processa o evento também
                        if (!string.IsNullOrEmpty(retornoPadrao.XmlEventoCompactado))
                        {
                            // The cancellation pass reuses the same DataNota, replacing its event
                            // XML, processing type and status. The second transfer therefore sends
                            // the original cStat.
                            DataNota.XmlEvento = retornoPadrao.XmlEventoCompactado;
                            DataNota.TipoProcessamento = (int)TipoProcessamento.Cancelamento;
                            DataNota.CodStatusSefaz = retornoPadrao.cStat;
                            await transfer.TryTransferXmlToSAPRepositoryAsync(DataNota);
                        }
                    }
                    else
                    {
                        oRetorno.RetornoSap.CupomFiscal = dadosConsulta.NNF.ToString();
                        oRetorno.RetornoSap.Mensagem = retornoPadrao.xMotivo;
                        bVerficarSituacaoIntegracao = false;
                    }
                }
                else
                {
                    // An existing record is reset to waiting with data_fim set equal to
                    // data_inicio, and the event status is reset only when event XML exists. No
                    // synchronization runs here.
                    oDadosIntegracao.StatusSincronizacaoSAP = (int)StatusSincronizacaoSap.AguardandoSincronizacao;
                    oDadosIntegracao.data_fim = oDadosIntegracao.data_inicio;

                    if (!string.IsNullOrEmpty(oDadosIntegracao.xmlEvento))
                    {
                        oDadosIntegracao.StatusSincronizacaoSAPEv = (int)StatusSincronizacaoSap.AguardandoSincronizacao;
                    }

                    await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(oDadosIntegracao);
                    oRetorno.RetornoSap.CupomFiscal = dadosConsulta.NNF.ToString();
                    oRetorno.RetornoSap.Mensagem = "Nova integração aconteceré em até 3 minutos";
                    bVerficarSituacaoIntegracao = false;
                }

                // Only the rebuild path reaches this check. It reads the record the transfer may
                // have created.
                if (bVerficarSituacaoIntegracao)
                {
                    oDadosIntegracao = await _unitOfWork.IntegracaoSapRepository
                                                        .FirstOrDefaultAsync(f => f.CNPJ == dadosConsulta.Cnpj &&
                                                                                       f.Serie == dadosConsulta.Serie &&
                                                                                       f.NumeroNota == dadosConsulta.NNF);

                    // If the record is still missing, the null-conditional check falls through to
                    // the not-yet-integrated message.
                    if (!string.IsNullOrEmpty(oDadosIntegracao?.Retorno))
                    {
                        try
                        {
                            oRetorno.RetornoSap = JsonSerializerHelper.Deserialize<RetornoSap>(oDadosIntegracao.Retorno.Replace("[", "").Replace("]", ""));
                        }
                        catch
                        {
                            oRetorno.RetornoSap.CupomFiscal = dadosConsulta.NNF.ToString();
                            oRetorno.RetornoSap.Mensagem = oDadosIntegracao.Retorno;
                        }
                    }
                    else
                    {
                        oRetorno.RetornoSap.CupomFiscal = dadosConsulta.NNF.ToString();
                        oRetorno.RetornoSap.Mensagem = "Cupom de autorização/inutilização ainda não foi integrado";
                    }

                    // An event reply overwrites the authorization reply, so for a cancelled note
                    // only the event outcome is returned.
                    if (!string.IsNullOrEmpty(oDadosIntegracao?.xmlEvento))
                    {
                        if (!string.IsNullOrEmpty(oDadosIntegracao?.RetornoEvento))
                        {
                            try
                            {
                                oRetorno.RetornoSap = JsonSerializerHelper.Deserialize<RetornoSap>(oDadosIntegracao.RetornoEvento.Replace("[", "").Replace("]", ""));
                            }
                            catch
                            {
                                oRetorno.RetornoSap.Mensagem = oDadosIntegracao.Retorno;
                                oRetorno.RetornoSap.CupomFiscal = dadosConsulta.NNF.ToString();
                            }
                        }
                        else
                        {
                            oRetorno.RetornoSap.CupomFiscal = dadosConsulta.NNF.ToString();
                            oRetorno.RetornoSap.Mensagem = "Cupom de cancelamento ainda não foi integrado";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // RetornoSap may already hold a deserialized object, and the error text is written
                // into whichever object it holds.
                oRetorno.RetornoSap.Mensagem = $"Erro ao verificar status da Integração. Erro={e.Message}";
                _logger.LogAsError(e, "Erro inesperado");
            }
            finally
            {
                // The password is masked only in this log; the returned object keeps it.
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio),OcultaSenha(oRetorno));
            }

            return oRetorno;
        }

        /// <summary>
        /// Retorna as séries especificadas para as linhas de especiais de contingência na plataforma Web
        /// </summary>
        /// <param name="cnpj"></param>
        /// <returns></returns>
        public async Task<RetornoParametrosContingencia> ParametrosContingenciaAsync(string cnpj)
        {
            // Errors go into retorno.erro instead of being thrown.
            RetornoParametrosContingencia retorno = new RetornoParametrosContingencia();

            try
            {
                if (string.IsNullOrEmpty(cnpj))
                    throw new InvalidOperationException("CNPJ não pode ser nulo!");

                var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(cnpj);
                if (emit == null)
                {
                    throw new InvalidOperationException("MC003 - Emissor não está cadastrado no Client. CNPJ=" + cnpj);
                }

                DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
                // The three parameters come straight from the stored emitter JSON, with no further
                // checks.
                retorno.ufUtilizaSerieContingencia = dadosEmissor.UFUtilizaSerieContingencia;
                retorno.serieContingenciaPermitida = dadosEmissor.SerieContingencia;
                retorno.exigeIndentificacaoDestinatario = dadosEmissor.ExigeIdentificacaoDestinatarioContingencia;
            }
            catch (Exception e)
            {
                _logger.LogAsError(e, "ParametrosContingencia_Erro:" + e.Message);
                retorno.erro = e.Message;
            }

            return retorno;
        }

        /// <summary>
        /// Verifica se o usuário optou por usar ou não a persistência de sessão
        /// </summary>
        /// <param name="persistenciaSessao"></param>
        /// <returns></returns>
        public async Task<bool> Situacao_PersistenciaSessaoTelaAsync(PersistenciaSessao persistenciaSessao)
        {
            _logger.LogAsInformation("PersistenciaSessao", persistenciaSessao);

            var fabricante = await _unitOfWork.FabricantesAutorizadosRepository.GetFabricanteAsync(persistenciaSessao.Fabricante);

            // An unknown manufacturer id reports false, the same answer as a manufacturer with
            // persistence off.
            if (fabricante == null)
            {
                return false;
            }

            return fabricante.usa_persistencia_sessao; 
        }

        /// <summary>
        /// Método para consultar o status de cupom a ser integrado
        /// </summary>
        /// <param name="dadosConsulta"></param>
        /// <returns></returns>
        public async Task<RetornoConsultaSap> StatusCupomAsync(DadosConsulta dadosConsulta)
        {
            // Follows the same entry rules as CuponsNaoIntegradosAsync for a single note. The
            // emitter is not loaded, so the SAP address and credential fields stay null.
            RetornoConsultaSap olstRetorno = new RetornoConsultaSap
            {
                EnderecoSap = null,
                Usuario = null,
                Senha = null,
                ListaRetornoSap = new List<RetornoSap>()
            };

            RetornoSap oRetorno = new RetornoSap();
            DateTime dtInicio = DateTime.Now;
            _logger.LogAsInformation("dadosConsulta", dadosConsulta);

            try
            {
                var Dados = await _unitOfWork.IntegracaoSapRepository.FirstOrDefaultAsync(f => f.CNPJ == dadosConsulta.Cnpj &&
                                                                                               f.Serie == dadosConsulta.Serie &&
                                                                                               f.NumeroNota == dadosConsulta.NNF);

                // A note with no integration record yields a single entry holding the not-found
                // message and the note number.
                if (Dados == null)
                {
                    oRetorno.Mensagem = "Cupom não existe para Integração";
                    oRetorno.CupomFiscal = dadosConsulta.NNF.ToString();
                    olstRetorno.ListaRetornoSap.Add(oRetorno);

                    return olstRetorno;
                }

                if (!string.IsNullOrEmpty(Dados.Retorno))
                {
                    try
                    {
                        oRetorno = JsonSerializerHelper.Deserialize<RetornoSap>(Dados.Retorno.Replace("[", "").Replace("]", ""));
                    }
                    catch
                    {
                        oRetorno.CupomFiscal = dadosConsulta.NNF.ToString();
                        oRetorno.Mensagem = Dados.Retorno;
                    }
                }
                else
                {
                    oRetorno.CupomFiscal = dadosConsulta.NNF.ToString();
                    oRetorno.Mensagem = "Cupom de autorização/inutilização ainda não foi integrado";
                }

                // As in the list version, a cancelled note gives two entries: the authorization
                // first, then the event.
                olstRetorno.ListaRetornoSap.Add(oRetorno);
                // Verificar se o Cupom é de cancelamento 
                if (!string.IsNullOrEmpty(Dados.xmlEvento))
                {
                    oRetorno = new RetornoSap();
                    if (!string.IsNullOrEmpty(Dados.RetornoEvento))
                    {
                        try
                        {
                            oRetorno = JsonSerializerHelper.Deserialize<RetornoSap>(Dados.RetornoEvento.Replace("[", "").Replace("]", ""));
                        }
                        catch
                        {
                            oRetorno.Mensagem = Dados.Retorno;
                            oRetorno.CupomFiscal = dadosConsulta.NNF.ToString();
                        }
                    }
                    else
                    {
                        oRetorno.CupomFiscal = dadosConsulta.NNF.ToString();
                        oRetorno.Mensagem = "Cupom de cancelamento ainda não foi integrado";
                    }

                    olstRetorno.ListaRetornoSap.Add(oRetorno);
                }
            }
            catch (Exception e)
            {
                // oRetorno is the entry being built when the failure happened. It gets the error
                // text and is appended.
                oRetorno.Mensagem = $"Erro ao verificar status da Integração. Erro={e.Message}";
                olstRetorno.ListaRetornoSap.Add(oRetorno);

                _logger.LogAsError(e, "Erro inesperado");
            }
            finally
            {
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio),olstRetorno);
            }

            return olstRetorno;
        }
        /// <summary>
        /// UploadCertificado - Solicita a Nuvem o upload de um novo Certificado Digital
        /// </summary>
        /// <param name="UploadCertificado"></param>
        /// <returns>RetornoPadrao</returns>
        public async Task<RetornoPadrao> UploadCertificadoAsync(UploadCertificado UploadCertificado)
        {
            // This method has no try/catch. Missing communication data throws, and HTTP or parse
            // failures also reach the caller.
            _logger.LogAsInformation("Carregando novo Certificado");

            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
            (RetornoPadrao retornoPadrao,  _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

            if(retornoPadrao is not null)
            {
                throw new InvalidOperationException(new Erros().RetornaDescErro(CodigosErro.SemUrlAutenticacao));
            }

            string sData = JsonSerializerHelper.Serialize<UploadCertificado>(UploadCertificado);

            var retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.Put,
                                                          "api/MIDWebApi/UploadCertificado",
                                                          sData,
                                                          contentType);

            // The service's RetornoPadrao is returned exactly as received.
            return JsonSerializerHelper.Deserialize<RetornoPadrao>(retornoString);
        }

        #endregion
    }
}
