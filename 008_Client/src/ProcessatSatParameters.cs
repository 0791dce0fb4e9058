using System;

namespace Client;

/// <summary>
/// Starting at yesterday makes the first MFe consultation due on startup.
/// </summary>
public class ProcessatSatParameters
{
    /// <summary>
    /// Guarda a data na qual é feita a consulta MFe.
    /// </summary>
    public DateTime MFeConsultationDate = DateTime.Today.AddDays(-1);
}
