using System.Threading.Tasks;

namespace MidaZa.Domain.Interfaces.SefazXml
{
    /// <summary>
    /// Which technical notes (NT) of the XML layout are in force for the issuer.
    /// </summary>
    public interface IConfigurationXml
    {
        bool UtilizaNT2019_001 { get; }
        bool UtilizaNT2021_004 { get; }
        bool UtilizaNT2022_002_v1_30 { get; }
        bool UtilizaNT2023_004 { get; }
        bool UtilizaNT2024_003 { get; }
        bool UtilizaNT2025_001Cnpj { get; }
        bool UtilizaNT2025_001Uf { get; }
        bool UtilizaNT2025_002 { get; }
        bool UtilizaNT2025_002_v1_20 { get; }
        bool UtilizaNT2025_002_v1_30 { get; }

        Task CheckUsingNTAsync(string uf, string cnpj);
    }
}
