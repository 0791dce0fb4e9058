/*
 * Keeps the local database of issuers (Emit rows), communication URLs and configuration in step
 * with issuer data fetched through MID handlers. It also runs the related checks: SEFAZ status
 * download, SAT signature lookup, authentication check, removal of inactive issuers and the client
 * registration check. Atualizacao_Emissor does the core work and is reached through
 * AtualizaEmissoresMid and Carrega_Emissor. It builds the issuer list with
 * GetListaEmissorAtualizar, merges CNPJs queued by UpdateIssuerData under
 * ClientParameters.Emissores.Lock, then writes Emit, Comunicacoes and Configuracoes rows. Progress
 * flags live in static ClientParameters members and the static satSubscriptionSearch field, so
 * every instance shares them.
 */
using Client.BLL;
using Client.BLL.Common;
using Client.BLL.Infrastructure;
using Client.BLL.Models;
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.DAL;
using Client.DAL.Infrastructure;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Security;
using Client.Interfaces;
using Client.Models;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Client.Handlers
{
    /// <summary>
    /// Implements IAdapter. Instance state is only the injected logger, RSA key service and
    /// certificate service, plus a logger adapter built from the logger. All progress state is
    /// static, so several instances share it.
    /// </summary>
    public class DefaultAdapter : IAdapter
    {
        /// <summary>
        /// _logger que será utilizado nas implementações de metodos da classe
        /// </summary>
        private readonly ILogger<DefaultAdapter> _logger;

        /// <summary>
        /// _loggerAdapter
        /// </summary>
        private readonly ILoggerAdapter _loggerAdapter;

        /// <summary>
        /// _rsaCriptografy
        /// </summary>
        private readonly IRsaCriptografy _rsaCriptografy;

        /// <summary>
        /// Certificate service used by Atualizacao_Emissor to obtain an issuer's certificate data
        /// from the MID response, together with the RSA keys generated for that issuer.
        /// </summary>
        private readonly ICertificado _certificado;

        /// <summary>
        /// Obtem os dados do host
        /// </summary>
        /// <returns>Objeto com dados do host</returns>
        private static MyHostInfo GetHostInfo()
        {
            // Collects IP, MAC address and host name through Util; GetDadosCheck sends these
            // values to identify this machine.
            MyHostInfo mydt = new MyHostInfo
            {
                Ip = Util.GetLocalIPAddress(),
                MacAddress = Util.GetMacAddress(),
                HostName = Util.GetHostName()
            };
            return mydt;
        }

        /// <summary>
        /// Static, so it is shared by every DefaultAdapter in the process. It starts true and is
        /// only cleared by MarkToNotLookForNewAssinaturaSat. Once cleared, Atualizacao_Emissor
        /// stops calling BuscaAssinaturaSat for the rest of the process.
        /// </summary>
        private static bool satSubscriptionSearch = true;

        private static void MarkToNotLookForNewAssinaturaSat(bool satAtivo)
        {
            // Only clears the flag; passing false leaves it unchanged, so an unsuccessful search
            // is tried again after the next successful issuer update.
            if (satAtivo)
            {
                satSubscriptionSearch = false;
            }
        }

        /// <summary>
        /// Atualiza e verifica os dados de autenticação 
        /// </summary>
        /// <returns>Retorna os dados de autenticação ou null caso não existam</returns>
        private static Autenticacao UpdateDadosAutenticacao(ClientCoreDBContext db)
        {
            // Returns null when the record, its user name or its password is missing or blank;
            // VerificaCadastroClient treats null as missing authentication data. A record that
            // already has Identificacaodigital is returned as read, with no write.
            AutenticacaoBll autenticacaoBll = new(db);
            var dadosAutenticacao = autenticacaoBll.GetAutenticacao();
            if (dadosAutenticacao == null)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(dadosAutenticacao.UserName))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(dadosAutenticacao.Password))
            {
                return null;
            }

            if (dadosAutenticacao.Identificacaodigital != null)
            {
                return dadosAutenticacao;
            }

            // This block runs only on first use. It generates a digital identification with
            // Util.Valor, passes Password and any non-blank proxy password through
            // UtilCommon.DecriptyPassword, and saves the record with AtualizarAutenticacao.
            // Identificacaodigital is then set, so later calls return at the check above.
            dadosAutenticacao.Identificacaodigital = Util.Valor();
            dadosAutenticacao.Password = UtilCommon.DecriptyPassword(dadosAutenticacao.Password);
            if (!string.IsNullOrWhiteSpace(dadosAutenticacao.Proxy_Senha_Usuario))
            {
                dadosAutenticacao.Proxy_Senha_Usuario = UtilCommon.DecriptyPassword(dadosAutenticacao.Proxy_Senha_Usuario);
            }
            autenticacaoBll.AtualizarAutenticacao(dadosAutenticacao);

            return dadosAutenticacao;
        }

        /// <summary>
        /// Realiza a atualização dos emissores à partir da base do MID
        /// </summary>
        /// <param name="sCNPJ">CNPJ do emissor que deve ser atualizado, deixe vazio para atualizar o emissor principal e os vinculados</param>
        /// <param name="bAtualiza_Situacao_URL">Atualiza a situação do(s) URL's</param>
        private string Atualizacao_Emissor(string sCNPJ, bool bAtualiza_Situacao_URL, ClientCoreDBContext db)
        {
            // The result is "" on success or when there is nothing to update. On failure it is
            // error text: the full ex.ToString() for a WebException, or the exception message for
            // any other error.
            string resultado = "";
            if (!string.IsNullOrEmpty(sCNPJ))
            {
                _logger.LogAsInformation("Solicitação Novo CNPJ " + sCNPJ);
            }
            // Passed by ref to GetDadosEmissorMid, which may fill it. Its UrlAutorizacao is read
            // near the end to pick the URL to keep when MID sends no URL list.
            DadosAutorizacaoBll dadosAutorizacao = new();
            try
            {
                EmissorPrincipalBll emissorPrincipalBll = new EmissorPrincipalBll(db);
                EmissorPrincipal emitprincipal = emissorPrincipalBll.GetEmissorPrincipal();
                EmitBll emitBll = new(db);

                // No update is possible without a principal issuer. The update flag is cleared,
                // and this early return also skips the SAT signature search at the end.
                if (emitprincipal == null)
                {
                    _logger.LogAsInformation("Emissor principal não está cadastrado");
                    ClientParameters.Emissores.IsEmissoresUpdate = false;
                    return string.Empty;
                }

                DadosEmissorMidHandler dados = new(db, _loggerAdapter);

                try
                {
                    // The issuer list depends on sCNPJ and on the principal, as described in
                    // GetListaEmissorAtualizar. That call may also delete local Emit rows.
                    List<Common.External.Model.Emissor> emissores = GetListaEmissorAtualizar(sCNPJ, db, emitprincipal);

                    // CNPJs queued by UpdateIssuerData are merged under the same lock, skipping
                    // any already listed, and the queue is then replaced by an empty list.
                    // Example: list [A] with queue [A, B] gives list [A, B] and an empty queue.
                    // Queued entries get LxTipoFilial 1.
                    lock (ClientParameters.Emissores.Lock)
                    {
                        foreach (string cnpj in ClientParameters.Emissores.LstCNPJsForUpdate)
                        {
                            bool add = true;
                            for (int e = 0; e < emissores.Count; e++)
                            {
                                if (emissores[e].Cnpj == cnpj)
                                {
                                    add = false;
                                    break;
                                }
                            }
                            if (add)
                            {
                                emissores.Add(new Common.External.Model.Emissor { Cnpj = cnpj, LxTipoFilial = 1 });
                            }
                        }
                        ClientParameters.Emissores.LstCNPJsForUpdate = new();
                    }

                    // Nothing to update: the flag is cleared and an empty string is returned. The
                    // SAT search is skipped.
                    if (emissores.Count == 0)
                    {
                        ClientParameters.Emissores.IsEmissoresUpdate = false;
                        return string.Empty;
                    }

                    // These locals take settings from the principal issuer's MID data only. They
                    // keep their zero or false defaults when the principal is not processed in
                    // this run, and the configuration write below relies on those defaults.
                    int iTimeOutComunicacao = 0;
                    int ciclothreads = 0;
                    int ciclothreadatualizastatussat = 0;
                    int ciclothreadtmautorizacao = 0;
                    double tempomaximoautorizacao = 0;
                    int ciclothreadEnvioTempoMedio = 0;
                    int QtdeRegistrosEnvioTempoMedio = 0;
                    bool boolSimulaComunicacaoSEFAZ = false;
                    bool bUpdateUrl = false;
                    int iUrlOffLine = 0;
                    bool bAcessoServidor = false;
                    ComunicacoesBll comunicacoesBll = new ComunicacoesBll(db);
                    bool utilizaDllMFe = false;
                    // Set to false after the first issuer. Every later issuer that already has a
                    // local Emit row is skipped, so only new issuers are fetched from MID.
                    bool bAchouEmi = true;

                    foreach (Common.External.Model.Emissor emissor in emissores)
                    {
                        Emit emi = emitBll.GetEmitByCNPJ(emissor.Cnpj);

                        if (bAchouEmi || emi == null)
                        {
                            bAchouEmi = false; // Ativa apenas uma vez no inicio, depois irá verificar por emissor.
                            // Keys are generated from the first eight characters of the CNPJ, so a
                            // shorter CNPJ throws and ends the whole update through the catch
                            // blocks. The async call is waited on synchronously.
                            var securityKeys = _rsaCriptografy.GenerateKeysForEmissorAsync(emissor.Cnpj[..8]).GetAwaiter().GetResult();

                            // A null result skips this issuer, leaving any stored Emit row as it
                            // was.
                            var dadosEmissor = dados.GetDadosEmissorMid(emissor.Cnpj, ref dadosAutorizacao, securityKeys.PublicKey);

                            if (dadosEmissor != null)
                            {
                                // The two certificate paths are independent. The
                                // encrypted-password path is told whether the issuer is new
                                // locally. Both may run for the same issuer.
                                if (dadosEmissor.SenhaCertificadoEncrypt != null)
                                {
                                    _certificado.GetCertificado(emissor.Cnpj, dadosEmissor, securityKeys, emi == null);
                                }
                                if (dadosEmissor.Certificado != null)
                                {
                                    _certificado.GetCertificadoOnRenrilix(dadosEmissor, securityKeys, emissor.Cnpj);
                                }

                                if (emi == null)
                                {
                                    emi = new Emit();
                                }
                                emi.Lx_Tipo_Filial = emissor.LxTipoFilial;
                                // The principal issuer is marked as the authenticating user, and
                                // every other issuer has that mark cleared. Indica_Emissor is set
                                // only for the principal.
                                if (emissor.Cnpj == emitprincipal.CNPJ)
                                {
                                    emi.Indica_Usuario_Autenticacao = 1;
                                    emi.Indica_Emissor = 1; // Forçar a atualização dos dados do certificado
                                }
                                else
                                {
                                    emi.Indica_Usuario_Autenticacao = 0;
                                }

                                // Zero from MID is replaced by 15 and 60 here. This happens before
                                // dadosEmissor is serialized into emi.dadosEmissor, so the stored
                                // JSON carries these defaults.
                                if (dadosEmissor.Tempo_Nova_Consulta == 0)
                                {
                                    dadosEmissor.Tempo_Nova_Consulta = 15;
                                }
                                if (dadosEmissor.Tempo_Bloqueio_Consumo_Indevido == 0)
                                {
                                    dadosEmissor.Tempo_Bloqueio_Consumo_Indevido = 60;
                                }

                                emi.CNPJ = dadosEmissor.CnpjCpf;
                                emi.xNome = dadosEmissor.RazaoSocial;
                                emi.xFant = dadosEmissor.NomeFantasia;
                                emi.CEP = dadosEmissor.Cep;
                                emi.cRegTrib = dadosEmissor.CRT;
                                emi.IE = dadosEmissor.InscrEstadual;
                                emi.IM = dadosEmissor.InscrMunicipal;
                                emi.nro = dadosEmissor.Numero;
                                emi.xBairro = dadosEmissor.Bairro;
                                emi.xLgr = dadosEmissor.Logradouro;
                                emi.xMun = dadosEmissor.DescMunicipio;
                                emi.UF = dadosEmissor.UF;
                                emi.Permite_Contingencia = (byte)dadosEmissor.Permite_Contingencia;
                                emi.Permite_CFe_SAT = (byte)dadosEmissor.Permite_CFe_SAT;
                                emi.UtilizaNovaRegraNT = (byte)dadosEmissor.UtilizaNovaRegraNT;
                                emi.Central_Contingencia = (byte)dadosEmissor.Central_Contingencia;
                                emi.Logo_Imagem = dadosEmissor.LogoImagem;
                                // Reset on every update; it is filled from MID only when a product
                                // status list is present, further below.
                                emi.Estado_Utiliza_CFe_SAT = null;
                                emi.Utiliza_Integrador_Sefaz = (byte)dadosEmissor.Utiliza_Integrador_Sefaz;
                                emi.ChaveAcessoValidador = dadosEmissor.ChaveAcessoValidador;

                                // The key pair generated above for this issuer is stored on its
                                // Emit row.
                                emi.PrivateKey = securityKeys.PrivateKey;
                                emi.PublicKey = securityKeys.PublicKey;
                                // Only the principal issuer's data sets the server-access flag,
                                // the global cycles and timeout, and the stored URL list.
                                if (emissor.Cnpj == emitprincipal.CNPJ)
                                {
                                    if (dadosEmissor.Ambiente_Homologacao == 0)
                                    {
                                        // Outside homologation (Ambiente_Homologacao 0) the MFe
                                        // DLL setting follows Utiliza_Integrador_Sefaz; in
                                        // homologation it stays false.
                                        utilizaDllMFe = dadosEmissor.Utiliza_Integrador_Sefaz == 1;
                                    }

                                    // Once the principal has Indica_Acesso_Servidor 1 it stays 1
                                    // here; otherwise it follows Usuario_Servidor. With server
                                    // access set, the loop stops after this issuer is saved.
                                    if (emitprincipal.Indica_Acesso_Servidor == 1)
                                    {
                                        bAcessoServidor = true;
                                    }
                                    else
                                    {
                                        if (dadosEmissor.Usuario_Servidor)
                                        {
                                            emitprincipal.Indica_Acesso_Servidor = 1;
                                            bAcessoServidor = true;
                                        }
                                        else
                                        {
                                            emitprincipal.Indica_Acesso_Servidor = 0;
                                        }
                                    }
                                    // The principal is saved here, so its access flag is stored
                                    // even if a later step throws.
                                    emissorPrincipalBll.AtualizaEmissorPrincipal(emitprincipal);
                                    ciclothreads = dadosEmissor.CicloThreadConsultaCNPJ;
                                    ciclothreadatualizastatussat = dadosEmissor.CicloThreadAtualizaStatusSAT;
                                    ciclothreadtmautorizacao = dadosEmissor.CicloThreadTempoMedioAutorizacao;
                                    tempomaximoautorizacao = dadosEmissor.TempoMaximoAutorizacao;
                                    ciclothreadEnvioTempoMedio = dadosEmissor.CicloThreadEnvioTempoMedio;
                                    QtdeRegistrosEnvioTempoMedio = dadosEmissor.QtdeRegistrosEnvioTempoMedio;
                                    boolSimulaComunicacaoSEFAZ = dadosEmissor.SimulaComunicacaoSEFAZ;

                                    // A missing TimeOut_Comunicacao leaves 0, and the
                                    // configuration write below then keeps the stored
                                    // tempoTimeOut.
                                    if (dadosEmissor.TimeOut_Comunicacao.HasValue)
                                    {
                                        iTimeOutComunicacao = dadosEmissor.TimeOut_Comunicacao.Value;
                                    }
                                    iUrlOffLine = dadosEmissor.QtdNotasContingencia_M0020;
                                    var maxOrder = comunicacoesBll.GetAll().Count + 1;

                                    if (dadosEmissor.Emissor_URLList != null && dadosEmissor.Emissor_URLList.Any())
                                    {
                                        bUpdateUrl = true;
                                        Comunicacoes comunicacoes = null;
                                        // sburl builds a "#"-delimited list of the received URLs,
                                        // such as "#a#b#". A stored URL is kept only when "#url#"
                                        // occurs in it. The delimiters stop one URL from matching
                                        // as part of a longer one.
                                        StringBuilder sburl = new();
                                        sburl.Append("#");
                                        foreach (EmissorUrl lstURL in dadosEmissor.Emissor_URLList)
                                        {
                                            // URLs are lower-cased before lookup and storage, so
                                            // rows written here and the "#url#" check both compare
                                            // lower-case text.
                                            lstURL.URL = lstURL.URL.ToLower();
                                            sburl.Append($"{lstURL.URL}#");
                                            // The stored list is read again for every received
                                            // URL, and a match needs exactly the same URL text.
                                            var resultado_url = comunicacoesBll.GetAll().FirstOrDefault(f => f.URL == lstURL.URL);
                                            if (resultado_url is null)
                                            {
                                                // A new URL starts active and not in use, with no
                                                // offline date. Ordem.Value throws when Ordem is
                                                // null, which ends the update through the catch
                                                // blocks.
                                                comunicacoes = new Comunicacoes
                                                {
                                                    URL = lstURL.URL,
                                                    inativo = 0,
                                                    ordem = lstURL.Ordem.Value,
                                                    Em_Uso = 0,
                                                    Indica_PDE = lstURL.Indica_PDE,
                                                    dataoffline = null,
                                                    TipoServidor = lstURL.TipoServidor,
                                                    TipoProcessamento = lstURL.TipoProcessamento,
                                                };
                                                comunicacoesBll.SalvarComunicacao(comunicacoes);
                                                maxOrder++;
                                            }
                                            else
                                            {
                                                resultado_url.ordem = lstURL.Ordem.Value;
                                                resultado_url.Indica_PDE = lstURL.Indica_PDE;
                                                resultado_url.TipoServidor = lstURL.TipoServidor;
                                                resultado_url.TipoProcessamento = lstURL.TipoProcessamento;
                                                // With bAtualiza_Situacao_URL, a known URL is reset
                                                // to active only when it has no DataSaidaBloqueio. A
                                                // URL that has a lock-out date keeps its current
                                                // state.
                                                if (bAtualiza_Situacao_URL)
                                                {
                                                    if (!resultado_url.DataSaidaBloqueio.HasValue)
                                                    {
                                                        resultado_url.inativo = 0;
                                                        resultado_url.Em_Uso = 0;
                                                        resultado_url.dataoffline = null;
                                                    }
                                                }
                                                comunicacoesBll.AtualizarComunicacao(resultado_url);
                                            }
                                        }
                                        // URL and Ordem are cleared on the received list after
                                        // use, so the JSON stored in emi.dadosEmissor further down
                                        // contains the list without them.
                                        foreach (EmissorUrl lstURL in dadosEmissor.Emissor_URLList)
                                        {
                                            lstURL.URL = null;
                                            lstURL.Ordem = null;
                                        }
                                        // Every stored URL missing from the received list is
                                        // deleted, so afterwards the table matches MID's list.
                                        // Example: stored a, b, c and received a, c deletes b.
                                        var listComunicacao = comunicacoesBll.GetAll();
                                        foreach (var comunicacaoExcluir in listComunicacao)
                                        {
                                            if (!sburl.ToString().Contains("#" + comunicacaoExcluir.URL + "#"))
                                            {
                                                comunicacoesBll.Exclui_Comunicacao(comunicacaoExcluir.Id_comunicacoes);
                                            }
                                        }
                                    }
                                }

                                emi.NFCe = 1; // sempre inicializa o produto em que está como ativo e depois executa a lista e reselecionar se estiver inativo no sistema
                                emi.NFe = 1;
                                emi.CFe = 1;
                                emi.NFe_Entrada = 1;
                                // A non-empty status list first switches all four products off.
                                // Each listed entry then sets one product to its Ativo value:
                                // Produto 1 sets NFe, 2 sets NFCe, 7 sets CFe and 5 sets
                                // NFe_Entrada. Other codes are ignored. Example: a list holding
                                // only Produto 2 with Ativo 1 gives NFCe 1 and 0 for the rest.
                                if (dadosEmissor.Emissor_Situacao_ProdutosList != null && dadosEmissor.Emissor_Situacao_ProdutosList.Any())
                                {
                                    emi.Estado_Utiliza_CFe_SAT = dadosEmissor.Estado_Utiliza_CFe_SAT;
                                    emi.NFCe = 0;
                                    emi.NFe = 0;
                                    emi.CFe = 0;
                                    emi.NFe_Entrada = 0;
                                    foreach (EmissorSituacaoProdutos emissorSitProd in dadosEmissor.Emissor_Situacao_ProdutosList)
                                    {
                                        if (emissorSitProd.Produto == 1)
                                        {
                                            emi.NFe = emissorSitProd.Ativo;
                                        }
                                        else if (emissorSitProd.Produto == 2)
                                        {
                                            emi.NFCe = emissorSitProd.Ativo;
                                        }
                                        else if (emissorSitProd.Produto == 7)
                                        {
                                            emi.CFe = emissorSitProd.Ativo;
                                            // AssCFe is set to 1 only when both SignAC and
                                            // CNPJ_Software_House are present; this method never
                                            // sets it back to 0.
                                            if (!string.IsNullOrEmpty(dadosEmissor.SignAC) && !string.IsNullOrEmpty(dadosEmissor.CNPJ_Software_House))
                                            {
                                                emi.AssCFe = 1;
                                            }
                                        }
                                        else if (emissorSitProd.Produto == 5)
                                        {
                                            emi.NFe_Entrada = emissorSitProd.Ativo;
                                        }
                                    }
                                }

                                emi.ValidadeCertificado = dadosEmissor.ValidadeCertificado;
                                // The whole MID response is stored as JSON. BuscaAssinaturaSat and
                                // ExcluirEmissorInativo read it back from this field.
                                emi.dadosEmissor = JsonSerializerHelper.Serialize(dadosEmissor);

                                // Id_emit 0 marks a row not yet stored, such as the new Emit()
                                // created above.
                                if (emi.Id_emit == 0)
                                {
                                    emitBll.Salvar(emi);
                                }
                                else
                                {
                                    emitBll.UpdateEmissor(emi);
                                }
                                // With server access, the issuers after this one in the list are
                                // not processed.
                                if (bAcessoServidor) break;
                            }
                        }
                    }

                    // atualiza as variáveis globais
                    ConfiguracoesBll configuracoesBll = new(db);
                    Configuracoes config = configuracoesBll.GetConfiguracoes();
                    // Timeout, thread cycle, SAT cycle and offline-URL count overwrite the stored
                    // values only when positive. A run that did not process the principal
                    // therefore keeps the previous values.
                    if (iTimeOutComunicacao > 0) config.tempoTimeOut = iTimeOutComunicacao;
                    if (ciclothreads > 0) config.Ciclo_Threads = ciclothreads;
                    if (ciclothreadatualizastatussat > 0) config.Ciclo_Thread_Comunica_Central = ciclothreadatualizastatussat;
                    if (iUrlOffLine > 0) config.Contingencia_apos_M0020 = iUrlOffLine;
                    if (bAchouEmi) config.UtilizaDllMFe = utilizaDllMFe;

                    try
                    {
                        // A missing activation code and public key are filled in once. A failure
                        // here is logged, and the remaining settings are still written.
                        if (string.IsNullOrEmpty(config.CodigoAtivacao))
                        {
                            config.CodigoAtivacao = Util.Criptografa(Criptografia.Code());
                        }
                        if (string.IsNullOrEmpty(config.ChavePublica))
                        {
                            BLL.Produtos.Mid mid = new(db, "", _loggerAdapter);
                            config.ChavePublica = mid.GetChavePublica();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogAsError(ex, "Erro inesperado");
                    }

                    // Unlike the values above, these five are written unconditionally. They become
                    // 0 or false when the principal was not processed in this run.
                    config.Ciclo_Thread_Tempo_Medio_Autorizacao = ciclothreadtmautorizacao;
                    config.TempoMaximoAutorizacao = tempomaximoautorizacao;
                    config.Ciclo_Thread_Envio_Tempo_Medio = ciclothreadEnvioTempoMedio;
                    config.Qtde_Registros_Envio_Tempo_Medio = QtdeRegistrosEnvioTempoMedio;
                    config.SimulaComunicacaoSEFAZ = boolSimulaComunicacaoSEFAZ == true ? (byte)1 : (byte)0;
                    // A null ConsultarTempoMedio becomes 0; an existing value is kept.
                    if (!config.ConsultarTempoMedio.HasValue)
                    {
                        config.ConsultarTempoMedio = 0;
                    }
                    configuracoesBll.UpdateConfiguracoes(config);

                    // Quando o MID não envia a lista de URL's, apaga todas exceto a URL utilizada
                    if (!bUpdateUrl)
                    {
                        // Without a URL list from MID, only the URL used for authorization is
                        // kept. If that URL is empty or not stored, nothing is deleted.
                        string sURL_Utilizada = dadosAutorizacao.UrlAutorizacao;
                        if (!string.IsNullOrEmpty(sURL_Utilizada))
                        {
                            var id_URL = comunicacoesBll.GetAll().FirstOrDefault(f => f.URL == sURL_Utilizada);
                            if (id_URL != null)
                            {
                                var listaURLExcluir = comunicacoesBll.GetAll().Where(f => f.Id_comunicacoes != id_URL.Id_comunicacoes);
                                foreach (var comunicacaoURLExcluir in listaURLExcluir)
                                {
                                    comunicacoesBll.Exclui_Comunicacao(comunicacaoURLExcluir.Id_comunicacoes);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogAsError(ex, "Erro inesperado");
                    // A message containing "ERRMID" deletes every Emit row linked to the principal
                    // and rethrows as ArgumentException with the "ERRMID: " prefix removed. The
                    // outer catch turns that into the returned text. Any other error is rethrown
                    // unchanged to the outer catches.
                    if (ex.Message.Contains("ERRMID"))
                    {
                        var emissoresExcluir = emitBll.GetEmissoresByIDEmissorPrincipal(emitprincipal.Id_emissorPrincipal);
                        foreach (Emit emiExcluir in emissoresExcluir)
                        {
                            _logger.LogAsInformation("Excluindo Emissores(Usuário sem permissão)", new { emiExcluir.Id_emit, emiExcluir.CNPJ });
                            emitBll.Delete(emiExcluir.Id_emit);
                        }
                        _logger.LogAsError(ex, "Erro inesperado");
                        throw new ArgumentException(ex.Message.Replace("ERRMID: ", ""));
                    }
                    else
                    {
                        throw;
                    }
                }

                // Reached only when the inner block finished without an exception.
                resultado = "";
            }
            catch (WebException ex)
            {
                // For network failures the logged entry carries message, inner message, type and
                // stack trace, and the returned text is the full exception string.
                string msg = ex.Message;
                string errmsg = ex.InnerException?.Message;
                string extype = ex.GetType().ToString();
                string track = ex.StackTrace;
                _logger.LogAsError(ex, $"Message {msg} ExceptionMessage {errmsg} ExceptionType {extype} StackTrace {track}");
                resultado = ex.ToString();
            }
            catch (Exception e)
            {
                resultado = e.Message;
                _logger.LogAsError(e, "Erro inesperado");
            }

            // The SAT signature is searched only after a successful update, and only until one
            // search succeeds. ShouldSeekSatSubscription records whether a signature is still
            // needed.
            if (satSubscriptionSearch && string.IsNullOrEmpty(resultado))
            {
                var buscaAssinaturaSat = BuscaAssinaturaSat(db);
                ClientParameters.Processar.ShouldSeekSatSubscription = !buscaAssinaturaSat;
                MarkToNotLookForNewAssinaturaSat(buscaAssinaturaSat);
            }

            // Cleared after success and failure alike.
            ClientParameters.Emissores.IsEmissoresUpdate = false;

            return resultado;
        }

        private List<Common.External.Model.Emissor> GetListaEmissorAtualizar(string cnpj, ClientCoreDBContext db, EmissorPrincipal emitprincipal)
        {
            // There are three cases. A given CNPJ yields just that issuer. A principal with server
            // access yields just the principal. Otherwise the list is the principal plus the
            // issuers MID reports as linked to it, and local Emit rows whose CNPJ is not in that
            // list are deleted.
            List<Common.External.Model.Emissor> emissores = new();

            if (!string.IsNullOrEmpty(cnpj))
            {
                emissores.Add(new Common.External.Model.Emissor { Cnpj = cnpj, LxTipoFilial = 1 });
                return emissores;
            }

            if (emitprincipal.Indica_Acesso_Servidor == 1)
            {
                emissores.Add(new Common.External.Model.Emissor { Cnpj = emitprincipal.CNPJ, LxTipoFilial = 1 });
                return emissores;
            }

            EmitBll emitBll = new(db);
            DadosEmissorMidHandler dados = new(db, _loggerAdapter);
            var emissoresVinculados = dados.GetEmissoresVinculadosAoCnpj(emitprincipal.CNPJ);

            foreach (Common.External.Model.Emissor emit in emissoresVinculados)
            {
                // If MID returns the principal among the linked issuers, it is removed before
                // being added at the front. The break ends the loop right after Remove, so the
                // enumerator is not used on the changed list.
                if (emit.Cnpj == emitprincipal.CNPJ)
                {
                    emissoresVinculados.Remove(emit);
                    break;
                }
            }

            Common.External.Model.Emissor emissor = new() { Cnpj = emitprincipal.CNPJ, LxTipoFilial = 1 };
            emissores.Add(emissor);

            List<Common.External.Model.Emissor> uniaoEmissores = new();
            // Union puts the principal first, then the linked issuers, and drops duplicates
            // according to Emissor's equality.
            uniaoEmissores.AddRange(emissores.Union(emissoresVinculados));
            emissores = uniaoEmissores;

            var emits = emitBll.GetAll();

            var lstCnpjs = emissores.Select(f => f.Cnpj).ToList();

            // Example: local rows A, B, C with list [A, C] deletes B, so issuers no longer linked
            // lose their local row.
            var emitsDeletar = emits.Where(f => !lstCnpjs.Contains(f.CNPJ)).ToList();

            foreach (var emitDeletar in emitsDeletar)
            {
                _logger.LogAsInformation("Emissores excluidos", new { emitDeletar.Id_emit, emitDeletar.CNPJ });
                emitBll.Delete(emitDeletar.Id_emit);
            }

            return emissores;
        }

        /// <summary>
        /// The list is appended to under ClientParameters.Emissores.Lock, like the merge
        /// in Atualizacao_Emissor. Empty or null CNPJs are ignored.
        /// </summary>
        public static void UpdateIssuerData(string cnpj)
        {
            if (string.IsNullOrEmpty(cnpj))
            {
                return;
            }
            lock (ClientParameters.Emissores.Lock)
            {
                ClientParameters.Emissores.LstCNPJsForUpdate.Add(cnpj);
            }
            // The update flag is set after the lock is released. In background mode,
            // AtualizaEmissoresMid passes the first queued CNPJ to Atualizacao_Emissor.
            ClientParameters.Emissores.IsEmissoresUpdate = true;
        }

        /// <summary>
        /// Atualiza os status de Sefaz
        /// </summary>
        public bool Atualiza_Status_Sefaz(ClientCoreDBContext db)
        {
            // Returns true when the codes were listed and the status download completed, and false
            // after a logged exception.
            _logger.LogAsInformation("Atualização dos Status Sefaz");
            try
            {
                StatusSefazMidHandler statusSefaz = new(db, _loggerAdapter);
                var listaCod = statusSefaz.ListaCodigos();

                StatusSefazBll statusBll = new(db);
                statusBll.DownloadStatusSefaz(listaCod, _loggerAdapter);

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
            }
            return false;
        }

        /// <summary>
        /// Atualiza os dados dos emissores
        /// </summary>
        public string AtualizaEmissoresMid(ClientCoreDBContext db, bool isBackgroundWorker = false)
        {
            // A full update with an empty CNPJ runs outside background mode, on initial load, or
            // with an empty queue. Otherwise only the first queued CNPJ is passed, and
            // Atualizacao_Emissor merges in the rest of the queue during the same run. Example:
            // background mode with queue [A, B] passes A, merges B, and empties the queue.
            if (ClientParameters.Emissores.InitialLoad || (!isBackgroundWorker || ClientParameters.Emissores.LstCNPJsForUpdate.Count == 0))
            {
                ClientParameters.Emissores.InitialLoad = false;
                // InitialLoad was cleared on the line above, so the second argument equals
                // !isBackgroundWorker.
                return Atualizacao_Emissor("", !isBackgroundWorker || ClientParameters.Emissores.InitialLoad, db);
            }
            if (ClientParameters.Emissores.LstCNPJsForUpdate.Count > 0)
            {
                return Atualizacao_Emissor(ClientParameters.Emissores.LstCNPJsForUpdate[0], !isBackgroundWorker, db);
            }
            return "Nenhuma atualização realizada.";
        }

        /// <summary>
        /// Realiza a busca da assinatura do SAT
        /// </summary>
        /// <returns>Retorna verdadeiro caso a assinatura não esteja cadastrada e encontre a assinatura</returns>
        public bool BuscaAssinaturaSat(ClientCoreDBContext db)
        {
            // Returns true only when a non-empty signature was obtained and saved into
            // config.assinaturaSAT. Every failed guard or caught exception returns false.
            bool ret = false;
            try
            {
                HostComunicacaoSatBll hostComunicacaoSatBll = new(db);
                var hostsAntigos = hostComunicacaoSatBll.GetHostComunicacaoSat();
                // A stored SAT host whose url contains "localhost", in any letter case, is
                // required.
                var hostLocalHost = hostsAntigos.FirstOrDefault(f => f.url.Contains("LOCALHOST", StringComparison.CurrentCultureIgnoreCase));

                if (hostsAntigos == null || hostLocalHost == null)
                {
                    return false;
                }

                EmissorPrincipalBll emissorPrincipalBll = new(db);
                EmissorPrincipal emitprincipal = emissorPrincipalBll.GetEmissorPrincipal();
                if (emitprincipal == null)
                {
                    return false;
                }

                Configuracoes config = null;
                // Errors reading the configuration are swallowed and treated like missing
                // configuration.
                try
                {
                    ConfiguracoesBll configBll = new(db);
                    config = configBll.GetConfiguracoes();
                }
                catch { }
                if (config == null)
                {
                    return false;
                }

                // The EMULADORESSSTCF_IDEAL_WS manufacturer and any utilizaSAT other than SAT end
                // the search.
                if (config.fabricante == (byte)Fabricante.EMULADORESSSTCF_IDEAL_WS)
                {
                    return false;
                }
                if (config.utilizaSAT != (byte)TipoSolicitacaoVenda.SAT)
                {
                    return false;
                }

                EmitBll emitBll = new(db);
                Emit emi = emitBll.GetEmitByCNPJ(emitprincipal.CNPJ);
                if (emi == null)
                {
                    _logger.LogAsInformation("Dados do Emissor não foram carregados");
                    return false;
                }

                var dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emi.dadosEmissor);

                RetornoSat retornoSat = null;

                BLL.Produtos.Sat sat = new(_loggerAdapter, "Processar ConsultarStatusOperacional", "", db);
                // Both the SAT product setting and an initialized device driver are required
                // before the device is queried.
                bool funcProdutos = sat.Utiliza_SAT && BLL.Infrastructure.SatDeviceDriver.Initialized;
                if (!funcProdutos)
                {
                    _logger.LogAsInformation("Não foi possível carregar a DLL do Fabricante.");
                    return false;
                }
                // The device is queried with the activation code stored in the configuration.
                retornoSat = sat.ConsultarStatusOperacional(config.codigoAtivacaoSAT);

                _logger.LogAsInformation(retornoSat == null ? "Não houve retorno do aparelho" : "", retornoSat);
                // Only an EEEEE of "10000" lets the search continue; any other code or no answer
                // returns false.
                ret = retornoSat != null && retornoSat.EEEEE == "10000";

                if (!ret)
                {
                    return false;
                }

                Comunicacao comunicacao = null;

                DadosAutorizacaoBll dadosAutorizacao = new();

                comunicacao = new Comunicacao(dadosAutorizacao, db, _loggerAdapter);

                // A non-null result describes a failure; null means the communication data was
                // prepared.
                var informationResult = comunicacao.RetornaDadosComunicacao(ref dadosAutorizacao);
                if (informationResult != null)
                {
                    _logger.LogAsInformation("Falha ao obter URL para buscar assinatura SAT", informationResult);
                    return false;
                }

                string cnpjSh = emitprincipal.CNPJ;
                // In homologation the CNPJ comes from the SAT model's CNPJ_Fabricante_Homol
                // instead of the principal's CNPJ. An empty value ends the search.
                if (dadosEmissor.Ambiente_Homologacao == 1)
                {
                    ModeloSatBll modeloSatBLL = new(db);
                    cnpjSh = modeloSatBLL.Get(config.modeloSAT).CNPJ_Fabricante_Homol;
                }

                if (string.IsNullOrEmpty(cnpjSh))
                {
                    return false;
                }

                // The device serial is stored on the local host record before the request, so it
                // is saved even if the lookup then fails.
                hostComunicacaoSatBll.UpdateNumeroSerieSatLocal(retornoSat.NSERIE);

                DadosAssinaturaSat dadosBuscaAssinaturaSat = new()
                {
                    CNPJ = cnpjSh,
                    SerieSAT = retornoSat.NSERIE,
                };
                var ass = new DadosAssinaturaSat();

                // For an inactive issuer no request is made. MotivoInativacao is used as the
                // signature and is saved below if it is not empty.
                if (dadosEmissor.Inativo == 1)
                {
                    ass.Assinatura = dadosEmissor.MotivoInativacao;
                }
                else
                {
                    // A failure in the request or in parsing leaves the empty object with Mensagem
                    // set, which returns false below.
                    try
                    {
                        ass = JsonSerializerHelper.Deserialize<DadosAssinaturaSat>(
                            comunicacao.ExecutaHttp(
                                TipoHttp.POST,
                                "api/CFeSATWebApi/GetAssinaturaSAT",
                                JsonSerializerHelper.Serialize(dadosBuscaAssinaturaSat),
                                "application/json; charset=utf-8"));
                    }
                    catch (Exception ex)
                    {
                        ass.Mensagem = ex.Message;
                    }
                }
                if (ass == null)
                {
                    return false;
                }
                _logger.LogAsInformation("Retorno", ass);
                // Any message from the service counts as failure. Without one, the search date is
                // recorded even when no signature came back.
                if (ass.Mensagem != null)
                {
                    return false;
                }
                ClientParameters.Processar.SignatureSearchDate = DateTime.Today;
                if (!string.IsNullOrEmpty(ass.Assinatura))
                {
                    config.assinaturaSAT = ass.Assinatura;
                    new ConfiguracoesBll(db).UpdateConfiguracoes(config);
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.LogAsError(e, "Falha ao buscar Assinatura SAT");
            }
            return false;
        }

        /// <summary>
        /// Carrega o emissor 
        /// </summary>
        /// <returns>Retorna vazio caso o emissor seja carregado, senão a mensagem de erro</returns>
        public string Carrega_Emissor(string sCNPJ, ClientCoreDBContext db)
        {
            // Updates a single CNPJ without resetting URL situations. Returns "" on success or the
            // error text.
            return Atualizacao_Emissor(sCNPJ, false, db);
        }

        /// <summary>
        /// Verifica se obteve autenticação
        /// </summary>
        public bool Conseguiu_Autenticacao(ClientCoreDBContext db)
        {
            DadosAutorizacaoBll dadosAutorizacao = new();

            ComunicacoesBll comunicacoesBll = new(db);

            // Only the first stored URL is checked.
            var url = comunicacoesBll.GetAll().FirstOrDefault();

            if (url == null)
            {
                _logger.LogAsInformation("Não existe URL para a opção");
                return false;
            }
            // A successful authentication within the last 30 minutes is reused without a request.
            // Example: last authentication at 10:00 and now 10:20 returns true; at 10:31
            // Authenticate is called again.
            if (url?.DataUltimaAutenticacao >= DateTime.Now.AddMinutes(-30))
            {
                return true;
            }

            Comunicacao comunicacao = new(dadosAutorizacao, db, _loggerAdapter);
            try
            {
                // Success means Authenticate returned a non-null value; exceptions are logged and
                // give false.
                return comunicacao.Authenticate(null, url.URL, true) != null;
            }
            catch (Exception e)
            {
                _logger.LogAsError(e, "Erro inesperado");
            }

            return false;
        }

        public DefaultAdapter(ILogger<DefaultAdapter> logger, IRsaCriptografy rsaCriptografy, ICertificado certificado)
        {
            _logger = logger;
            _rsaCriptografy = rsaCriptografy;
            // Handlers and BLL objects created in the methods receive this adapter, so their
            // logging reaches the same ILogger.
            _loggerAdapter = new LoggerDelegate(_logger);
            _certificado = certificado;
        }

        public void ExcluirEmissorInativo(ClientCoreDBContext db)
        {
            // Runs at most once an hour. Example: last run at 09:10, a call at 10:00 returns at
            // once, and a call at 10:15 runs.
            if (DateTime.Now.AddHours(-1) < ClientParameters.Emissores.LastInactiveEmissorDeletionDate)
            {
                return;
            }

            _logger.LogAsInformation("Exclusão de Emissores Inativos");
            try
            {
                EmitBll emitBll = new(db);

                var lstEmissores = emitBll.GetAll();

                // Rows are collected first and deleted afterwards. An error while reading any
                // row's JSON ends the pass before any deletion.
                List<Emit> emissoresDeletar = new();

                foreach (var emit in lstEmissores)
                {
                    var dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
                    // The stored MID JSON decides: rows whose data has Inativo 1 are deleted.
                    if (dadosEmissor.Inativo == 1)
                    {
                        emissoresDeletar.Add(emit);
                    }
                }
                foreach (var emitDeletar in emissoresDeletar)
                {
                    _logger.LogAsInformation("Emissores excluidos", new { emitDeletar.Id_emit, emitDeletar.CNPJ });
                    emitBll.Delete(emitDeletar.Id_emit);
                }
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
            }

            // The timestamp is set after a failure too, so a failing pass is not retried within
            // the hour.
            ClientParameters.Emissores.LastInactiveEmissorDeletionDate = DateTime.Now;
        }

        /// <summary>
        /// Retorna o número de cfe contingência off-line
        /// </summary>
        /// <returns>Objeto com a lista de número de cfe emitidos em contingência off-line</returns>
        public DadosCheck GetDadosCheck(ClientCoreDBContext db, Autenticacao autenticacao)
        {
            // Returns null when no principal exists. autenticacao must not be null, because its
            // fields are read.
            EmissorPrincipalBll emissorPrincipalBll = new(db);

            if (emissorPrincipalBll.GetEmissorPrincipal() == null)
            {
                return null;
            }

            AutorizacoesPendentesBll autPendentesBll = new(db);
            NotaProcessoIncompletoBll notaProcessoIncompletoBll = new(db);

            MyHostInfo mydt = GetHostInfo();

            // The incomplete-process count adds incomplete-process notes to pending inutilizacao
            // or cancellation items. The version is padded by GetVersionWithAdditionalZeros.
            var dadosCheck = new DadosCheck
            {
                Cnpj = emissorPrincipalBll.GetEmissorPrincipal().CNPJ,
                HostName = mydt.HostName,
                EnderecoIp = mydt.Ip,
                MacAddress = mydt.MacAddress,
                UsuarioAutorizacao = autenticacao.UserName,
                IdentificacaoDigital = autenticacao.Identificacaodigital,
                IdentificacaoPdv = Util.GetHostName(),
                Versao = VersionInfo.GetVersionWithAdditionalZeros(VersionInfo.ClientInDatabaseVersion),
                QuantidadeContingenciaOffline = autPendentesBll.GetContingenciaMonitoria(),
                QuantidadeProcessoIncompletoRepresado = notaProcessoIncompletoBll.GetProcessoIncompletoMonitoria() + autPendentesBll.GetInutilizacaoCancelamentoMonitoria(),
                QuantidadeCfePendente = autPendentesBll.GetGuardaMonitoria()
            };

            return dadosCheck;
        }

        public bool SatSubscriptionSearch(string cnpj, string serieSat, bool inativo, ClientCoreDBContext db)
        {
            // Returns true for an inactive issuer without any request or configuration write.
            // Otherwise it returns true only when the service returns a non-blank signature, which
            // is saved with today's search date. Unlike BuscaAssinaturaSat, it checks neither
            // device nor configuration and takes the CNPJ and serial from the caller.
            try
            {
                DadosAssinaturaSat dadosBuscaAssinaturaSat = new()
                {
                    CNPJ = cnpj,
                    SerieSAT = serieSat,
                };

                DadosAssinaturaSat ass = new();

                if (inativo)
                {
                    ass.Assinatura = "EMISSOR INATIVO";
                    return true;
                }

                Comunicacao comunicacao = null;

                DadosAutorizacaoBll dadosAutorizacao = new();

                comunicacao = new Comunicacao(dadosAutorizacao, db, _loggerAdapter);

                var informationResult = comunicacao.RetornaDadosComunicacao(ref dadosAutorizacao);
                if (informationResult != null)
                {
                    _logger.LogAsInformation("Falha ao obter URL para buscar assinatura SAT", informationResult);
                    return false;
                }

                try
                {
                    ass = JsonSerializerHelper.Deserialize<DadosAssinaturaSat>(comunicacao.ExecutaHttp(TipoHttp.POST, "api/CFeSATWebApi/GetAssinaturaSAT", JsonSerializerHelper.Serialize(dadosBuscaAssinaturaSat), "application/json; charset=utf-8"));
                }
                catch (Exception e)
                {
                    // A failed request leaves a blank Assinatura, so the method returns false
                    // below.
                    ass.Mensagem = e.Message;
                }
                _logger.LogAsInformation("Retorno", ass);
                // The null-conditional access also covers a null parse result.
                if (string.IsNullOrWhiteSpace(ass?.Assinatura))
                {
                    return false;
                }

                ConfiguracoesBll configuracoesBll = new(db);
                var config = configuracoesBll.GetConfiguracoes();

                ClientParameters.Processar.SignatureSearchDate = DateTime.Today;
                config.assinaturaSAT = ass.Assinatura;
                new ConfiguracoesBll(db).UpdateConfiguracoes(config);
                return true;
            }
            catch (Exception e)
            {
                _logger.LogAsError(e, "Falha ao buscar Assinatura SAT");
                return false;
            }
        }

        /// <summary>
        /// Verifica se o cliente esta cadastrado
        /// </summary>
        public IList<DadosRetorno> VerificaCadastroClient(ClientCoreDBContext db)
        {
            // Returns MID's answer list as far as it was filled. It is empty when authentication
            // or principal data is missing or when the API returns nothing.
            IList<DadosRetorno> listaDadosRetorno = new List<DadosRetorno>();

            ComunicacoesHistBll comunicacoesHistBll = new(db);

            // One "Cadastro Client" history row is saved in the finally block on every call. It
            // records sucesso 1 or 0, an error text on failure, and the return time.
            ComunicacoesHist comunicacoesHist = new()
            {
                tipoComunicacao = "Cadastro Client",
                data = DateTime.Now
            };

            try
            {
                // May write the authentication record on first use, as described in
                // UpdateDadosAutenticacao.
                Autenticacao dadosAutenticacao = UpdateDadosAutenticacao(db);

                if (dadosAutenticacao == null)
                {
                    comunicacoesHist.sucesso = 0;
                    comunicacoesHist.erro = "Não existem dados de autenticação!";
                    return listaDadosRetorno;
                }

                DadosCheck dadosCheck = GetDadosCheck(db, dadosAutenticacao);

                if (dadosCheck == null)
                {
                    comunicacoesHist.sucesso = 0;
                    comunicacoesHist.erro = "Não existem dados de emissor principal!";
                    return listaDadosRetorno;
                }

                CadastroMidHandler dados = new(db, _loggerAdapter);

                listaDadosRetorno = dados.CheckClient(dadosCheck);

                if (listaDadosRetorno.Count == 0)
                {
                    comunicacoesHist.sucesso = 0;
                    comunicacoesHist.erro = "Não houve retorno da api!";
                    return listaDadosRetorno;
                }

                _logger.LogAsInformation("Retorno", listaDadosRetorno);

                ConfiguracoesBll configuracoesBll = new(db);
                Configuracoes config = configuracoesBll.GetConfiguracoes();

                // O Emissor Principal é sempre o produto MID.
                foreach (DadosRetorno dadosRetorno in listaDadosRetorno)
                {
                    // Only the first MID entry sets modoOffline: 1 when its service is Cancelado,
                    // otherwise 0. Without a MID entry the configuration is not written.
                    if (dadosRetorno.IdProduto == (int)TipoProduto.MID)
                    {
                        if (dadosRetorno.LxSituacaoServico == (int)SituacaoServico.Cancelado)
                        {
                            config.modoOffline = 1;
                        }
                        else
                        {
                            config.modoOffline = 0;
                        }
                        configuracoesBll.UpdateConfiguracoes(config);
                        _logger.LogAsInformation("Config", new { config.modoOffline });
                        break;
                    }
                }

                comunicacoesHist.sucesso = 1;
            }
            catch (Exception e)
            {
                _logger.LogAsError(e, "Erro inesperado");
                comunicacoesHist.sucesso = 0;
                comunicacoesHist.erro = "Não foi possível completar a verificação de cadastro do Cliente!";
            }
            finally
            {
                comunicacoesHist.dataRetorno = DateTime.Now;
                try
                {
                    // A failure saving the history is logged and does not change the return value.
                    comunicacoesHistBll.Salvar(comunicacoesHist);
                }
                catch (Exception e)
                {
                    _logger.LogAsError(e, "Erro inesperado");
                }
            }

            return listaDadosRetorno;
        }
    }
}
