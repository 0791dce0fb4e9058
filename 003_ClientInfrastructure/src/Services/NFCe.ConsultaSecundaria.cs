/*
 * Part of the NFCe service, whose primary constructor builds the base product class with a
 * UtilCommon created from the same unit of work, logger and DANFE factory. This part only exposes
 * the secondary query, which it hands on to the base implementation.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.External;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.IntegradorFiscal;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Services.Core;
using DanfeGenerator.Interfaces;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Client.Infrastructure.Services
{
    public partial class NFCe(IUnitOfWork unitOfWork, string? ipAdress, ILoggerAdapter loggerDelegate, 
        IHttpClientEvo? httpClient = null, IDanfeFactory? danfeFactory = null) : AbstractProduto(unitOfWork: unitOfWork, loggerDelegate: loggerDelegate, utilCommon: new UtilCommon(unitOfWork: unitOfWork, loggerDelegate: loggerDelegate, danfeFactory: danfeFactory), httpClient: httpClient), IOperacoes, IConsulta, ICancela, IInutiliza, IRecebeNF, IManifesta, IManifestaXml
    {
        /// <summary>
        /// Keeps the optional HTTP client passed to the constructor, which may be null when the
        /// caller gives none.
        /// </summary>
        private readonly IHttpClientEvo _httpClientEvo = httpClient;
        private string _ipAdress = ipAdress;

        /// <summary>
        /// Returns the base result unchanged, a nullable standard reply paired with a string, with
        /// bGravarLog passed through and false by default.
        /// </summary>
        public async Task<(RetornoPadrao?, string)> ConsultaNFSecundaria(DadosConsulta dadosConsulta, bool bGravarLog = false)
        {
            return await base.ConsultaNFSecundaria(dadosConsulta, bGravarLog);
        }
    }
}
