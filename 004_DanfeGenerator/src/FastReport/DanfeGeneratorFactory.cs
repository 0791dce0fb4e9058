/*
 * Maps each DanfeType to the object that prints it, creating a new instance on every call. Several
 * types share one class. NFC-e and retail NF-e use NfeVarejoDanfe at either paper width, and the
 * ecological variants switch it to the summarized format. CF-e sales and cancellations share one
 * class per paper width.
 */
using DanfeGenerator.Exceptions;
using DanfeGenerator.FastReport.CFe56mm;
using DanfeGenerator.FastReport.Cfe;
using DanfeGenerator.FastReport.NFe;
using DanfeGenerator.FastReport.NFeEtiqueta;
using DanfeGenerator.FastReport.NFeEtiquetaSC;
using DanfeGenerator.FastReport.NFePaisagem;
using DanfeGenerator.FastReport.NFeSimplificada;
using DanfeGenerator.FastReport.NFeVarejo;
using DanfeGenerator.Interfaces;
using DanfeGenerator.Models;

namespace DanfeGenerator.FastReport
{
    /// <summary>The layout that prints each document type.</summary>
    public class DanfeGeneratorFactory : IDanfeFactory
    {
        /// <summary>
        /// The 56 mm NFC-e and retail types get the same object as the 80 mm ones, since no width
        /// is passed. Any value without an arm here throws DanfeGeneratorException naming the type.
        /// </summary>
        public IDanfe Create(DanfeType danfeType) => danfeType switch
        {
            DanfeType.NFCeDanfe or DanfeType.NFCeDanfe56mm or DanfeType.NFeVarejo or DanfeType.NFeVarejo56mm => new NfeVarejoDanfe(Formato.Normal),
            DanfeType.NFCeDanfeEcologica or DanfeType.NFeVarejoEcologica => new NfeVarejoDanfe(Formato.Resumido),
            DanfeType.NFeDanfe => new NfeDanfe(),
            DanfeType.NFeDanfeSimplificado => new NfeSimplificadaDanfe(),
            DanfeType.NFeEtiqueta => new NfeEtiquetaDanfe(),
            DanfeType.NFeEtiquetaSC => new NfeDanfeEtiquetaSC(),
            DanfeType.NFePaisagem => new NfePaisagemDanfe(),
            DanfeType.CFeDanfe or DanfeType.CFeDanfeCanc => new CfeDanfe(),
            DanfeType.CFeDanfe56mm or DanfeType.CFeDanfeCanc56mm => new Cfe56MmDanfe(),
            _ => throw new DanfeGeneratorException($"Não há layout de Danfe para o tipo {danfeType}.")
        };
    }
}
