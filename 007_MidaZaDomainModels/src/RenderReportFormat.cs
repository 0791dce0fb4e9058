namespace MidaZa.Domain.Models
{
    /// <summary>
    /// Format the DANFE is rendered to, from ExtensaoDanfe.
    /// </summary>
    public enum RenderReportFormat
    {
        Pdf = 0
    }
}
