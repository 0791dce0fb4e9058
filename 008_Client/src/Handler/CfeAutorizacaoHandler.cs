/*
 * Specializes CfeBaseHandler for DadosCfe sales. It supplies the base class with the operation
 * code "06000", a lower-cased handler name and an unknown-error message. It reuses the base's
 * ParseAutorizacaoCancelamento for replies and sends the XML through
 * SatDeviceDriver.EnviarDadosVenda with the session number and activation code. The XML itself
 * comes from the injected IGenerateXmlHandler<DadosCfe>.
 */
using Client.Common.External.Model;
using Client.Infrastructure;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Resources;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

using System;

namespace Client.Handler
{
    public class CfeAutorizacaoHandler : CfeBaseHandler<DadosCfe>
    {
        /// <summary>
        /// This is computed once per instance as "cfeautorizacaohandler" and is what GetHandleName
        /// returns.
        /// </summary>
        private readonly string _handlerName = nameof(CfeAutorizacaoHandler).ToLower();

        public CfeAutorizacaoHandler(IUnitOfWork unitOfWork, IScoppedLoggerClient<CfeAutorizacaoHandler> logger, IGenerateXmlHandler<DadosCfe> autorizacaoHandler, IFileIOWrapper fileIOWrapper) : base(unitOfWork, logger, autorizacaoHandler, fileIOWrapper)
        {
        }

        protected override string GetCodigoOperacao()
        {
            return "06000";
        }

        protected override string GetHandleName()
        {
            return _handlerName;
        }

        protected override string GetMessage()
        {
            // ConfigurationMessages.UnknownError is filled with code "06099" and the phrase "na
            // emissão". The code shares its leading "06" with the "06000" operation code above.
            return string.Format(ConfigurationMessages.UnknownError, "06099", "na emissão");
        }

        protected override RetornoSat Parse(string[] retorno)
        {
            return ParseAutorizacaoCancelamento(retorno);
        }

        protected override string SendCfe(int session, string codigoAtivacaoCfe, string xml)
        {
            // The driver's raw string reply is returned unchanged, with no trimming or checking
            // here.
            return SatDeviceDriver.EnviarDadosVenda(session, codigoAtivacaoCfe, xml);
        }
    }
}
