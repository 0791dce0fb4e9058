using System.Xml;
using System.Xml.Serialization;

namespace DanfeGenerator.Models;

/// <summary>
/// Propriedades para geração do Danfe
/// </summary>
public class DadosDanfe
{
    /// <summary>
    /// Parâmetros de customização do Danfe
    /// </summary>
    public CustomizacaoDanfe Customizacao { get; set; }

    /// <summary>
    /// Creates Customizacao up front so that callers can set its options without a null check.
    /// Assigning null afterwards undoes that guarantee.
    /// </summary>
    public DadosDanfe()
    {
        // The defaults are Canhoto = 0 and OcultarValorTotal = false, which means no stub copies
        // and the total is printed.
        Customizacao = new CustomizacaoDanfe();
    }

    /// <summary>
    /// Formato do Danfe
    /// </summary>
    public Formato Formato { get; set; }

    /// <summary>
    /// Booleano para gerar valores de itens(quantidade e valor unitario)
    /// </summary>
    public bool GerarValoresItens { get; set; }

    /// <summary>
    /// Binário da imagem a ser impressa no rodapé
    /// </summary>
    public byte[] ImagemRodape { get; set; }

    /// <summary>
    /// Every string and byte[] property other than Customizacao starts out null, so the rendering
    /// code has to handle a missing value for each of them.
    /// </summary>
    public string ImpDestConsumidor { get; set; }

    /// <summary>
    /// Imprime a informação adicional do produto no Danfe
    /// </summary>
    public bool ImprimeInformacaoAdicionalProduto { get; set; }

    /// <summary>
    /// Parâmetro para imprimir marca d'agua com logo vermelha
    /// </summary>
    public bool ImprimeMarcaDagua { get; set; }

    /// <summary>
    /// Imprime a imagem Rodapé(Apenas para envio de Email)
    /// </summary>
    public bool ImprimeRodape { get; set; }

    /// <summary>
    /// Imprime o valor final da nota no Danfe
    /// </summary>
    public bool ImprimeVlrNfe { get; set; }

    /// <summary>
    /// Binário do logo a ser impresso na nota fiscal
    /// </summary>
    public byte[] LogoBinary { get; set; }

    /// <summary>
    /// Mensagem de impressão para orientação do usuário
    /// </summary>
    public string Mensagem { get; set; }

    /// <summary>
    /// Mensagem a ser impressa no rodapé
    /// </summary>
    public string MensagemRodape { get; set; }

    /// <summary>
    /// Nome enviado pelo ultra mobile para montar o endereço da nota impressa no danfe
    /// </summary>
    public string NomeAppMobileUF { get; set; }

    /// <summary>
    /// Ocultar código de barras no Danfe
    /// </summary>
    public bool OcultarCodigoDeBarras { get; set; }

    /// <summary>
    /// Propriedade xml para protocolo EPEC
    /// </summary>
    public string ProtocoloEpec { get; set; }

    /// <summary>
    /// Formato de impressão para renderização em FastReport
    /// </summary>
    public string RenderReportFormat { get; set; }

    /// <summary>
    /// Tipo de Danfe a ser impresso(NFe = 2 ou NFCe = 1)
    /// </summary>
    public int Tipo { get; set; }

    /// <summary>
    /// Endereço para consultar autorização do Danfe
    /// </summary>
    public string UrlAutorizacao { get; set; }
    /// <summary>
    /// Holds a second authorisation address, kept separate from UrlAutorizacao. Neither property is
    /// checked here, so both can be null or empty.
    /// </summary>
    public string UrlAutorizacaoChave { get; set; }

    /// <summary>
    /// Endereço para consultar cancelamento do Danfe
    /// </summary>
    public string UrlCancelamento { get; set; }

    /// <summary>
    /// Xml a ser impresso no Danfe
    /// </summary>
    public string Xml { get; set; }
}
