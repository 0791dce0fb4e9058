/*
 * Sends one fiscal document's XML to an SAP integration API and records the result in the
 * IntegracaoSap repository. TryTransferXmlToSAPRepositoryAsync unzips the XML and reads its key
 * fields with ExtractDataFromXml: CNPJ, number, series, model and date. It then loads the issuer
 * and calls CheckWhetherIntegrationShouldBePerformed, which finds or creates the IntegracaoSap row
 * matching CNPJ, product, number and series and decides whether to go on. It then builds a
 * ListaIntegracaoSap payload and sends it, with PUT for cancellation or voiding and POST
 * otherwise. The reply's StatusProcessamento becomes Pendente or Sucesso, and that status is saved
 * with the reply or the error. Each refusal comes back as a serialized RetornoPadrao with xMotivo,
 * and a completed send returns null.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common.External.Model.Entities;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using static Client.Common.External.UtilTransformadores;
using Emit = Client.VALNENEX.Emit;
using StatusSincronizacaoSap = Client.Common.Models.StatusSincronizacaoSap;

namespace Client.Infrastructure.Services;

public class TransferDataToRepositoryResolve
{
    private readonly ILoggerAdapter _logger;
    private readonly IUnitOfWork _unitOfWork;

    public TransferDataToRepositoryResolve(IUnitOfWork unitOfWork, ILoggerAdapter logger)
    {
        _logger = logger;
        _unitOfWork = unitOfWork;
    }

    /// <summary>
    /// SAT documents take the date from dEmi, the key from the chCanc attribute, the number from
    /// that key and the series from nserieSAT. Other documents get Modelo "65" when IdProduto is
    /// the Servico product and "55" otherwise, with number and series from the chNFe key and the
    /// date from dhEvento.
    /// </summary>
    private static void ExtractDataCancelamentoFromXml(DataNotaClient dataNota, InformacoesNotaFiscal informacoesNotaFiscal)
    {
        var chave = "";
        try
        {
            if (informacoesNotaFiscal.IndicaSat)
            {
                informacoesNotaFiscal.DataEmissao = GetConteudoTag(informacoesNotaFiscal.Xml, "dEmi");

                chave = GetConteudoAtributoRecursivo(informacoesNotaFiscal.Xml, "chCanc");

                // Removes every "CFe" occurrence before the value is passed to the UtilCommon key
                // helpers.
                chave = chave.Replace("CFe", "");

                // long.Parse and int.Parse throw on empty or non-numeric text; the exception
                // reaches the caller's catch after the finally below runs.
                informacoesNotaFiscal.NfNumero = long.Parse(UtilCommon.GetnfNumeroSATByChave(chave));

                informacoesNotaFiscal.NfSerie = int.Parse(GetConteudoTag(informacoesNotaFiscal.Xml, "nserieSAT"));

                return;
            }

            informacoesNotaFiscal.Modelo = dataNota.IdProduto == TipoProduto.Servico.GetHashCode() ? "65" : "55";
            
            chave = GetConteudoTag(informacoesNotaFiscal.Xml, "chNFe");

            informacoesNotaFiscal.NfNumero = long.Parse(UtilCommon.GetnfNumeroByChave(chave));

            informacoesNotaFiscal.NfSerie = int.Parse(UtilCommon.GetSerieByChave(chave));

            informacoesNotaFiscal.DataEmissao = GetConteudoTag(informacoesNotaFiscal.Xml, "dhEvento");
        }
        finally
        {
            // Runs whether or not the parsing above threw, so Cnpj comes from whatever chave held
            // at that point, which is still "" if the throw came before it was read.
            informacoesNotaFiscal.Cnpj = UtilCommon.GetCNPJByChave(chave);
        }
    }

    /// <summary>
    /// Branch order matters. Cancellation is handled first whatever the model, then SAT (model
    /// "59"), then the general case. The date first set from dhEmi is overwritten in the first two
    /// branches.
    /// </summary>
    private static InformacoesNotaFiscal ExtractDataFromXml(DataNotaClient dataNota, string xml)
    {
        var modelo = GetConteudoTag(xml, "mod");

        var informacoesNotaFiscal = new InformacoesNotaFiscal
        {
            Xml = GetXmlSemEspaco(xml),
            IndicaSat = modelo == "59",
            DataEmissao = GetConteudoTag(xml, "dhEmi"),
            Modelo = modelo,
            IdProduto = dataNota.IdProduto
        };


        if (dataNota.TipoProcessamento == TipoProcessamento.Cancelamento.GetHashCode())
        {
            ExtractDataCancelamentoFromXml(dataNota, informacoesNotaFiscal);
            return informacoesNotaFiscal;
        }


        if (informacoesNotaFiscal.IndicaSat)
        {
            informacoesNotaFiscal.DataEmissao = GetConteudoTag(xml, "dEmi");

            // In SAT documents the CNPJ is read inside the emit element; the general case below
            // searches the whole XML instead.
            informacoesNotaFiscal.Cnpj = GetConteudoTag(GetConteudoTag(xml, "emit"), "CNPJ");

            informacoesNotaFiscal.NfNumero = long.Parse(GetConteudoTag(xml, "nCFe"));

            informacoesNotaFiscal.NfSerie = int.Parse(GetConteudoTag(xml, "nserieSAT"));

            return informacoesNotaFiscal;
        }

        // Falls back to dhRecbto when dhEmi is absent or empty.
        if (string.IsNullOrEmpty(informacoesNotaFiscal.DataEmissao))
        {
            informacoesNotaFiscal.DataEmissao = GetConteudoTag(xml, "dhRecbto");
        }

        informacoesNotaFiscal.Cnpj = GetConteudoTag(xml, "CNPJ");

        var nfnumero = GetConteudoTag(xml, "nNF");

        // Falls back to nNFIni when nNF is absent or empty.
        if (string.IsNullOrEmpty(nfnumero))
        {
            nfnumero = GetConteudoTag(xml, "nNFIni");
        }

        informacoesNotaFiscal.NfNumero = long.Parse(nfnumero);
        informacoesNotaFiscal.NfSerie = int.Parse(GetConteudoTag(xml, "serie"));

        // For authorizations, the NFe and protNFe contents taken from the space-stripped XML are
        // joined inside an nfeProc element with version 4.00, and that replaces Xml.
        if (dataNota.TipoProcessamento == TipoProcessamento.Autorizacao.GetHashCode())
        {
            var infNFe = GetConteudoTag(informacoesNotaFiscal.Xml, "NFe");
            var protNFe = GetConteudoTag(informacoesNotaFiscal.Xml, "protNFe");

            informacoesNotaFiscal.Xml = "<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">"
                                        + infNFe + protNFe + "</nfeProc>";
        }

        return informacoesNotaFiscal;
    }

    /// <summary>
    /// The two Qv modes send the whole list as JSON with nulls left out; every other mode sends
    /// only the Base64 XML: the first receipt's, or the cancellation's or voiding's.
    /// </summary>
    private static string StrIntegracao(ListaIntegracaoSap clsIntegracao, int tipoIntegracao)
    {
        var options = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        if (tipoIntegracao == TipoIntegracao.MiddlewareQvDireto.GetHashCode() || tipoIntegracao == TipoIntegracao.MiddlewareQvProcs.GetHashCode())
        {
            return JsonSerializer.Serialize(clsIntegracao, options);
        }

        // Outside the two Qv modes, the send path fills either cuponsfiscais with exactly one
        // entry or cupomfiscal, so [0] is that single receipt.
        return clsIntegracao.cuponsfiscais?[0].xmlNfe ?? clsIntegracao.cupomfiscal.xmlProc;
    }

    /// <summary>
    /// Cancellation decodes XmlEvento and every other type decodes Xml, both through DecodeToZIP.
    /// </summary>
    private static string UnpackXmlProcessing(DataNotaClient dataNota, bool indicaCancelamento)
    {
        string xml;

        if (indicaCancelamento)
        {
            xml = dataNota.XmlEvento.DecodeToZIP();
        }
        else
        {
            xml = dataNota.Xml.DecodeToZIP();
        }

        return xml;
    }

    /// <summary>
    /// With no matching row, the decision goes to NoteIntegrationDoesNotExist; a cancellation goes
    /// to NoteIntegrationIsCancellation. Otherwise the existing row is refused when the request may
    /// not write a new record while its status is final or unchanged, and reused in the other
    /// cases.
    /// </summary>
    private async Task<(string? messageError, IntegracaoSap? notaIntegracao)> CheckWhetherIntegrationShouldBePerformed(
        InformacoesNotaFiscal informacoesNotaFiscal,
        DataNotaClient dataNota,
        StatusSincronizacaoSap statusSincronizacaoSap)
    {
        var notaIntegracao = await _unitOfWork.IntegracaoSapRepository.FirstOrDefaultAsync(f =>
            f.CNPJ == informacoesNotaFiscal.Cnpj &&
            f.Id_produto == informacoesNotaFiscal.IdProduto &&
            f.NumeroNota == informacoesNotaFiscal.NfNumero &&
            f.Serie == informacoesNotaFiscal.NfSerie);

        if (notaIntegracao == null)
        {
            return await NoteIntegrationDoesNotExist(informacoesNotaFiscal, dataNota, statusSincronizacaoSap);
        }

        if (dataNota.TipoProcessamento == TipoProcessamento.Cancelamento.GetHashCode())
        {
            return await NoteIntegrationIsCancellation(notaIntegracao, dataNota, statusSincronizacaoSap);
        }

        // dataMark is set only on the two paths that return the row. The finally then stamps the
        // row with the incoming status, the XML, the Pendente sync status and a two-minute window,
        // and saves it before the return takes effect.
        var dataMark = false;

        try
        {
            if (!dataNota.GravarNovoRegistro)
            {
                dataMark = true;

                return (null, notaIntegracao);
            }

            if (ConstsCommon.CodStatusFinalAutorizacao.Contains(notaIntegracao.Cod_Status_Sefaz))
            {
                return ("Status atual da Nota já esta em processo final de Autorização", null);
            }

            if (ConstsCommon.CodStatusFinalInutilizacao.Contains(notaIntegracao.Cod_Status_Sefaz))
            {
                return ("Status atual da Nota já esta em processo final de Inutilização", null);
            }

            // A status code equal to the stored one is refused unless ForcarAtualizacao is set;
            // for example, resending the same rejected XML stops here.
            if (!dataNota.ForcarAtualizacao && notaIntegracao.Cod_Status_Sefaz == dataNota.CodStatusSefaz)
            {
                return ("XML Rejeitado igual ao último enviado", null);
            }

            dataMark = true;

            return (null, notaIntegracao);
        }
        finally
        {
            if (dataMark)
            {
                notaIntegracao.data_inicio = DateTime.Now;
                notaIntegracao.data_fim = DateTime.Now.AddMinutes(2);
                notaIntegracao.Cod_Status_Sefaz = dataNota.CodStatusSefaz;
                notaIntegracao.xml = dataNota.Xml;
                notaIntegracao.StatusSincronizacaoSAP = statusSincronizacaoSap.GetHashCode();

                await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(notaIntegracao);
            }
        }
    }

    /// <summary>
    /// Without GravarNovoRegistro nothing is created. A new row is saved with data_fim two minutes
    /// after now. For a cancellation the event XML and event status are saved too, but a wait
    /// message is returned, so nothing is sent this time.
    /// </summary>
    private async Task<(string? messageError, IntegracaoSap? notaIntegracao)> NoteIntegrationDoesNotExist(
        InformacoesNotaFiscal informacoesNotaFiscal,
        DataNotaClient dataNota,
        StatusSincronizacaoSap StatusSincronizacaoSap)
    {
        if (!dataNota.GravarNovoRegistro)
        {
            return ("Não existe registro para Integração", null);
        }

        var notaIntegracao = new IntegracaoSap
        {
            CNPJ = informacoesNotaFiscal.Cnpj,
            Id_produto = informacoesNotaFiscal.IdProduto,
            NumeroNota = informacoesNotaFiscal.NfNumero,
            Serie = informacoesNotaFiscal.NfSerie,
            Tipo_Processamento = dataNota.TipoProcessamento,
            data_inicio = DateTime.Now,
            data_fim = DateTime.Now.AddMinutes(2),
            Cod_Status_Sefaz = dataNota.CodStatusSefaz,
            xml = dataNota.Xml,
            StatusSincronizacaoSAP = StatusSincronizacaoSap.GetHashCode()
        };

        if (dataNota.TipoProcessamento == TipoProcessamento.Cancelamento.GetHashCode())
        {
            notaIntegracao.xmlEvento = dataNota.XmlEvento;

            notaIntegracao.StatusSincronizacaoSAPEv = StatusSincronizacaoSap.GetHashCode();
        }

        // Later steps work on the instance the repository returns, not the one built above.
        notaIntegracao = await _unitOfWork.IntegracaoSapRepository.SalvarIntegracaoSapAsync(notaIntegracao);

        if (dataNota.TipoProcessamento == TipoProcessamento.Cancelamento.GetHashCode())
        {
            return ("Aguardar Integração da Autorização", null);
        }

        return (null, notaIntegracao);
    }

    /// <summary>
    /// An event already synced with Sucesso is refused. Otherwise the row is updated and saved, and
    /// while the authorization's own sync status is still Pendente a wait message is returned, so
    /// the cancellation is not sent before its authorization.
    /// </summary>
    private async Task<(string? messageError, IntegracaoSap? notaIntegracao)> NoteIntegrationIsCancellation(
        IntegracaoSap notaIntegracao,
        DataNotaClient dataNota, 
        StatusSincronizacaoSap statusSincronizacaoSap)
    {
        if (notaIntegracao.StatusSincronizacaoSAPEv == StatusSincronizacaoSap.Sucesso.GetHashCode())
        {
            return ("XML de Cancelamento Já integrado", null);
        }

        notaIntegracao.data_fim = DateTime.Now.AddMinutes(2);
        notaIntegracao.Cod_Status_Sefaz = dataNota.CodStatusSefaz;
        notaIntegracao.xml = dataNota.Xml;
        notaIntegracao.xmlEvento = dataNota.XmlEvento;
        notaIntegracao.StatusSincronizacaoSAPEv = statusSincronizacaoSap.GetHashCode();

        await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(notaIntegracao);

        if (notaIntegracao.StatusSincronizacaoSAP == StatusSincronizacaoSap.Pendente.GetHashCode())
        {
            return ("Aguardar Integração da Autorização", null);
        }

        return (null, notaIntegracao);
    }

    /// <summary>
    /// Early returns inside the try skip the status save below. In those cases only what
    /// CheckWhetherIntegrationShouldBePerformed already saved stays in the repository.
    /// </summary>
    public async Task<string?> TryTransferXmlToSAPRepositoryAsync(DataNotaClient dataNota)
    {
        var dadosAutorizacao = new DadosAutorizacao();
        var comunicacao = new Comunicacao(_unitOfWork, dadosAutorizacao, _logger);
        // Starts as Pendente and is passed to the check, so any row saved before the HTTP call is
        // marked Pendente.
        var statusSincronizacaoSap = StatusSincronizacaoSap.Pendente;

        var hasError = false;
        IntegracaoSap? notaIntegracao = null;
        string? messageError;
        string? strRetorno = null;

        try
        {
            var indicaCancelamento = dataNota.TipoProcessamento == TipoProcessamento.Cancelamento.GetHashCode();
            var indicaInutilizacao = dataNota.TipoProcessamento == TipoProcessamento.Inutilizacao.GetHashCode();

            var xml = UnpackXmlProcessing(dataNota, indicaCancelamento);

            if (string.IsNullOrEmpty(xml))
            {
                var retornoPadraoSemxML = new RetornoPadrao
                {
                    xMotivo = "Falta XML para Integração"
                };

                _logger.LogAsInformation(string.Empty, retornoPadraoSemxML);
                return JsonSerializerHelper.Serialize(retornoPadraoSemxML);
            }

            var informacoesNotaFiscal = ExtractDataFromXml(dataNota, xml);

            if (string.IsNullOrEmpty(informacoesNotaFiscal.Cnpj))
            {
                var retornoPadraoSemCnpj = new RetornoPadrao
                {
                    xMotivo = "XML não é válido para Integração."
                };

                _logger.LogAsInformation(string.Empty, retornoPadraoSemCnpj);
                
                return JsonSerializerHelper.Serialize(retornoPadraoSemCnpj);
            }

            if (string.IsNullOrEmpty(informacoesNotaFiscal.DataEmissao))
            {
                informacoesNotaFiscal.DataEmissao = DateTime.Now.ToString("yyyy-MM-dd");
            }

            // Dashes are removed and the first eight characters kept; for example,
            // "yyyy-MM-ddTHH:mm" becomes "yyyyMMdd". Substring throws if fewer than eight
            // characters remain, ending in the catch.
            informacoesNotaFiscal.DataEmissao = informacoesNotaFiscal.DataEmissao.Replace("-", "").Substring(0, 8);

            var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(informacoesNotaFiscal.Cnpj);

            if (emit == null)
            {
                var retornoPadraoEmitenteNaoEmcontrado = new RetornoPadrao
                {
                    xMotivo = "Emissor não cadastro no BD"
                };

                _logger.LogAsInformation(string.Empty, retornoPadraoEmitenteNaoEmcontrado);
                
                return JsonSerializerHelper.Serialize(retornoPadraoEmitenteNaoEmcontrado);
            }

            // Usuario_API_SAP from this issuer data is passed to the HTTP call.
            var emissor =
                JsonSerializerHelper.Deserialize<MidaZa.Domain.Models.Config.DadosEmissor>(
                    emit.dadosEmissor);

            (messageError, notaIntegracao) = await CheckWhetherIntegrationShouldBePerformed(informacoesNotaFiscal, dataNota, statusSincronizacaoSap);

            if (!string.IsNullOrEmpty(messageError))
            {
                var retornoPadraoRequestErro = new RetornoPadrao
                {
                    xMotivo = messageError
                };

                _logger.LogAsInformation(string.Empty, retornoPadraoRequestErro);
                
                return JsonSerializerHelper.Serialize(retornoPadraoRequestErro);
            }

            // Cancellation and voiding send a single cupomfiscal with xmlProc; the other types
            // send a one-item cuponsfiscais list with xmlNfe. Both carry the XML in Base64.
            var clsIntegracao = new ListaIntegracaoSap();
            
            if (indicaCancelamento || indicaInutilizacao)
            {
                var cupomfiscal = new Cupomfiscal
                {
                    cnpjEmitente = informacoesNotaFiscal.Cnpj,
                    modeloDocFiscal = informacoesNotaFiscal.Modelo,
                    numCupomFiscal = informacoesNotaFiscal.NfNumero.ToString(),
                    numSerie = informacoesNotaFiscal.NfSerie.ToString(),
                    dataEmissao = informacoesNotaFiscal.DataEmissao,
                    xmlProc = informacoesNotaFiscal.Xml.ToBase64Encode()
                };

                clsIntegracao.cupomfiscal = cupomfiscal;
            }
            else
            {
                var cupomfiscal = new Cuponsfiscais
                {

                    cnpjEmitente = informacoesNotaFiscal.Cnpj,
                    modeloDocFiscal = informacoesNotaFiscal.Modelo,
                    numCupomFiscal = informacoesNotaFiscal.NfNumero.ToString(),
                    numSerie = informacoesNotaFiscal.NfSerie.ToString(),     
                    dataEmissao = informacoesNotaFiscal.DataEmissao,

                    xmlNfe = informacoesNotaFiscal.Xml.ToBase64Encode()

                };

                clsIntegracao.cuponsfiscais = new List<Cuponsfiscais>(1) { cupomfiscal };
            }


            var strIntegracao = StrIntegracao(clsIntegracao, dataNota.TipoIntegracao);

            // The relative path is "1/{cnpj}/{number}/{series}" for cancellation,
            // "2/{cnpj}/{number}/{series}" for voiding and "{cnpj}" otherwise. For example,
            // voiding number 123, series 1 gives "2/{cnpj}/123/1".
            var url = "";

            if (indicaCancelamento || indicaInutilizacao)
            {
                url += (indicaCancelamento) ? "1" + "/" : "2" + "/";
            }

            url += $"{informacoesNotaFiscal.Cnpj}";

            if (indicaCancelamento || indicaInutilizacao)
            {
                url += $"/{informacoesNotaFiscal.NfNumero}/{informacoesNotaFiscal.NfSerie}";
            }
            

            
            // Makes sure the base address ends with '/' before the relative path is joined; an
            // empty address throws here and ends in the catch.
            if (dataNota.EnderecoApiSap[^1] != '/') {
                dataNota.EnderecoApiSap += '/';
            }

            // Times the HTTP call; the elapsed time is logged with the reply.
            var stopwatch = new Stopwatch();

            stopwatch.Start();

            strRetorno = comunicacao.ExecutaHttpSAP(
                indicaCancelamento || indicaInutilizacao ? TipoHttp.Put : TipoHttp.Post,
                dataNota.EnderecoApiSap, url, strIntegracao,
                "application/json", emissor.Usuario_API_SAP);

            // Carriage returns and line feeds are removed before the reply is logged, parsed and
            // stored.
            strRetorno = strRetorno.Replace("\r", "").Replace("\n", "");

            _logger.LogAsInformation(
                $"TimeIntegration {stopwatch.Elapsed.Duration()} {strRetorno}",
                dataNota);

            string? statusProcessamentoExecutado;

            // Cancellation and voiding replies are read as one RetornoSap object; other replies
            // are read as a list, and only the first item's status is used.
            if (indicaCancelamento || indicaInutilizacao)
            {
                var retRetorno = JsonSerializerHelper.Deserialize<RetornoSap>(strRetorno);

                statusProcessamentoExecutado = retRetorno.StatusProcessamento;
            }
            else
            {
                var IRetRetorno = JsonSerializerHelper.Deserialize<IList<RetornoSap>>(strRetorno);

                statusProcessamentoExecutado = IRetRetorno?.FirstOrDefault()?.StatusProcessamento;
            }

            // "E" keeps the status Pendente; any other value, including a missing one, counts as
            // Sucesso.
            if (statusProcessamentoExecutado == "E")
            {
                statusSincronizacaoSap = StatusSincronizacaoSap.Pendente;
            }
            else
            {
                statusSincronizacaoSap = StatusSincronizacaoSap.Sucesso;
            }
            
            // Set only when the whole send path finished without an exception.
            dataNota.ProcessoFinalizado = true;
        }
        catch (Exception ex)
        {
            hasError = true;
            // notaIntegracao is still null if the failure came before the row lookup, and then the
            // save below is skipped.
            messageError = ex.Message;

            _logger.LogAsError(ex, "Erro inesperado");
        }
        
        // The status, with the error or else SAP's answer (as StatusCupom reads it), is persisted
        // on its own, so a save failure is only logged and the reply is still produced.
        try
        {
            if (notaIntegracao != null)
            {
                // A success closes the window now, while an error pushes data_fim sixty minutes
                // ahead.
                notaIntegracao.data_fim = !hasError ? DateTime.Now : DateTime.Now.AddMinutes(60);

                // Cancellation results go to the event fields, leaving the authorization's Retorno
                // and status as they were.
                if (dataNota.TipoProcessamento == TipoProcessamento.Cancelamento.GetHashCode())
                {
                    notaIntegracao.RetornoEvento = messageError ?? strRetorno;
                    notaIntegracao.StatusSincronizacaoSAPEv = statusSincronizacaoSap.GetHashCode();
                }
                else
                {
                    notaIntegracao.Retorno = messageError ?? strRetorno;
                    notaIntegracao.StatusSincronizacaoSAP = statusSincronizacaoSap.GetHashCode();
                }

                await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(notaIntegracao);
            }
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
        }
        
        // Returns a reply only when an exception occurred; messageError from the row check was
        // already returned above.
        if (!string.IsNullOrEmpty(messageError))
        {
            return JsonSerializerHelper.Serialize(new RetornoPadrao
            {
                xMotivo = messageError
            });
        }
        
        return null;
    }
}
