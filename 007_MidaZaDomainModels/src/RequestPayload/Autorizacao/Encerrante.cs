using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Pump meter readings of a fuel item.
/// </summary>
[ExcludeFromCodeCoverage]
public class Encerrante
{
}
