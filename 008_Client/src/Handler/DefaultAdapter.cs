/*
 * Keeps the local issuer records, configuration and SAT signature in step with a remote service,
 * and reports this client's state back to it. AtualizaEmissoresMidAsync and Carrega_EmissorAsync
 * both go through Atualizacao_EmissorAsync. That method builds the issuer list with
 * GetListaEmissorAtualizarAsync and merges in CNPJs queued by the static UpdateIssuerData under a
 * shared semaphore. It then fetches each issuer's data, writes Emit rows, certificates and
 * Configuracoes, and may then try BuscaAssinaturaSatAsync. State shared across calls lives in the
 * static satSubscriptionSearch flag, the static semaphore and ClientParameters.
 * VerificaCadastroClientAsync chains UpdateDadosAutenticacaoAsync and GetDadosCheckAsync, and
 * always records a ComunicacoesHist row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Client.VALNENEX;
using Client.VALNENEX.Domains;
using Client.VALNENEX.Model;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.Certificado;
using Client.Common.Util;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Security;
using Client.Infrastructure.Services;
using Client.Interfaces;
using Client.Models;
using MidaZa.Domain;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Client.Handler;

public class DefaultAdapter : IAdapter
{
    /// <summary>
    /// Static, so it is shared by every instance for the life of the process. It starts true and is
    /// only ever set to false, by MarkToNotLookForNewAssinaturaSat. After one successful SAT
    /// lookup, Atualizacao_EmissorAsync stops calling BuscaAssinaturaSatAsync.
    /// </summary>
    private static bool satSubscriptionSearch = true;
    private readonly ICertificado _certificado;
    private readonly ILogger<DefaultAdapter> _logger;
    private readonly ILoggerAdapter _loggerAdapter;
    private readonly IRsaCriptografy _rsaCriptografy;
    private readonly IStatusSefazMidHandler _statusSefazMidHandler;
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICache _cache;
    
    /// <summary>
    /// Gathers IP, MAC address and host name through Util. GetDadosCheckAsync is its only caller.
    /// </summary>
    private static MyHostInfo GetHostInfo()
    {
        MyHostInfo hostInfo = new()
        {
            Ip = Util.GetLocalIPAddress(),
            MacAddress = Util.GetMacAddress(),
            HostName = Util.GetHostName()
        };
        return hostInfo;
    }

    /// <summary>
    /// A one-way latch. A true argument clears the search flag; false leaves it as it was, so a
    /// failed lookup is tried again after the next successful issuer update.
    /// </summary>
    private static void MarkToNotLookForNewAssinaturaSat(bool satAtivo)
    {
        if (satAtivo)
        {
            satSubscriptionSearch = false;
        }
    }

    /// <summary>
    /// With an empty sCNPJ, the principal issuer and its branches are refreshed; otherwise only
    /// sCNPJ plus any queued CNPJs. It returns an empty string on success or when there is nothing
    /// to do, and error text otherwise. Exceptions raised inside the outer try end up in the outer
    /// catches as that returned text.
    /// </summary>
    private async Task<string> Atualizacao_EmissorAsync(string sCNPJ, bool bAtualiza_Situacao_URL)
    {
        string sRetorno = "";
        if (!string.IsNullOrEmpty(sCNPJ))
        {
            _logger.LogAsInformation("Solicitação Novo CNPJ " + sCNPJ);
        }

        // Passed into every GetDadosEmissorMidAsync call and replaced by the returned DadosP, so
        // authorization data from one issuer's request carries into the next issuer's request.
        DadosAutorizacao dadosAutorizacao = new();
        try
        {
            EmissorPrincipal? emitprincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            IEmitRepository emitRepository = _unitOfWork.EmitRepository;
            // Nothing can be updated without a principal issuer. The pending-update flag is still
            // cleared, so callers that poll IsEmissoresUpdate stop retrying.
            if (emitprincipal == null)
            {
                _logger.LogAsInformation("Emissor principal não está cadastrado");
                ClientParameters.Emissores.IsEmissoresUpdate = false;
                return string.Empty;
            }

            DadosEmissorMidHandler dadosEmissorMidHandler = new(_unitOfWork, _loggerAdapter);

            try
            {
                List<Emissor> listaEmitenteAtualizar = await GetListaEmissorAtualizarAsync(_unitOfWork, sCNPJ, emitprincipal);

                // LstCNPJsForUpdate is also appended to by UpdateIssuerData. Merging and resetting
                // it under the same semaphore means a CNPJ queued concurrently is either merged in
                // this run or left in the queue for the next one.
                await _emissoresSemaphore.WaitAsync();
                try
                {
                    // A queued CNPJ is added as MATRIZ only if no entry in the list has it yet,
                    // and that check sees entries added earlier in this loop. Example: list [A, B]
                    // with queue [B, C, C] becomes [A, B, C].
                    foreach (string cnpj in ClientParameters.Emissores.LstCNPJsForUpdate)
                    {
                        bool inserir = true;
                        foreach (Emissor emitente in listaEmitenteAtualizar)
                        {
                            if (emitente.Cnpj == cnpj)
                            {
                                inserir = false;
                                break;
                            }
                        }

                        if (inserir)
                        {
                            listaEmitenteAtualizar.Add(new Emissor
                            {
                                Cnpj = cnpj, LxTipoFilial = (byte)TipoFilial.MATRIZ
                            });
                        }
                    }

                    ClientParameters.Emissores.LstCNPJsForUpdate = new List<string>();
                }
                finally
                {
                    _emissoresSemaphore.Release();
                }

                // An empty list, for example a principal without branches whose own entry was
                // removed, ends the run as a success with nothing written.
                if (listaEmitenteAtualizar.Count == 0)
                {
                    ClientParameters.Emissores.IsEmissoresUpdate = false;
                    return string.Empty;
                }

                // These hold values taken from the principal issuer's response, which are written
                // to Configuracoes after the loop. For timeout, thread cycle, SAT cycle, M0020
                // count and the MFe flag, zero or false means "not supplied" and leaves config
                // untouched.
                int iCiclo_Threads_Aux = 0, iCicloThreadAtualizaStatusSAT = 0,
                    iCicloThreadTempoMedioAutorizacao = 0, iCicloThreadEnvioTempoMedio = 0,
                    iQtdeRegistrosEnvioTempoMedio = 0;
                double dTempoMaximoAutorizacao = 0;
                bool bSimulaComunicacaoSEFAZ = false;
                int iTimeOut_Comunicacao_aux = 0;
                bool bUtilizaDllMFe_aux = false;
                int iQtdeNotasContingencia_M0020 = 0;
                // The first issuer in the list is always fetched. After it, an issuer that already
                // has a local Emit row is skipped, so only issuers not yet stored locally are
                // fetched. Example: [matriz, stored branch, new branch] fetches the matriz and the
                // new branch.
                bool bPodeAtualizarDadosEmitente = true;

                foreach (Emissor emitente in listaEmitenteAtualizar)
                {
                    var emit = await emitRepository.GetEmitByCNPJAsync(emitente.Cnpj);
                    if (!bPodeAtualizarDadosEmitente && emit != null)
                    {
                        continue;
                    }

                    bPodeAtualizarDadosEmitente = false;
                    // A key pair is made per issuer from the first eight characters of its CNPJ.
                    // The range needs at least eight characters or it throws. The public key goes
                    // out with the request, and both keys are stored on Emit and passed to the
                    // certificate step.
                    SecurityKeys keys = await _rsaCriptografy.GenerateKeysForEmissorAsync(emitente.Cnpj[..8]);

                    var (DadosEmissorMid, DadosP, sDadosEmissor) =
                        await dadosEmissorMidHandler.GetDadosEmissorMidAsync(emitente.Cnpj, dadosAutorizacao, keys.PublicKey);
                    // A null response skips this issuer without writing anything, and the loop
                    // moves on to the next one.
                    if (DadosEmissorMid != null)
                    {
                        dadosAutorizacao = DadosP;
                        // True only when no local Emit row existed for this CNPJ. It is handed to
                        // GetCertificadoFromEmissorAsync at the end of this block.
                        bool bSalvarComunicacao = emit == null;
                        emit ??= new();
                        emit.Lx_Tipo_Filial = emitente.LxTipoFilial;
                        // The principal gets both flags set to 1. Other issuers only get
                        // Indica_Usuario_Autenticacao set to 0, and keep whatever Indica_Emissor
                        // they had, or the default for a new row.
                        if (emitente.Cnpj == emitprincipal.CNPJ)
                        {
                            emit.Indica_Usuario_Autenticacao = 1;
                            emit.Indica_Emissor = 1;
                        }
                        else
                        {
                            emit.Indica_Usuario_Autenticacao = 0;
                        }

                        // Non-positive values from the service are replaced by defaults: 15, 60,
                        // and 365 for each retroaction field.
                        if (DadosEmissorMid.Tempo_Nova_Consulta <= 0)
                        {
                            DadosEmissorMid.Tempo_Nova_Consulta = 15;
                        }

                        if (DadosEmissorMid.Tempo_Bloqueio_Consumo_Indevido <= 0)
                        {
                            DadosEmissorMid.Tempo_Bloqueio_Consumo_Indevido = 60;
                        }

                        if (DadosEmissorMid.Dias_Retroacao_Emissao_NFCe <= 0)
                        {
                            DadosEmissorMid.Dias_Retroacao_Emissao_NFCe = 365;
                        }

                        if (DadosEmissorMid.Dias_Retroacao_Emissao_NFe <= 0)
                        {
                            DadosEmissorMid.Dias_Retroacao_Emissao_NFe = 365;
                        }

                        emit.CNPJ = DadosEmissorMid.CnpjCpf; //CNPJ do emitente
                        emit.xNome = DadosEmissorMid.RazaoSocial;
                        emit.xFant = DadosEmissorMid.NomeFantasia;
                        emit.CEP = DadosEmissorMid.Cep;
                        emit.cRegTrib = DadosEmissorMid.CRT;
                        emit.IE = DadosEmissorMid.InscrEstadual;
                        emit.IM = DadosEmissorMid.InscrMunicipal;
                        emit.nro = DadosEmissorMid.Numero;
                        emit.xBairro = DadosEmissorMid.Bairro;
                        emit.xLgr = DadosEmissorMid.Logradouro;
                        emit.xMun = DadosEmissorMid.DescMunicipio;
                        emit.UF = DadosEmissorMid.UF;
                        emit.Permite_Contingencia = (byte)DadosEmissorMid.Permite_Contingencia;
                        emit.Permite_CFe_SAT = (byte)DadosEmissorMid.Permite_CFe_SAT;
                        emit.UtilizaNovaRegraNT = (byte)DadosEmissorMid.UtilizaNovaRegraNT;
                        emit.Central_Contingencia = (byte)DadosEmissorMid.Central_Contingencia;
                        emit.Logo_Imagem = DadosEmissorMid.LogoImagem;
                        // Cleared here and set again only when the product situation list is
                        // present and non-empty.
                        emit.Estado_Utiliza_CFe_SAT = null;
                        emit.Utiliza_Integrador_Sefaz = (byte)DadosEmissorMid.Utiliza_Integrador_Sefaz;
                        emit.ChaveAcessoValidador = DadosEmissorMid.ChaveAcessoValidador;
                        emit.PrivateKey = keys.PrivateKey;
                        emit.PublicKey = keys.PublicKey;
                        // Principal-only work: update the principal record, possibly prune other
                        // local data, capture the config values and sync the communication URL.
                        if (emitente.Cnpj == emitprincipal.CNPJ)
                        {
                            if (DadosEmissorMid.Ambiente_Homologacao == 0)
                            {
                                // The MFe flag is only taken from production data
                                // (Ambiente_Homologacao 0). In homologation it stays false, so
                                // config.UtilizaDllMFe is not changed after the loop.
                                bUtilizaDllMFe_aux = DadosEmissorMid.Utiliza_Integrador_Sefaz == (int)UtilizaIntegradorSefaz.Sim;
                            }

                            emitprincipal.Indica_Acesso_Servidor = (byte)(DadosEmissorMid.Usuario_Servidor ? 1 : 0);
                            await _unitOfWork.EmissorPrincipalRepository.AtualizaEmissorPrincipalAsync(emitprincipal);
                            // For a principal without server access, local Emit rows, cache
                            // entries and certificates are deleted for every CNPJ except the
                            // principal's own and the fixed literal CNPJ. Certificates are matched
                            // on their eight-character root.
                            if (!DadosEmissorMid.Usuario_Servidor)
                            {
                                await _unitOfWork.EmitRepository.DeleteAsync(x =>
                                    x.CNPJ != DadosEmissorMid.CnpjCpf && x.CNPJ != "94214495001214");
                                await _unitOfWork.CacheDatabaseRepository.DeleteAsync(x =>
                                    !x.EmissorKey.Contains(string.Format("emissor-{0}", DadosEmissorMid.CnpjCpf)) &&
                                    !x.EmissorKey.Contains($"emissor-94214495001214"));
                                await _unitOfWork.CertificadoRepository.DeleteAsync(x =>
                                    x.CNPJRaiz != DadosEmissorMid.CnpjCpf.Substring(0, 8) &&
                                    x.CNPJRaiz != "94214495001214".Substring(0, 8));
                            }

                            //Altera as variáveis do aplicativo que são consumidas nas threads
                            iCiclo_Threads_Aux = DadosEmissorMid.CicloThreadConsultaCNPJ;
                            iCicloThreadAtualizaStatusSAT = DadosEmissorMid.CicloThreadAtualizaStatusSAT;
                            iCicloThreadTempoMedioAutorizacao = DadosEmissorMid.CicloThreadTempoMedioAutorizacao;
                            dTempoMaximoAutorizacao = DadosEmissorMid.TempoMaximoAutorizacao;
                            iCicloThreadEnvioTempoMedio = DadosEmissorMid.CicloThreadEnvioTempoMedio;
                            iQtdeRegistrosEnvioTempoMedio = DadosEmissorMid.QtdeRegistrosEnvioTempoMedio;
                            bSimulaComunicacaoSEFAZ = DadosEmissorMid.SimulaComunicacaoSEFAZ;
                            if (DadosEmissorMid.TimeOut_Comunicacao.HasValue)
                            {
                                iTimeOut_Comunicacao_aux = (int)DadosEmissorMid.TimeOut_Comunicacao;
                            }

                            iQtdeNotasContingencia_M0020 = DadosEmissorMid.QtdNotasContingencia_M0020;
                            // Makes sure the stored communication URL matches the principal's
                            // first URL from the response.
                            await UpdateComunicacoesAsync(DadosEmissorMid);
                        }

                        // Without a product situation list, all four products are enabled. With a
                        // list, all start disabled and only listed products take their Ativo
                        // value. Example: a list with only NFCe Ativo 1 gives NFCe 1, NFe 0, CFe
                        // 0, NFe_Entrada 0.
                        emit.NFCe = 1;
                        emit.NFe = 1;
                        emit.CFe = 1;
                        emit.NFe_Entrada = 1;

                        if (DadosEmissorMid.Emissor_Situacao_ProdutosList != null &&
                            DadosEmissorMid.Emissor_Situacao_ProdutosList.Any())
                        {
                            emit.Estado_Utiliza_CFe_SAT = DadosEmissorMid.Estado_Utiliza_CFe_SAT;

                            emit.NFCe = 0;
                            emit.NFe = 0;
                            emit.CFe = 0;
                            emit.NFe_Entrada = 0;
                            foreach (EmissorSituacaoProdutos dto in DadosEmissorMid
                                         .Emissor_Situacao_ProdutosList)
                            {
                                if (dto.Produto == (int)TipoProduto.NFe)
                                {
                                    emit.NFe = dto.Ativo;
                                }
                                else if (dto.Produto == (int)TipoProduto.NFCe)
                                {
                                    emit.NFCe = dto.Ativo;
                                }
                                else if (dto.Produto == (int)TipoProduto.CFe)
                                {
                                    emit.CFe = dto.Ativo;
                                    // AssCFe is set to 1 only for a CFe entry when both SignAC and
                                    // CNPJ_Software_House are non-empty. Nothing here sets it back
                                    // to 0.
                                    if (!string.IsNullOrEmpty(DadosEmissorMid.SignAC) &&
                                        !string.IsNullOrEmpty(DadosEmissorMid.CNPJ_Software_House))
                                    {
                                        emit.AssCFe = 1;
                                    }
                                }
                                else if (dto.Produto == 5)
                                {
                                    emit.NFe_Entrada = dto.Ativo;
                                }
                            }
                        }

                        //Passando o dia minimo pode acontecer problemas com comparações à nulo
                        emit.ValidadeCertificado = DadosEmissorMid.ValidadeCertificado != DateTime.MinValue ? DadosEmissorMid.ValidadeCertificado : null;
                        // The serialized issuer data kept on the row.
                        // ExcluirEmissoresInativosSqliteAsync and BuscaAssinaturaSatAsync later
                        // deserialize it into DadosEmissor.
                        emit.dadosEmissor = sDadosEmissor;

                        // Grava os dados do Emissor.
                        if (emit.Id_emit == 0)
                        {
                            // An Id_emit of 0 means the entity was created above and has never
                            // been saved, so it is inserted; otherwise the existing row is
                            // updated.
                            await emitRepository.SalvarEmitAsync(emit);
                        }
                        else
                        {
                            await emitRepository.UpdateEmissorAsync(emit);
                        }

                        //Salva o certificado criptografado na tabela Certificado
                        await _certificado.GetCertificadoFromEmissorAsync(
                            DadosEmissorMid, keys, emitente.Cnpj, bSalvarComunicacao);
                    }
                }

                // Configuration is read again after the loop so the values below are applied on
                // top of the current database and cache contents.
                Configuracoes config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

                if (iTimeOut_Comunicacao_aux > 0)
                {
                    config.tempoTimeOut = iTimeOut_Comunicacao_aux;
                }

                if (iCiclo_Threads_Aux > 0)
                {
                    config.Ciclo_Threads = iCiclo_Threads_Aux;
                }

                if (iCicloThreadAtualizaStatusSAT > 0)
                {
                    config.Ciclo_Thread_Comunica_Central = iCicloThreadAtualizaStatusSAT;
                }

                if (iQtdeNotasContingencia_M0020 > 0)
                {
                    config.Contingencia_apos_M0020 = iQtdeNotasContingencia_M0020;
                }

                if (bUtilizaDllMFe_aux)
                {
                    config.UtilizaDllMFe = bUtilizaDllMFe_aux;
                }

                try
                {
                    // The activation code and public key are filled only when empty. A failure
                    // here is logged and does not stop the configuration from being saved below.
                    if (string.IsNullOrEmpty(config.CodigoAtivacao))
                    {
                        config.CodigoAtivacao =
                            Util.Criptografa(Criptografia.Code());
                    }

                    if (string.IsNullOrEmpty(config.ChavePublica))
                    {
                        Mid mid = new(_unitOfWork, string.Empty, _loggerAdapter);
                        config.ChavePublica = await mid.GetChavePublicaAsync();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogAsError(ex, "Erro inesperado");
                }

                // Unlike the guarded values above, these four are written on every run. If the
                // principal's data was not obtained in this run, they receive 0 or false.
                config.Ciclo_Thread_Tempo_Medio_Autorizacao = iCicloThreadTempoMedioAutorizacao;
                config.TempoMaximoAutorizacao = dTempoMaximoAutorizacao;
                config.Ciclo_Thread_Envio_Tempo_Medio = iCicloThreadEnvioTempoMedio;
                config.Qtde_Registros_Envio_Tempo_Medio = iQtdeRegistrosEnvioTempoMedio;
                config.SimulaComunicacaoSEFAZ = (byte)(bSimulaComunicacaoSEFAZ ? 1 : 0);
                if (config.ConsultarTempoMedio == null)
                {
                    config.ConsultarTempoMedio = 0;
                }

                await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(config);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
                // Only errors whose message contains "ERRMID" are handled here. Anything else is
                // rethrown and becomes the return text in the outer catch.
                if (!ex.Message.Contains("ERRMID"))
                {
                    throw;
                }

                // For an ERRMID error, every Emit row linked to the principal is deleted, then the
                // error is rethrown with the "ERRMID: " prefix removed. Example: "ERRMID: X" makes
                // the method return "X".
                var iEmitentesRemover = await emitRepository.GetEmissoresByIDEmissorPrincipalAsync(emitprincipal.Id_emissorPrincipal);
                foreach (var iEmitenteRemover in iEmitentesRemover)
                {
                    _logger.LogAsInformation("Excluindo Emissores(Usuário sem permissão)",
                        iEmitenteRemover);
                    await emitRepository.DeleteEmitByIdAsync(iEmitenteRemover.Id_emit);
                }

                _logger.LogAsError(ex, "Erro inesperado");
                throw new ArgumentException(ex.Message.Replace("ERRMID: ", ""));
            }
        }
        catch (WebException ex)
        {
            // A WebException returns its full ToString text, while other exceptions return only
            // their Message.
            string msg = ex.Message;
            string innerException = ex.InnerException?.Message;
            string exceptionType = ex.GetType().ToString();
            string stack = ex.StackTrace;

            _logger.LogAsError(ex,
                $"Message {msg} ExceptionMessage {innerException} ExceptionType {exceptionType} StackTrace {stack}");
            sRetorno = ex.ToString();
        }
        catch (Exception ex)
        {
            sRetorno = ex.Message;
            _logger.LogAsError(ex, "Erro inesperado");
        }

        // The SAT signature lookup runs only after an update with no error text, and only while
        // the static flag is still set. ShouldSeekSatSubscription is set to the opposite of its
        // result.
        if (satSubscriptionSearch && string.IsNullOrEmpty(sRetorno))
        {
            var sat = await BuscaAssinaturaSatAsync();
            ClientParameters.Processar.ShouldSeekSatSubscription = !sat;
            MarkToNotLookForNewAssinaturaSat(sat);
        }

        // Reached on every path except the two early returns above, including after errors, so a
        // failed update does not leave the flag raised.
        ClientParameters.Emissores.IsEmissoresUpdate = false;

        return sRetorno;
    }

    /// <summary>
    /// Loads only id and serialized data for every Emit, deserializes each, and deletes those whose
    /// Inativo equals INATIVO one by one. The deletion date is recorded only if the whole pass
    /// completes; any exception is logged and leaves the date unchanged, so the next call tries
    /// again.
    /// </summary>
    private async Task ExcluirEmissoresInativosSqliteAsync()
    {
        IEmitRepository emitRepository = _unitOfWork.EmitRepository;

        try
        {
            var emitentes = await emitRepository.GetQuery().AsNoTracking().Select(e => new
            {
                e.Id_emit,
                e.dadosEmissor
            }).ToListAsync();
            foreach (var emitente in emitentes)
            {
                DadosEmissor dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitente.dadosEmissor);
                if (dadosEmissor.Inativo != (int)SituacaoEmissor.INATIVO)
                {
                    continue;
                }
                    
                _logger.LogAsInformation("Emissor excluído", emitente.Id_emit);
                await emitRepository.DeleteEmitByIdAsync(emitente.Id_emit);
            }

            ClientParameters.Emissores.LastInactiveEmissorDeletionDate = DateTime.Now;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
        }
    }

    /// <summary>
    /// Deletes with one statement on the Inativo column instead of reading each row's JSON.
    /// Exceptions propagate to ExcluirEmissorInativoAsync, which logs them, and the deletion date
    /// is then not updated.
    /// </summary>
    private async Task ExcluirEmissoresInativosSqlServerAsync()
    {
        int inativo = SituacaoEmissor.INATIVO.GetHashCode();
        string consulta = $"DELETE FROM Emit WHERE Inativo = {inativo}";

        _logger.LogAsInformation("Exclusão direta via SQL Server");
        await _unitOfWork.EmitRepository.ExecuteSqlAsync(consulta);

        ClientParameters.Emissores.LastInactiveEmissorDeletionDate = DateTime.Now;
    }

    /// <summary>
    /// There are three cases. An explicit CNPJ returns just that one. A principal with server
    /// access returns just the principal. Otherwise the principal comes first, followed by branches
    /// from the service, and local Emit rows outside that list are deleted. Order matters because
    /// Atualizacao_EmissorAsync always fetches the first entry. The _unitOfWork parameter hides the
    /// field of the same name.
    /// </summary>
    private async Task<List<Emissor>> GetListaEmissorAtualizarAsync(IUnitOfWork _unitOfWork, string cnpj, EmissorPrincipal emitprincipal)
    {
        List<Emissor> listaEmitenteAtualizar = new();
        if (!string.IsNullOrEmpty(cnpj))
        {
            listaEmitenteAtualizar.Add(new Emissor { Cnpj = cnpj, LxTipoFilial = (byte)TipoFilial.MATRIZ });
            return listaEmitenteAtualizar;
        }

        if (emitprincipal.Indica_Acesso_Servidor == 1)
        {
            listaEmitenteAtualizar.Add(new Emissor { Cnpj = emitprincipal.CNPJ, LxTipoFilial = (byte)TipoFilial.MATRIZ });
            return listaEmitenteAtualizar;
        }

        IEmitRepository emitRepository = _unitOfWork.EmitRepository;
        DadosEmissorMidHandler dadosEmissorMidHandler = new(_unitOfWork, _loggerAdapter);
        var filiaisDoCnpj =
            await dadosEmissorMidHandler.GetEmissoresVinculadosAoCnpjAsync(emitprincipal.CNPJ);
        // Drops the principal's own entry from the returned branches, since it is added separately
        // below. The break is needed because changing a List during foreach throws when the loop
        // continues.
        foreach (var f in filiaisDoCnpj)
        {
            if (f.Cnpj == emitprincipal.CNPJ)
            {
                filiaisDoCnpj.Remove(f);
                break;
            }
        }

        Emissor emissorMatriz = new() { Cnpj = emitprincipal.CNPJ, LxTipoFilial = (byte)TipoFilial.MATRIZ };
        listaEmitenteAtualizar.Add(emissorMatriz);
        
        List<Emissor> listaEmissor = new();
        // Union keeps the principal first and the branches after it, in their returned order.
        listaEmissor.AddRange(listaEmitenteAtualizar.Union(filiaisDoCnpj));
        listaEmitenteAtualizar = listaEmissor;
        var lstCnpjs = listaEmitenteAtualizar.Select(f => f.Cnpj).ToList();
        // Local issuers whose CNPJ is not in the final list are removed, one delete per row.
        var lstEmissores = await emitRepository.GetQuery()
            .Where(f => !lstCnpjs.Contains(f.CNPJ))
            .Select(x => new
            {
                x.Id_emit,
                x.CNPJ,
            })
            .ToListAsync();

        foreach (var lstEmissor in lstEmissores)
        {
            _logger.LogAsInformation("Emissores excluidos", lstEmissor);
            await emitRepository.DeleteEmitByIdAsync(lstEmissor.Id_emit);
        }

        return listaEmitenteAtualizar;
    }

    /// <summary>
    /// Only the first URL in the response is considered. If a stored row already has it, compared
    /// case-insensitively, nothing changes. Otherwise every row with a non-null URL is deleted and
    /// one row with the new URL is saved.
    /// </summary>
    private async Task UpdateComunicacoesAsync(DadosEmissor dadosEmissor)
    {
        if (dadosEmissor.Emissor_URLList == null || !dadosEmissor.Emissor_URLList.Any())
        {
            return;
        }

        EmissorUrl urlsEmissor = dadosEmissor.Emissor_URLList.First();

        var comunicacaoLista = await _unitOfWork.ComunicacaoRepository.GetQuery().ToListAsync();

        Comunicacoes comunicacao = comunicacaoLista.FirstOrDefault(x => x.URL.Equals(urlsEmissor.URL, StringComparison.CurrentCultureIgnoreCase));

        if (!string.IsNullOrEmpty(comunicacao?.URL))
        {
            return;
        }

        await _unitOfWork.ComunicacaoRepository.DeleteAsync(x => x.URL != null);

        Comunicacoes c = new() { URL = urlsEmissor.URL };
        await _unitOfWork.ComunicacaoRepository.SaveAsync(c);
    }

    /// <summary>
    /// Returns null when there is no record, or when user name or password is blank. The first time
    /// Identificacaodigital is null, an id is generated, the password and any proxy password are
    /// decrypted, and the record is saved. With the id then set, later calls skip this branch.
    /// </summary>
    private async Task<Autenticacao> UpdateDadosAutenticacaoAsync()
    {
        var autenticacaoRepository = _unitOfWork.AutenticacaoRepository;
        var autenticacao = await autenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();

        if (autenticacao == null)
            return null;

        if (string.IsNullOrWhiteSpace(autenticacao.UserName))
            return null;

        if (string.IsNullOrWhiteSpace(autenticacao.Password))
            return null;

        if (autenticacao.Identificacaodigital == null)
        {
            autenticacao.Identificacaodigital = Util.Valor();
            autenticacao.Password = UtilCommon.DecriptyPassword(autenticacao.Password);

            if (!string.IsNullOrWhiteSpace(autenticacao.Proxy_Senha_Usuario))
                autenticacao.Proxy_Senha_Usuario = UtilCommon.DecriptyPassword(autenticacao.Proxy_Senha_Usuario);

            await autenticacaoRepository.AtualizarAutenticacaoAsync(autenticacao);
        }

        return autenticacao;
    }

    /// <summary>
    /// Static, so it can be called without an instance. It blocks synchronously on the shared
    /// semaphore and ignores empty input. Setting IsEmissoresUpdate after release signals that a
    /// queued CNPJ is waiting.
    /// </summary>
    public static void UpdateIssuerData(string cnpj)
    {
        if (string.IsNullOrEmpty(cnpj))
        {
            return;
        }

        _emissoresSemaphore.Wait();
        try
        {
            ClientParameters.Emissores.LstCNPJsForUpdate.Add(cnpj);
        }
        finally
        {
            _emissoresSemaphore.Release();
        }

        ClientParameters.Emissores.IsEmissoresUpdate = true;
    }

    /// <summary>
    /// Returns true only when both the code list and the download finish without exceptions; any
    /// failure is logged and returns false.
    /// </summary>
    public async Task<bool> Atualiza_Status_SefazAsync()
    {
        _logger.LogAsInformation("Atualização dos Status Sefaz");

        try
        {
            IList<Client.Common.External.Model.StatusSefaz> codigosInternos = await _statusSefazMidHandler.ListaCodigosAsync();
            await _statusSefazMidHandler.DownloadStatusSefazAsync(codigosInternos);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
        }

        return false;
    }

    /// <summary>
    /// A static SemaphoreSlim(1, 1), used as a mutex for LstCNPJsForUpdate across all instances, in
    /// both sync and async callers.
    /// </summary>
    private static readonly SemaphoreSlim _emissoresSemaphore = new (1, 1);

    /// <summary>
    /// Does a full update when this is the initial load, when called outside the background worker,
    /// or when the queue is empty, and clears InitialLoad afterwards. Otherwise it passes only the
    /// first queued CNPJ; the rest of the queue is merged and cleared inside
    /// Atualizacao_EmissorAsync anyway.
    /// </summary>
    public async Task<string> AtualizaEmissoresMidAsync(bool isBackgroundWorker = false)
    {
        if (ClientParameters.Emissores.InitialLoad || !isBackgroundWorker ||
            ClientParameters.Emissores.LstCNPJsForUpdate.Count == 0)
        {
            string strRetorno = await Atualizacao_EmissorAsync("", !isBackgroundWorker || ClientParameters.Emissores.InitialLoad);
            ClientParameters.Emissores.InitialLoad = false;
            return strRetorno;
        }

        if (ClientParameters.Emissores.LstCNPJsForUpdate.Count > 0)
        {
            string retorno = await Atualizacao_EmissorAsync(ClientParameters.Emissores.LstCNPJsForUpdate[0], !isBackgroundWorker);
            return retorno;
        }

        return "Nenhuma atualização realizada.";
    }

    /// <summary>
    /// Runs a chain of guards, each returning false, and returns true only when a non-empty
    /// signature is received and stored in configuration. Any exception is logged and gives false.
    /// </summary>
    public async Task<bool> BuscaAssinaturaSatAsync()
    {
        bool ativo = false;

        try
        {
            IHostComunicacaoSatRepository hostComunicacaoSatRepository = _unitOfWork.HostComunicacaoSatRepository;

            IList<HostComunicacaoSat> hostsLocalhost = await hostComunicacaoSatRepository.GetHostComunicacaoSatAsync();

            // A host whose URL contains "localhost" in any letter case is required; without one,
            // no lookup is attempted.
            var host = hostsLocalhost.FirstOrDefault(f => f.url.Contains("LOCALHOST", StringComparison.CurrentCultureIgnoreCase));

            if (host == null)
            {
                return false;
            }

            EmissorPrincipal? emitprincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

            if (emitprincipal == null)
            {
                return false;
            }

            Configuracoes config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

            if (config == null)
            {
                return false;
            }

            // Skipped for this manufacturer value and whenever the sale mode is not SAT.
            if (config.fabricante == (int)Fabricante.ELGIN_OU_HOMOLOGACAO_MFE)
            {
                return false;
            }

            if (config.utilizaSAT != (int)TipoSolicitacaoVenda.SAT)
            {
                return false;
            }

            IEmitRepository emitRepository = _unitOfWork.EmitRepository;

            Emit emitente = await emitRepository.GetEmitByCNPJAsync(emitprincipal.CNPJ);

            if (emitente == null)
            {
                _logger.LogAsInformation("Dados do Emissor não foram carregados");

                return false;
            }

            DadosEmissor Dadosemissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitente.dadosEmissor);

            Client.Infrastructure.Services.Sat sat = new(_unitOfWork, _loggerAdapter, "Processar ConsultarStatusOperacional", "");

            await sat.Carrega_DLLAsync("Processar ConsultarStatusOperacional", "");

            // Both the Sat object's own flag and the static driver state must be set after loading
            // the manufacturer library.
            bool retorno = sat.Utiliza_SAT && SatDeviceDriver.Initialized;

            if (!retorno)
            {
                _logger.LogAsInformation("Não foi possível carregar a DLL do Fabricante.");

                return false;
            }

            RetornoSat retornosat = await sat.ConsultarStatusOperacionalAsync(config.codigoAtivacaoSAT);

            _logger.LogAsInformation(retornosat == null ? "Não houve retorno do aparelho" : "", retornosat);

            // The device counts as active only when the status field is exactly "10000". A null
            // response or any other value returns false, so the static search flag stays set and
            // the lookup is retried later.
            ativo = retornosat != null && retornosat.EEEEE == "10000";
            if (!ativo)
            {
                return false;
            }

            DadosAutorizacao _dadosAutorizacao = new();
            Comunicacao comunicacao = new(_unitOfWork, _dadosAutorizacao, _loggerAdapter);
            // A non-null retornoPadrao means the communication data could not be resolved, so no
            // request is sent.
            var (retornoPadrao, dadosAutenticacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

            if (retornoPadrao != null)
            {
                _logger.LogAsInformation("Falha ao obter URL para buscar assinatura SAT", retornoPadrao);
                return false;
            }

            string cnpjBase = emitprincipal.CNPJ;
            // In homologation, the CNPJ sent is the SAT model's manufacturer homologation CNPJ
            // rather than the principal's.
            if (Dadosemissor.Ambiente_Homologacao == 1)
            {
                var modeloSat = await _unitOfWork.ModeloSatRepository.GetByIdModeloSatAsync(config.modeloSAT);
                cnpjBase = modeloSat.CNPJ_Fabricante_Homol;
            }

            if (string.IsNullOrEmpty(cnpjBase))
            {
                return false;
            }

            // The serial number is stored before the request, so it is saved even when the
            // signature request fails.
            await hostComunicacaoSatRepository.UpdateNumeroSerieSatLocalAsync(retornosat.NSERIE);

            DadosAssinaturaSat dadosAssinaturaSAT = new()
            {
                CNPJ = cnpjBase,
                SerieSAT = retornosat.NSERIE
            };

            DadosAssinaturaSat oretorno = new();
            // For an inactive issuer, no request is made. MotivoInativacao is used as the
            // signature, and with Mensagem null it is stored as assinaturaSAT if non-empty.
            if (Dadosemissor.Inativo == (int)SituacaoEmissor.INATIVO)
            {
                oretorno.Assinatura = Dadosemissor.MotivoInativacao;
            }
            else
            {
                try
                {
                    string env = JsonSerializerHelper.Serialize(dadosAssinaturaSAT);
                    string ret = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, "api/CFeSATWebApi/GetAssinaturaSAT",
                        env, "application/json; charset=utf-8");
                    oretorno = JsonSerializerHelper.Deserialize<DadosAssinaturaSat>(ret);
                }
                catch (Exception ex)
                {
                    // HTTP or deserialization failures are kept in Mensagem, which makes the check
                    // below return false.
                    oretorno.Mensagem = ex.Message;
                }
            }

            if (oretorno == null)
            {
                return false;
            }

            _logger.LogAsInformation("Retorno", oretorno);
            if (oretorno.Mensagem != null)
            {
                return false;
            }

            // The search date is recorded once a response arrives without Mensagem, even if
            // Assinatura turns out empty and false is returned.
            ClientParameters.Processar.SignatureSearchDate = DateTime.Today;

            if (!string.IsNullOrEmpty(oretorno.Assinatura))
            {
                config.assinaturaSAT = oretorno.Assinatura;
                await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(config);
                return true;
            }
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Falha ao buscar Assinatura SAT");
        }

        return false;
    }

    /// <summary>
    /// Loads a single issuer by CNPJ through the same update path; queued CNPJs are merged in as
    /// well.
    /// </summary>
    public async Task<string> Carrega_EmissorAsync(string sCNPJ)
    {
        string sRetorno = await Atualizacao_EmissorAsync(sCNPJ, false);
        return sRetorno;
    }

    /// <summary>
    /// Uses only the first stored communication row. It returns true with no network call when the
    /// last authentication was within 30 minutes; otherwise it authenticates against that URL and
    /// returns whether a result came back. Exceptions are logged and give false.
    /// </summary>
    public async Task<bool> Conseguiu_AutenticacaoAsync()
    {
        DadosAutorizacao _dadosAutorizacao = new DadosAutorizacao();

        Comunicacoes comunicacao = await _unitOfWork.ComunicacaoRepository.FirstOrDefaultAsync();

        if (comunicacao == null)
        {
            _logger.LogAsInformation("Não existe URL para a opção");
            return false;
        }

        if (comunicacao?.DataUltimaAutenticacao >= DateTime.Now.AddMinutes(-30))
        {
            return true;
        }

        Comunicacao comun = new(_unitOfWork, _dadosAutorizacao, _loggerAdapter);

        try
        {
            return await comun.AuthenticateAsync(null, comunicacao.URL, true) != null;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
        }

        return false;
    }

    public DefaultAdapter(ILogger<DefaultAdapter> logger, IRsaCriptografy rsaCriptografy,
        ICertificado certificado, IUnitOfWork unitOfWork, IStatusSefazMidHandler statusSefazMidHandler, ICache cache)
    {
        _logger = logger;
        _rsaCriptografy = rsaCriptografy;
        // Wraps the typed logger in LoggerDelegate so helper objects created in this class receive
        // an ILoggerAdapter.
        _loggerAdapter = new LoggerDelegate(_logger);
        _certificado = certificado;
        _unitOfWork = unitOfWork;
        _statusSefazMidHandler = statusSefazMidHandler;
        _cache = cache;
    }

    /// <summary>
    /// Runs at most once an hour. Example: last deletion at 10:20 and now 11:00 gives 10:00, which
    /// is earlier, so it returns; at 11:25 it gives 10:25 and deletion runs.
    /// </summary>
    public async Task ExcluirEmissorInativoAsync()
    {
        var proximaExclusao = DateTime.Now.AddHours(-1);
        if (proximaExclusao < ClientParameters.Emissores.LastInactiveEmissorDeletionDate)
        {
            return;
        }

        _logger.LogAsInformation("Exclusão de Emissores Inativos");
        try
        {
            // SQLite checks each row's serialized data in code; other databases use a single SQL
            // delete on the Inativo column.
            if (_unitOfWork.IsSqlite)
            {
                await ExcluirEmissoresInativosSqliteAsync();
                return;
            }

            await ExcluirEmissoresInativosSqlServerAsync();
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
        }
    }

    /// <summary>
    /// Returns null when there is no principal issuer. autenticacao must not be null, because its
    /// fields are read directly. The held-back count adds incomplete processes to pending voiding
    /// and cancellation items.
    /// </summary>
    public async Task<DadosCheck> GetDadosCheckAsync(Autenticacao autenticacao)
    {
        var emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

        if (emissorPrincipal == null)
            return null;

        var autorizacoesPendentesRepository = _unitOfWork.AutorizacoesPendentesRepository;
        var notaProcessoIncompletoRepository = _unitOfWork.NotaProcessoIncompletoRepository;

        var hostInfo = GetHostInfo();

        var qtdProcessoIncompleto = await notaProcessoIncompletoRepository.GetProcessoIncompletoMonitoriaAsync();
        var qtdInutilizacaoCancelamento = await autorizacoesPendentesRepository.GetInutilizacaoCancelamentoMonitoriaAsync();

        DadosCheck dadosCheck = new DadosCheck
        {
            Cnpj = emissorPrincipal.CNPJ,
            HostName = hostInfo.HostName,
            EnderecoIp = hostInfo.Ip,
            MacAddress = hostInfo.MacAddress,
            UsuarioAutorizacao = autenticacao.UserName,
            IdentificacaoDigital = autenticacao.Identificacaodigital,
            IdentificacaoPdv = Util.GetHostName(),
            Versao = VersionInfo.GetVersionWithAdditionalZeros(VersionInfo.ClientInDatabaseVersion),

            // Obter a quantidade de contingência offline
            QuantidadeContingenciaOffline = await _unitOfWork.AutorizacoesPendentesRepository.GetContingenciaMonitoriaAsync(),

            QuantidadeProcessoIncompletoRepresado = qtdProcessoIncompleto + qtdInutilizacaoCancelamento,

            QuantidadeCfePendente = await _unitOfWork.AutorizacoesPendentesRepository.GetGuardaMonitoriaAsync()
        };

        return dadosCheck;
    }

    /// <summary>
    /// Takes CNPJ and serial from the caller and performs none of BuscaAssinaturaSatAsync's device
    /// or configuration checks. For an inactive issuer it returns true at once, with no request and
    /// no change to configuration. Otherwise success requires a non-blank signature, which is then
    /// saved along with the search date.
    /// </summary>
    public async Task<bool> SatSubscriptionSearchAsync(string cnpj, string serieSat, bool inativo)
    {
        try
        {
            DadosAssinaturaSat dadosAssinaturaSAT = new()
            {
                CNPJ = cnpj,
                SerieSAT = serieSat
            };

            var oretorno = new DadosAssinaturaSat();
            if (inativo)
            {
                oretorno.Assinatura = "EMISSOR INATIVO";
                return true;
            }

            DadosAutorizacao _dadosAutorizacao = new();
            Comunicacao comunicacao = new(_unitOfWork, _dadosAutorizacao, _loggerAdapter);
            var (retornoPadrao, dadosAutenticacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);
            if (retornoPadrao != null)
            {
                _logger.LogAsInformation("Falha ao obter URL para buscar assinatura SAT", retornoPadrao);
                return false;
            }

            string req = JsonSerializerHelper.Serialize(dadosAssinaturaSAT);

            try
            {
                string ret = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, "api/CFeSATWebApi/GetAssinaturaSAT",
                    req, "application/json; charset=utf-8");
                oretorno = JsonSerializerHelper.Deserialize<DadosAssinaturaSat>(ret);
            }
            catch (Exception ex)
            {
                oretorno.Mensagem = ex.Message;
            }

            _logger.LogAsInformation("Retorno", oretorno);

            // Covers a null deserialization result, a failed request (Mensagem set, Assinatura
            // empty) and a blank signature alike.
            if (string.IsNullOrWhiteSpace(oretorno?.Assinatura))
            {
                return false;
            }

            Configuracoes config =
                await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            ClientParameters.Processar.SignatureSearchDate = DateTime.Today;
            config.assinaturaSAT = oretorno.Assinatura;
            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(config);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Falha ao buscar Assinatura SAT");
            return false;
        }
    }
    
    /// <summary>
    /// Each call writes one ComunicacoesHist row from the finally block, including early returns,
    /// with a success flag and error text. A failure while saving that row is only logged. The
    /// returned list is empty whenever a step before the API call fails.
    /// </summary>
    public async Task<IList<DadosRetorno>> VerificaCadastroClientAsync()
    {
        List<DadosRetorno> lRetorno = new List<DadosRetorno>();

        var comunicacoesHistRepository = _unitOfWork.ComunicacoesHistRepository;

        ComunicacoesHist hist = new()
        {
            tipoComunicacao = "Cadastro Client", data = DateTime.Now
        };

        // Read before the try block. BancoCorrompidoWorker sets it only to "true" and removes it
        // for a sound database, so a missing value means not corrupted.
        var bancoCorrompido = await _cache.GetAsAsync<string>("DataBaseCorrompido");

        try
        {
            Autenticacao autenticacao = await UpdateDadosAutenticacaoAsync();
            if (autenticacao == null)
            {
                hist.sucesso = 0;
                hist.erro = "Não existem dados de autenticação!";

                return lRetorno;
            }

            DadosCheck dadosCheck = await GetDadosCheckAsync(autenticacao);
            if (dadosCheck == null)
            {
                hist.sucesso = 0;
                hist.erro = "Não existem dados de emissor principal!";

                return lRetorno;
            }

            CadastroMidHandler cadastro = new CadastroMidHandler(_unitOfWork, _loggerAdapter);
            lRetorno = await cadastro.CheckClientAsync(dadosCheck);

            if (lRetorno.Count == 0)
            {
                hist.sucesso = 0;
                hist.erro = "Não houve retorno da api!";

                return lRetorno;
            }

            _logger.LogAsInformation("Retorno", lRetorno);

            var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

            foreach (var itemLista in lRetorno)
            {
                // True only when the cached string is present and parses as true.
                itemLista.BancoCorrompido = bancoCorrompido is not null && bool.Parse(bancoCorrompido);
                // The first MID entry decides offline mode: OFFLINE sets Sim and any other
                // situation sets Nao. Configuration is saved at that point and the loop ends.
                if (itemLista.IdProduto == (int)TipoProduto.MID)
                {
                    if (itemLista.LxSituacaoServico == (int)SituacaoServico.OFFLINE)
                    {
                        config.modoOffline = (byte)ModoOffline.Sim;
                    }
                    else
                    {
                        config.modoOffline = (byte)ModoOffline.Nao;
                    }

                    await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(config);
                    _logger.LogAsInformation("Config", config);
                    break;
                }
            }

            hist.sucesso = 1;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
            hist.sucesso = 0;
            hist.erro = "Não foi possível completar a verificação de cadastro do Cliente!";
        }
        finally
        {
            // Set in finally, so the return time is recorded for successful, failed and
            // early-returning runs alike.
            hist.dataRetorno = DateTime.Now;

            try
            {
                await comunicacoesHistRepository.SalvarAsync(hist);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
            }
        }

        return lRetorno;
    }
}
