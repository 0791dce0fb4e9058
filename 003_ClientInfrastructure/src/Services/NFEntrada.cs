/*
 * Sends incoming-invoice operations as JSON POSTs to a remote web API: interested-party events,
 * manifestations, receipt of an invoice XML, list queries and hub status changes. Each public
 * method follows the same sequence. It logs the input, runs ValidateDataBeforeSendingAsync with a
 * CNPJ taken from the payload, the XML or the main issuer, then builds a Comunicacao from
 * _dadosAutorizacao. RetornaDadosComunicacao then refreshes that data, and finally the method
 * POSTs and deserializes the reply. A non-null retorno from either early step ends the call. The
 * "SemNFe" wrappers set an instance field that the manifestation methods read to switch endpoints,
 * and clear it afterwards.
 */
using Client.VALNENEX.Model;
using Client.Common.External.Model;
using Client.Common.External;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.Common;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Services.Core;
using Client.Tools;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using MidaZa.Domain.Models;
using Client.Common.Helpers;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Every operation writes into the instance fields retorno, comunicacao and _dadosAutorizacao,
    /// so each call replaces the state left by the previous one on the same object.
    /// </summary>
    public class NFEntrada : AbstractProduto, IManifesta, IManifestaXml, IRecebeNF
    {
        /// <summary>
        /// Only emptiness matters here: empty selects the standard manifestation endpoints, and any
        /// non-empty value selects the "SemNFe" ones. The text itself is never sent.
        /// </summary>
        private string enderecoManifestaNFeEntrada = "";

        /// <summary>
        /// Passes null as the third base argument, so this service supplies no value for it.
        /// </summary>
        public NFEntrada(IUnitOfWork unitOfWork, ILoggerAdapter logger) : base(unitOfWork, logger, null)
        {
            _logger = logger;
        }

        /// <summary>
        /// Validation uses CNPJDest from the event data. Failures during the POST or
        /// deserialization come back as a WEB error result instead of an exception.
        /// </summary>
        public async Task<RetornoPadrao> AtorInteressadoAsync(DadosCancelamento dadosEvento)
        {
            DateTime dtInicio = DateTime.Now;

            _logger.LogAsInformation("DadosCancelamento", dadosEvento, false, "AtorInteressadoAsync");

            RetornoPadrao retornoValidacao;

            (retornoValidacao, var _) = await ValidateDataBeforeSendingAsync(dadosEvento, new DataAutorizacaoBll(), dadosEvento.CNPJDest);

            // A non-null result means validation rejected the input. It is returned as is, after
            // logging the elapsed time followed by erroValidacao.
            if (retornoValidacao != null)
            {
                _logger.LogAsInformation($"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}{erroValidacao}", retornoValidacao, false, "AtorInteressadoAsync");

                return retornoValidacao;
            }

            // Built after validation so that it receives the authorization data validation
            // produced. RetornaDadosComunicacao then returns the data that replaces the field.
            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

            (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

            // A non-null result means the connection data could not be prepared, so nothing is
            // sent.
            if (retorno != null)
            {
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio), retorno, false, "AtorInteressadoAsync");

                return retorno;
            }

            try
            {
                string message = JsonSerializerHelper.Serialize(dadosEvento);

                // The request body is the whole input object serialized to JSON.
                string retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, "api/NFWebApi/AtorInteressado", message, "application/json; charset=utf-8");

                retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(retornoString);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the caller, wrapped with code WEB.
                retorno = msgErros.RetornaErro(CodigosErro.WEB, ex.Message);
            }

            // The closing log adds the authentication and authorization times measured by this
            // Comunicacao.
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao.Tempo_Autenticacao, comunicacao.Tempo_Autorizacao), retorno, false, "AtorInteressadoAsync");

            return retorno;
        }

        /// <summary>
        /// Differs from the other methods. It returns DadosNfEntradaRetorno, signals failures
        /// through codigo 0 and mensagem, and rethrows unexpected exceptions instead of converting
        /// them.
        /// </summary>
        public async Task<DadosNfEntradaRetorno> ConsultaNFeEntradaListaAsync(DadosNfEntradaConsulta dadosNfEntradaConsulta)
        {
            DateTime dtInicio = DateTime.Now;
            DadosNfEntradaRetorno retornoNFEntrada = new DadosNfEntradaRetorno();

            _logger.LogAsInformation("DadosNfEntradaConsulta", dadosNfEntradaConsulta, false, "ConsultaNFeEntradaListaAsync");

            // A null or empty cnpjFilial is rejected before validation or any network work.
            if (string.IsNullOrEmpty(dadosNfEntradaConsulta.cnpjFilial))
            {
                retornoNFEntrada.codigo = 0;
                retornoNFEntrada.mensagem = $"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}CNPJ da filial é obrigatório para consulta de NF de Entrada.";

                _logger.LogAsInformation(retornoNFEntrada.mensagem, "ConsultaNFeEntradaListaAsync");
                return retornoNFEntrada;
            }

            (retorno, _) = await ValidateDataBeforeSendingAsync(dadosNfEntradaConsulta, new DataAutorizacaoBll(), dadosNfEntradaConsulta.cnpjFilial);

            if (retorno != null)
            {
                _logger.LogAsInformation($"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}{erroValidacao}", retorno, false, "ConsultaNFeEntradaListaAsync");
                // The validation result is only logged. The caller sees codigo 0 and the
                // elapsed-time prefix followed by erroValidacao.
                retornoNFEntrada.codigo = 0;
                retornoNFEntrada.mensagem = $"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}{erroValidacao}";
                return retornoNFEntrada;
            }

            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

            try
            {
                (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                if (retorno != null)
                {
                    _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio), retorno, false, "ConsultaNFeEntradaListaAsync");
                    retornoNFEntrada.codigo = 0;
                    // Here the message holds only the elapsed-time prefix. The details of the
                    // connection failure appear in the log alone.
                    retornoNFEntrada.mensagem = $"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}";
                    return retornoNFEntrada;
                }

                string message = JsonSerializerHelper.Serialize(dadosNfEntradaConsulta);

                string retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, "api/NFEntradaWebApi/ConsultaNFeEntradaLista", message, "application/json; charset=utf-8");

                retornoNFEntrada = JsonSerializerHelper.Deserialize<DadosNfEntradaRetorno>(retornoString);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", "ConsultaNFeEntradaListaAsync");
                // Rethrown with its original stack after logging, so the final log line is skipped
                // on this path.
                throw;
            }

            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao.Tempo_Autenticacao, comunicacao.Tempo_Autorizacao), retornoNFEntrada, false, "ConsultaNFeEntradaListaAsync");

            return retornoNFEntrada;
        }

        /// <summary>
        /// Validates against CNPJDest and posts the manifestation. The endpoint depends on
        /// enderecoManifestaNFeEntrada, which is set only while ManifestaSemNFeAsync is running.
        /// </summary>
        public async Task<RetornoPadrao> ManifestaAsync(DadosCancelamento dadosManifestacao)
        {

            DateTime dtInicio = DateTime.Now;

            _logger.LogAsInformation("DadosCancelamento", dadosManifestacao, false, "ManifestaAsync");

            RetornoPadrao retornoValidacao;

            (retornoValidacao, _) = await ValidateDataBeforeSendingAsync(dadosManifestacao, new DataAutorizacaoBll(), dadosManifestacao.CNPJDest);

            if (retornoValidacao != null)
            {
                _logger.LogAsInformation($"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}{erroValidacao}", retornoValidacao, false, "ManifestaAsync");

                return retornoValidacao;
            }

            // Default endpoint, used whenever the switch field is empty.
            string endereco = "api/nfentradawebapi/enviamanifestacaonfeentrada";

            if (!string.IsNullOrEmpty(enderecoManifestaNFeEntrada)) {
                // Reached only when the field is non-empty. The endpoint is fixed here, so the
                // field's own value has no effect on the route.
                endereco = "api/nfentradawebapi/enviamanifestacaonfeentradaSemNFe";
            }

            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

            (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

            if (retorno != null)
            {
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio), retorno, false, "ManifestaAsync");

                return retorno;
            }

            try
            {
                string message = JsonSerializerHelper.Serialize(dadosManifestacao);

                string retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, endereco, message, "application/json; charset=utf-8");

                retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(retornoString);
            }
            catch (Exception ex)
            {
                // The error is logged with its exception, then turned into a WEB error result for
                // the caller.
                _logger.LogAsError(ex, "Erro inesperado", "ManifestaAsync");
                retorno = msgErros.RetornaErro(CodigosErro.WEB, ex.Message);
            }

            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao.Tempo_Autenticacao, comunicacao.Tempo_Autorizacao), retorno, false, "ManifestaAsync");

            return retorno;
        }

        /// <summary>
        /// Delegates the whole flow to ManifestaAsync. The finally block restores the default route
        /// even when that call throws.
        /// </summary>
        public async Task<RetornoPadrao> ManifestaSemNFeAsync(DadosCancelamento dadosManifestacao)
        {
            // Any non-empty value makes ManifestaAsync pick the "SemNFe" endpoint. This field
            // lives on the instance, so it is cleared once the call returns.
            enderecoManifestaNFeEntrada = "EnviaManifestacaoNFeEntradaSemNFe";

            try
            {
                return await ManifestaAsync(dadosManifestacao);
            }
            finally
            {
                enderecoManifestaNFeEntrada = "";
            }
        }

        /// <summary>
        /// The XML form of manifestation. The CNPJ used for validation comes from the XML's CNPJ
        /// tag via GetConteudoTag, with no enclosing element, unlike RecebeNFAsync.
        /// </summary>
        public async Task<RetornoPadrao> ManifestaXmlAsync(DadosXml dadosXml)
        {

            DateTime dtInicio = DateTime.Now;

            _logger.LogAsInformation("DadosXml", dadosXml, false, "ManifestaXmlAsync");

            string CNPJDest = "";

            // With a null or empty Xml, CNPJDest stays "" and validation still runs with it.
            if (!string.IsNullOrEmpty(dadosXml.Xml))
            {
                CNPJDest = UtilTransformadores.GetConteudoTag(dadosXml.Xml, "CNPJ");
            }

            (retorno, _) = await ValidateDataBeforeSendingAsync(dadosXml, new DataAutorizacaoBll(), CNPJDest);

            if (retorno != null)
            {
                _logger.LogAsInformation($"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}{erroValidacao}", retorno, false, "ManifestaXmlAsync");

                return retorno;
            }

            try
            {
                string endereco = "api/nfentradawebapi/enviamanifestacaonfeentradaxml";

                if (!string.IsNullOrEmpty(enderecoManifestaNFeEntrada))
                {
                    // Chosen only during ManifestaXmlSemNFeAsync, through the same switch field
                    // that ManifestaAsync reads.
                    endereco = "api/nfentradawebapi/EnviaManifestacaoNFeEntradaXmlSemNFe";
                }

                // Created inside the try, so an exception can occur before this assignment. That
                // is why the closing log reads the times through null-conditional access.
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

                (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                if (retorno != null)
                {
                    _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio), retorno, false, "ManifestaXmlAsync");

                    return retorno;
                }

                string message = JsonSerializerHelper.Serialize(dadosXml);

                string retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, endereco, message, "application/json; charset=utf-8");

                retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(retornoString);

                // Only DevolveXml == true keeps the compressed XML in the reply. With false or
                // null, XmlCompactado is cleared before returning.
                if (dadosXml.DevolveXml != true)
                    retorno.XmlCompactado = null;
            }
            catch (Exception erro)
            {
                _logger.LogAsError(erro, "Erro inesperado", "ManifestaXmlAsync");
                retorno = msgErros.RetornaErro(CodigosErro.WEB, erro.Message);
            }

            // A null comunicacao passes null times to the elapsed-time helper instead of throwing.
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao?.Tempo_Autenticacao, comunicacao?.Tempo_Autorizacao), retorno, false, "ManifestaXmlAsync");

            return retorno;
        }

        /// <summary>
        /// Same wrapper pattern as ManifestaSemNFeAsync, routing ManifestaXmlAsync to its SemNFe
        /// endpoint. The field is reset in finally.
        /// </summary>
        public async Task<RetornoPadrao> ManifestaXmlSemNFeAsync(DadosXml dadosXml)
        {
            enderecoManifestaNFeEntrada = "EnviaManifestacaoNFeEntradaXmlSemNFe";

            try
            {
                return await ManifestaXmlAsync(dadosXml);
            }
            finally
            {
                enderecoManifestaNFeEntrada = "";
            }
        }

        /// <summary>
        /// Submits a received invoice XML to the recebenfeentrada endpoint. It uses the same
        /// validation, connection, post and DevolveXml filtering steps as ManifestaXmlAsync.
        /// </summary>
        public async Task<RetornoPadrao> RecebeNFAsync(DadosXml dadosXML)
        {
            DateTime dtInicio = DateTime.Now;

            _logger.LogAsInformation("DadosXml", dadosXML, false, "RecebeNFAsync");

            string CNPJDest = "";

            if (!string.IsNullOrEmpty(dadosXML.Xml))
            {
                // Two-step lookup: first the content of the dest tag, then the CNPJ inside it.
                // This picks the recipient's CNPJ rather than any other CNPJ tag in the document.
                CNPJDest = UtilTransformadores.GetConteudoTag(UtilTransformadores.GetConteudoTag(dadosXML.Xml, "dest"), "CNPJ"); 
            }

            (retorno, _) = await ValidateDataBeforeSendingAsync(dadosXML, new DataAutorizacaoBll(), CNPJDest);

            if (retorno != null)
            {
                _logger.LogAsInformation($"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}{erroValidacao}", retorno, false, "RecebeNFAsync");

                return retorno;
            }

            try
            {
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

                (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                if (retorno != null)
                {
                    _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio), retorno, false, "RecebeNFAsync");

                    return retorno;
                }

                string message = JsonSerializerHelper.Serialize(dadosXML);

                string retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, "api/nfentradawebapi/recebenfeentrada", message, "application/json; charset=utf-8");

                retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(retornoString);

                // Drops XmlCompactado unless the caller asked for it with DevolveXml set to true.
                if (dadosXML.DevolveXml != true)
                    retorno.XmlCompactado = null;
            }
            catch (Exception erro)
            {
                _logger.LogAsError(erro, "Erro inesperado", "RecebeNFAsync");
                retorno = msgErros.RetornaErro(CodigosErro.WEB, erro.Message);
            }

            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao?.Tempo_Autenticacao, comunicacao?.Tempo_Autorizacao), retorno, false, "RecebeNFAsync");

            return retorno;
        }

        /// <summary>
        /// The CNPJ for validation comes from the main issuer record, not from the payload. On
        /// validation or connection failure, a new empty DadosNfEntradaStatusHubFiscal is returned
        /// and the details exist only in the log.
        /// </summary>
        public async Task<DadosNfEntradaStatusHubFiscal> AlteraNFeEntradaStatusHubFiscalAsync(DadosNfEntradaStatusHubFiscal dadosNfEntradaStatusHubFiscal)
        {
            DateTime dtInicio = DateTime.Now;
            DadosNfEntradaStatusHubFiscal retornoNFEntrada = new DadosNfEntradaStatusHubFiscal();

            _logger.LogAsInformation("DadosNfEntradaStatusHubFiscal", dadosNfEntradaStatusHubFiscal, false, "AlteraNFeEntradaStatusHubFiscalAsync");

            // A fresh authorization object is passed to validation. The later steps read
            // _dadosAutorizacao, as the other methods do.
            DataAutorizacaoBll dadosAutorizacao = new DataAutorizacaoBll();

            // The main issuer is looked up on every call. Its CNPJ identifies the company whose
            // status is being changed.
            string CNPJEmpresa = (await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync()).CNPJ;

            (retorno, _) = await ValidateDataBeforeSendingAsync(dadosNfEntradaStatusHubFiscal, dadosAutorizacao, CNPJEmpresa);

            if (retorno != null)
            {
                _logger.LogAsInformation($"{InfrastructureUtil.TempoRetornoProcessamento(dtInicio)}{erroValidacao}", retorno, false, "AlteraNFeEntradaStatusHubFiscalAsync");

                // The caller receives the empty object created at the start, with no code or
                // message set.
                return retornoNFEntrada;
            }

            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

            try
            {
                (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                if (retorno != null)
                {
                    _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio), retorno, false, "AlteraNFeEntradaStatusHubFiscalAsync");

                    // Same empty result as a validation failure, so the two cases look alike to
                    // the caller.
                    return retornoNFEntrada;
                }

                string message = JsonSerializerHelper.Serialize(dadosNfEntradaStatusHubFiscal);

                string retornoString = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, "api/NFEntradaWebApi/AlteraNFeEntradaStatusHubFiscal", message, "application/json; charset=utf-8");

                retornoNFEntrada = JsonSerializerHelper.Deserialize<DadosNfEntradaStatusHubFiscal>(retornoString);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", "AlteraNFeEntradaStatusHubFiscalAsync");
                // Logged, then propagated to the caller instead of being turned into a result
                // object.
                throw ex;
            }

            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao.Tempo_Autenticacao, comunicacao.Tempo_Autorizacao), retornoNFEntrada, false, "AlteraNFeEntradaStatusHubFiscalAsync");

            // Holds whatever the API's JSON reply deserialized into.
            return retornoNFEntrada;
        }
    }
}
