/*
 * Posts a client check to an HTTP API and returns the list of records it replies with.
 * CheckClientAsync first asks Comunicacao for its communication data; a non-null default return
 * logs it and stops before any request. Otherwise the DadosCheck payload is serialized to JSON and
 * posted to client/CheckClient. A body mentioning "cStat" is treated as an error reply, and
 * exceptions are logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNENEX = Client.VALNENEX;
using Comm = Client.Common.External.Model;
using Client.Common.Models;
using Client.Infrastructure;
using Client.VALNENEX.Model;
using MidaZa.Domain.Models;
using Client.Common.Helpers;
using Client.Resources;
using Client.Common.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;

namespace Client.Handler
{
    public class CadastroMidHandler
    {
        private IUnitOfWork _unitOfWork;
        private ILoggerAdapter _logger;

        public CadastroMidHandler(IUnitOfWork unitOfWork, ILoggerAdapter logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<List<Comm.DadosRetorno>> CheckClientAsync(Comm.DadosCheck dados)
        {
            // The list starts empty, so the early exits and the catch block hand back an empty
            // list instead of null.
            var lRetorno = new List<Comm.DadosRetorno>();
            try
            {
                var comunicacao = new Comunicacao(_unitOfWork, new VALNENEX.Model.DadosAutorizacao(), _logger);
                // A non-null retornoSefazPadrao means communication cannot proceed. It is logged,
                // and the empty list is returned without calling the endpoint.
                var (retornoSefazPadrao, dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(new VALNENEX.Model.DadosAutorizacao());

                if (retornoSefazPadrao is not null)
                {
                    _logger.LogAsInformation("retorno", retornoSefazPadrao);
                    return lRetorno;
                }
                var dadosCheckJson = JsonSerializerHelper.Serialize(dados);
                const string endpoint = @"client/CheckClient";
                var resultado = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, endpoint, dadosCheckJson);

                // The error shape is detected by a plain substring test for "cStat" anywhere in
                // the body. Such a body is read as RetornoPadrao and logged, and the empty list is
                // returned.
                if (resultado.Contains("cStat"))
                {
                    var retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(resultado);
                    _logger.LogAsInformation(ConfigurationMessages.CommunicationFailureWithApi, retorno);
                    return lRetorno;
                }
                // This is reached only when the body lacks "cStat", and the body is then read as a
                // JSON array of DadosRetorno.
                lRetorno = JsonSerializerHelper.Deserialize<List<Comm.DadosRetorno>>(resultado);
            }
            catch (Exception ex)
            {
                // Failures in communication setup, the HTTP call or deserialization end here. The
                // caller receives whatever lRetorno held, which is the empty list unless
                // deserialization had already finished.
                _logger.LogAsError(ex, "Erro inesperado");
            }

            return lRetorno;
        }
    }
}
