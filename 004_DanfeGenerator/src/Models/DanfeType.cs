/*
 * Lists the layouts a factory can be asked to create: sixteen distinct values, 0–15, plus alias
 * names that reuse those values.
 */
namespace DanfeGenerator.Models
{
    public enum DanfeType
    {
        NFCeDanfe = 0,
        NFCeDanfe56mm = 1,
        NFCeDanfeEcologica = 2,
        NFeDanfe = 3,
        NFeDanfeSimplificado = 4,
        NFeEtiquetaSC = 5,
        CFeDanfe = 6,
        CFeDanfe56mm = 7,
        CFeDanfeCanc = 8,
        CFeDanfeCanc56mm = 9,
        NFeEtiqueta = 10,
        NFeCancelamento = 11,
        NFePaisagem = 12,
        NFeVarejo = 13,
        NFeVarejoEcologica = 14,
        /// <summary>
        /// NFeVarejo56mm is the highest distinct value, so every alias below maps onto 0–15.
        /// </summary>
        NFeVarejo56mm = 15,

        // The names the program's resolvers use, each on the layout it prints.
        ExtratoConsumo = NFCeDanfe,
        ExtratoConsumoEcologico = NFCeDanfeEcologica,
        MonoPagina = NFCeDanfe56mm,
        ExtratoConsumoNFCe = CFeDanfe,
        ExtratoConsumoNFCeEcologico = CFeDanfe56mm,
        ExtratoConsumoNFCeEmitida = CFeDanfeCanc,
        ExtratoConsumoNFCeEcologicoEmitida = CFeDanfeCanc56mm,
        /// <summary>
        /// DanfeRetratoA4, DanfeRetratoA4PaginaUnica and NFeDanfe are all 3, so code cannot tell
        /// them apart, and a switch with cases for two of them fails to compile as duplicate
        /// labels.
        /// </summary>
        DanfeRetratoA4 = NFeDanfe,
        DanfeRetratoA4PaginaUnica = NFeDanfe,
        DanfeA4Simplificado = NFeDanfeSimplificado,
        DanfeRetratoA4SimplificadoPaginaUnica = NFeEtiquetaSC,
        DanfeRetratoA4SimplificadoResumidoPaginaUnica = NFeEtiqueta
    }
}
