/*
 * Carries the state of one worker run over a payload. The identity and the log scope are fixed at
 * construction, while authentication, issuer, environment, XML and timing values remain settable
 * afterwards.
 */
using Client.Interfaces.Workers;
using Client.Models;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using System.Collections.Concurrent;
using System.Xml.Linq;

namespace Client.Workers;

public class WorkerContext<TPayload> : IWorkerContext<TPayload>
    where TPayload : ICustomData
{
    public WorkerContext(TPayload payload)
    {
        Payload = payload;
        UfCodeEmissor = UfCode.AN;

        // Joins CNPJ, note number, series and product id with hyphens, so the values 123, 5, 1 and
        // 9 give 123-5-1-9. A null payload yields three hyphens only.
        Identifier = $"{Payload?.GetCnpj()}-{Payload?.GetNumeroNota()}-{Payload?.GetSerie()}-{Payload?.GetIdProduto()}";
        // When the payload gives no scoped log, a fresh GUID in N format is used, which is 32 hex
        // digits without hyphens.
        ScopedLog = Payload?.GetScopedLog() ?? Guid.NewGuid().ToString("N");
        AuthenticationData = new();
    }

    public AuthenticationData AuthenticationData { get; init; }
    public string AuthenticationPayload { get; set; }
    public string BaseAdress { get; set; }
    public bool CalculoTributarioIsActive { get; set; }
    public DadosEmissor DadosEmissor { get; set; }
    public DateTime? DataAlteracao { get; set; }
    public DateTime? DataAlteracaoParametrosCalculoTributario { get; set; }
    public bool GenerateContingencia { get; set; }
    public int IdEmit { get; set; }
    public string IdentificacaoDigital { get; set; }
    public string Identifier { get; init; }
    public bool IndicaAcessoServidor { get; set; }
    public bool IsHomologationEnvironment { get; set; }
    public TPayload Payload { get; init; }
    public string PublicKey { get; set; }
    public string ScopedLog { get; init; }
    public TimeSpan TimeCommunication { get; set; }
    public TimeSpan TimeDanfe { get; set; }
    public TimeSpan TimeXml { get; set; }
    public UfCode UfCodeEmissor { get; set; }
    public XDocument Xml { get; set; }
}
