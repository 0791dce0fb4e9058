/*
 * Describes the state one worker run carries for its payload: authentication data, issuer details,
 * environment flags, time spans and an XML document. Authentication data, identifier, homologation
 * flag, payload and scoped log are get-only; the other members can be set.
 */
using Client.Models;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using System.Xml.Linq;

namespace Client.Interfaces.Workers;

/// <summary>
/// TPayload is limited to ICustomData implementations.
/// </summary>
public interface IWorkerContext<TPayload> where TPayload : ICustomData
{
    AuthenticationData AuthenticationData { get; }

    string AuthenticationPayload { get; set; }
    string BaseAdress { get; set; }
    bool CalculoTributarioIsActive { get; set; }
    DadosEmissor DadosEmissor { get; set; }
    DateTime? DataAlteracao { get; set; }
    DateTime? DataAlteracaoParametrosCalculoTributario { get; set; }
    bool GenerateContingencia { get; set; }
    int IdEmit { get; set; }
    string IdentificacaoDigital { get; set; }
    string Identifier { get; }
    bool IndicaAcessoServidor { get; set; }
    bool IsHomologationEnvironment { get; }
    TPayload Payload { get; }
    string PublicKey { get; set; }
    string ScopedLog { get; }
    /// <summary>
    /// Separate spans keep communication, DANFE and XML timings apart.
    /// </summary>
    TimeSpan TimeCommunication { get; set; }
    TimeSpan TimeDanfe { get; set; }
    TimeSpan TimeXml { get; set; }
    UfCode UfCodeEmissor { get; set; }
    XDocument Xml { get; set; }
}
