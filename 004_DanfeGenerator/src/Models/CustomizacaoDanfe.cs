using System.Xml.Serialization;

namespace DanfeGenerator.Models;

/// <summary>
/// Parâmetros de customização do Danfe
/// </summary>
public class CustomizacaoDanfe
{
    /// <summary>
    /// Quantidade de produtos de canhoto a imprimir junto com o Danfe
    /// </summary>
    public int Canhoto { get; set; }
    /// <summary>
    /// Valor total não impresso no Danfe
    /// </summary>
    public bool OcultarValorTotal { get; set; }
}
