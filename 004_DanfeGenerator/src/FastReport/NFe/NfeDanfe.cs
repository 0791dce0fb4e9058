/*
 * Builds the NF-e DANFE as exported bytes. GerarDanfe hands off to GerarDanfeNF, which turns the
 * XML and logo from DadosDanfe into a DanfeDataSet and passes it to GerarBytes with fixed via and
 * format values. GerarBytes builds a DanfeNfeReport, registers a second data set read from the
 * XML, and applies the receipt-stub customization before preparing and exporting. That
 * customization only toggles the visibility of the recipient-name and note-value fields and, in
 * some cases, resizes the issuer-name box.
 */
using System;
using DanfeGenerator.Extensions;
using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport;
using FastReport.Export;

namespace DanfeGenerator.FastReport.NFe
{
    public class NfeDanfe : DanfeBase
    {
        /// <summary>
        /// The three steps are independent: each one reads the same enum value and decides only its
        /// own fields.
        /// </summary>
        private static void CustomizaCanhoto(CustomizacaoCanhoto customizacao, DanfeNfeReport danfe)
        {
            AplicarLarguraNomeEmitente(customizacao, danfe);
            ExibirValorNota(customizacao, danfe);
            ExibirNomeDestinatario(customizacao, danfe);
        }

        private static void ExibirNomeDestinatario(CustomizacaoCanhoto customizacao, DanfeNfeReport danfe)
        {
            // Only Destinatario or Todas shows the three recipient-name controls; any other value
            // hides all of them.
            var exibirNomeDestinatario = customizacao == CustomizacaoCanhoto.Destinatario ||
                                        customizacao == CustomizacaoCanhoto.Todas;
            danfe.CtDestName.Visible = exibirNomeDestinatario;
            danfe.TxDestName.Visible = exibirNomeDestinatario;
            danfe.TxVlrDestName.Visible = exibirNomeDestinatario;
        }

        private static void ExibirValorNota(CustomizacaoCanhoto customizacao, DanfeNfeReport danfe)
        {
            // Only ValorNota or Todas shows the note-value controls, so their visibility is set on
            // every call rather than left as designed.
            var exibirValorNota = customizacao == CustomizacaoCanhoto.ValorNota ||
                                  customizacao == CustomizacaoCanhoto.Todas;
            danfe.CtVlrDoc.Visible = exibirValorNota;
            danfe.TxValorNota.Visible = exibirValorNota;
            danfe.TxVlrTotalNota.Visible = exibirValorNota;
        }

        /// <summary>
        /// The width is changed exactly when ExibirValorNota hides the value block, setting the
        /// issuer-name box to the width of lblRecebProdTitle; otherwise the designed width stays.
        /// </summary>
        private static void AplicarLarguraNomeEmitente(CustomizacaoCanhoto customizacao, DanfeNfeReport danfe)
        {
            if (!customizacao.Equals(CustomizacaoCanhoto.Todas) && !customizacao.Equals(CustomizacaoCanhoto.ValorNota))
            {
                danfe.txtRecebNomeEmit.Width = danfe.lblRecebProdTitle.Width;
            }
        }

        private byte[] GerarDanfeNF(DadosDanfe dadosDanfe)
        {
            var dataSet = new DanfeGenerator().GenerateDanfe(dadosDanfe.Xml, dadosDanfe.LogoBinary);
            // The via and format arguments passed here are not read by this class's GerarBytes.
            return GerarBytes(dataSet, dadosDanfe, Via.Consumidor, Formato.Normal);
        }

        protected override void CustomizeReport(CustomizacaoDanfe customizacao, Report report)
        {
            // Both casts are unchecked: a Canhoto value outside the enum passes through, but a
            // report that is not a DanfeNfeReport throws InvalidCastException.
            CustomizaCanhoto((CustomizacaoCanhoto)customizacao.Canhoto, (DanfeNfeReport)report);
        }

        protected override byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato)
        {
            var danfe = new DanfeNfeReport(dataSet, dadosDanfe);
            // Registers a second source, parsed from the raw XML under the name "DANFeNFe", next
            // to the DanfeDataSet given to the constructor.
            danfe.RegisterData(GetDanfeDataSet(dadosDanfe.Xml, "DANFeNFe"));
            // Customization runs before Prepare so the prepared pages are built with the adjusted
            // visibility and widths.
            CustomizeReport(dadosDanfe.Customizacao, danfe);
            danfe.Prepare();
            return DanfeExport.Export(dadosDanfe, danfe, 320, 15, 320);
        }

        protected override byte[] GerarDanfe(DadosDanfe dadosDanfe) => GerarDanfeNF(dadosDanfe);
    }
}
