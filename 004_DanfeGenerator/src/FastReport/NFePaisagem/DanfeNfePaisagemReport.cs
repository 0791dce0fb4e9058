/*
 * Fills a landscape DANFE FastReport template from a DanfeDataSet by writing values into named
 * report parameters from handlers the report fires while it prints. The constructor splits the
 * complementary-information text into fixed-size chunks and subscribes the handlers. Each page
 * start looks up every parameter again by name. The header, division band, item table and footer
 * handlers then write emitter, recipient, billing, tax, transport, item and service values into
 * those parameters. The header and footer share a counter, a flag and an index that decide which
 * chunk of complementary text each footer shows, so the text spreads over successive pages instead
 * of repeating.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DanfeGenerator.Extensions;
using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport;
using FastReport.Data;
using FastRptData = FastReport.Data;

namespace DanfeGenerator.FastReport.NFePaisagem
{
    /// <summary>
    /// Relies on its base report class for the page, bands and objects (NFePaisagem, Header,
    /// DivisaoI, Table1, DataFooter1, imgLogo) that the constructor hooks.
    /// </summary>
    public class DanfeNfePaisagemReport : global::FastReport.DanfeNfePaisagem
    {
        /// <summary>
        /// Maximum characters per chunk of complementary information; each footer shows at most one
        /// chunk. For example, 2000 characters yield chunks of 879, 879 and 242.
        /// </summary>
        private const int QUANTIDADE_CARACTERES_CAIXA_TEXTO_INFORMACOES_COMPLEMENTARES = 879;
        /// <summary>
        /// Footer-event count at which a chunk may be published even if no header has printed since
        /// the previous footer; it is compared for exact equality, so it matches on one event only.
        /// </summary>
        private const int QUANTIDADE_METODOS_INICIALIZADOS_ANTES_DO_RODAPE = 4;

        private readonly DadosDanfe _dadosDanfe;
        private readonly DanfeDataSet _danfeDataSet;
        /// <summary>
        /// Starts empty so the count checks in the footer logic still work when the data set has no
        /// infAd row or its text is blank.
        /// </summary>
        private readonly List<string> _infoComplementares = new List<string>();
        /// <summary>
        /// Parameter handles stay null until InitializeParameters runs at page start. The handlers
        /// dereference them with the null-forgiving operator, which only silences the compiler, so
        /// a handle that is still null throws on assignment.
        /// </summary>
        private FastRptData.Parameter? _p_AliqIcmsProd;
        private FastRptData.Parameter? _p_AliqIpiProd;
        private FastRptData.Parameter? _p_BairroDest;
        private FastRptData.Parameter? _p_Barcode;
        private FastRptData.Parameter? _p_BaseICMS;
        private FastRptData.Parameter? _p_CalcIcmsProd;
        private FastRptData.Parameter? _p_CalcIssqn;
        private FastRptData.Parameter? _p_CepDest;
        private FastRptData.Parameter? _p_CfopProd;
        private FastRptData.Parameter? _p_Chave;
        private FastRptData.Parameter? _p_CnpjDest;
        private FastRptData.Parameter? _p_CnpjEmit;
        private FastRptData.Parameter? _p_CnpjTransp;
        private FastRptData.Parameter? _p_CodAntt;
        private FastRptData.Parameter? _p_CodProd;
        private FastRptData.Parameter? _p_CstProd;
        private FastRptData.Parameter? _p_DescProd;
        private FastRptData.Parameter? _p_DtEmis;
        private FastRptData.Parameter? _p_DtEntrSaid;
        private FastRptData.Parameter? _p_DtVencDupl;
        private FastRptData.Parameter? _p_DtVencDupl2;
        private FastRptData.Parameter? _p_DtVencDupl3;
        private FastRptData.Parameter? _p_DtVencDupl4;
        private FastRptData.Parameter? _p_EnderDest;
        private FastRptData.Parameter? _p_EnderEmit;
        private FastRptData.Parameter? _p_EnderTransp;
        private FastRptData.Parameter? _p_EspecieTransp;
        private FastRptData.Parameter? _p_FoneDest;
        private FastRptData.Parameter? _p_FoneEmit;
        private FastRptData.Parameter? _p_HoraSaida;
        private FastRptData.Parameter? _p_IcmsST;
        private FastRptData.Parameter? _p_IE;
        private FastRptData.Parameter? _p_IEDest;
        private FastRptData.Parameter? _p_IETransp;
        private FastRptData.Parameter? _p_IETrib;
        private FastRptData.Parameter? _p_InfoCompl;
        private FastRptData.Parameter? _p_InscMun;
        private FastRptData.Parameter? _p_MarcaVeic;
        private FastRptData.Parameter? _p_MunicipioDest;
        private FastRptData.Parameter? _p_MunTransp;
        private FastRptData.Parameter? _p_NatOp;
        private FastRptData.Parameter? _p_NcmProd;
        private FastRptData.Parameter? _p_nNF;
        private FastRptData.Parameter? _p_NomeDest;
        private FastRptData.Parameter? _p_NomeEmit;
        private FastRptData.Parameter? _p_NomeTransp;
        private FastRptData.Parameter? _p_NumDupl;
        private FastRptData.Parameter? _p_NumDupl2;
        private FastRptData.Parameter? _p_NumDupl3;
        private FastRptData.Parameter? _p_NumDupl4;
        private FastRptData.Parameter? _p_NumFatura;
        private FastRptData.Parameter? _p_NumVeic;
        private FastRptData.Parameter? _p_OutrasDesp;
        private FastRptData.Parameter? _p_PesoBruto;
        private FastRptData.Parameter? _p_PesoLiq;
        private FastRptData.Parameter? _p_PlacaVeic;
        private FastRptData.Parameter? _p_ProtAut;
        private FastRptData.Parameter? _p_QtdProd;
        private FastRptData.Parameter? _p_QtdTransp;
        private FastRptData.Parameter? _p_ReservFisco;
        private FastRptData.Parameter? _p_SerieNF;
        private FastRptData.Parameter? _p_TipoFrete;
        private FastRptData.Parameter? _p_TipoNF;
        private FastRptData.Parameter? _p_UFDest;
        private FastRptData.Parameter? _p_UFTransp;
        private FastRptData.Parameter? _p_UfVeiculo;
        private FastRptData.Parameter? _p_UnProd;
        private FastRptData.Parameter? _p_VlrAproxTrib;
        private FastRptData.Parameter? _p_VlrDescImp;
        private FastRptData.Parameter? _p_VlrDesconto;
        private FastRptData.Parameter? _p_VlrDup;
        private FastRptData.Parameter? _p_VlrDup2;
        private FastRptData.Parameter? _p_VlrDup3;
        private FastRptData.Parameter? _p_VlrDup4;
        private FastRptData.Parameter? _p_VlrFatura;
        private FastRptData.Parameter? _p_VlrFrete;
        private FastRptData.Parameter? _p_VlrICMS;
        private FastRptData.Parameter? _p_VlrIcmsProd;
        private FastRptData.Parameter? _p_VlrIcmsSubs;
        private FastRptData.Parameter? _p_VlrIpiProd;
        private FastRptData.Parameter? _p_VlrIssqn;
        private FastRptData.Parameter? _p_VlrLiquido;
        private FastRptData.Parameter? _p_VlrSeguro;
        private FastRptData.Parameter? _p_VlrTotalNota;
        private FastRptData.Parameter? _p_VlrTotIPI;
        private FastRptData.Parameter? _p_VlrTotProd;
        private FastRptData.Parameter? _p_VlrTotProdImp;
        private FastRptData.Parameter? _p_VlrTotServ;
        private FastRptData.Parameter? _p_VlrUnitProd;
        /// <summary>
        /// Set by a header that prints after at least one footer, which marks a new page; cleared
        /// whenever a chunk is published.
        /// </summary>
        private bool cabecalho_impresso;
        /// <summary>
        /// Index of the next complementary-information chunk to publish; it only ever increases.
        /// </summary>
        private int index_informacao_complementar;
        /// <summary>
        /// Counts footer BeforePrint events; the header uses it to tell the first page from later
        /// ones, and the chunk logic compares it with the constant.
        /// </summary>
        private int metodos_inicializados;

        public DanfeNfePaisagemReport(DanfeDataSet danfeDataSet, DadosDanfe dadosDanfe)
        {
            // Sets the default culture for every thread in the application domain that has not set
            // its own, so value formatting during rendering follows GetCultureInfo.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfoExtensions.GetCultureInfo();
            _danfeDataSet = danfeDataSet;
            _dadosDanfe = dadosDanfe;

            // Only the first infAd row is used; its infCpl text is chunked once here and consumed
            // by the footer across pages.
            if (_danfeDataSet.infAd.Count != 0)
            {
                _infoComplementares = QuebrarTextoEmPartes(_danfeDataSet.infAd[0].infCpl, QUANTIDADE_CARACTERES_CAIXA_TEXTO_INFORMACOES_COMPLEMENTARES);
            }

            // Parameters are bound at each page start, so this subscription must be in place
            // before any handler writes parameter values.
            NFePaisagem.StartPage += NFePaisagem_StartPage;

            Header.BeforePrint += DataHeader_BeforePrint;
            DivisaoI.BeforePrint += DivisaoI_BeforePrint;
            Table1.ManualBuild += Table1_ManualBuild;
            DataFooter1.BeforePrint += DataFooter_BeforePrint;
            imgLogo.BeforePrint += ImgLogo_BeforePrint;
        }

        /// <summary>
        /// Cuts the text into consecutive fixed-length slices from the start, ignoring word
        /// boundaries, and trims each slice, so a chunk can be shorter than the limit. Null, empty
        /// or whitespace input returns an empty list. Example with a limit of 879 and 1000
        /// characters: i=0 takes 879 characters, then i=879 would run past the end, so the tail
        /// branch takes the remaining 121.
        /// </summary>
        private static List<string> QuebrarTextoEmPartes(string texto, int tamanhoMaximoParte)
        {
            var partesInformacoesComplementares = new List<string>();

            if (string.IsNullOrWhiteSpace(texto))
            {
                return partesInformacoesComplementares;
            }

            for (int i = 0; i < texto.Length; i += tamanhoMaximoParte)
            {
                // The final slice would run past the end, so it takes only what remains; when the
                // length is an exact multiple of the limit this branch never runs.
                if ((i + tamanhoMaximoParte) > texto.Length)
                {
                    partesInformacoesComplementares.Add(texto.Substring(i, (texto.Length - i)).Trim());
                    continue;
                }

                partesInformacoesComplementares.Add(texto.Substring(i, tamanhoMaximoParte).Trim());
            }

            return partesInformacoesComplementares;
        }

        /// <summary>
        /// Runs before each footer print. It counts the event, blanks a finished text, fills the
        /// fiscal reserve and the next complementary chunk, and then fills the ISSQN block. The
        /// blanking happens only once every chunk has been used, and in that case no new chunk can
        /// be published, so the blank stands.
        /// </summary>
        private void DataFooter_BeforePrint(object sender, EventArgs e)
        {
            metodos_inicializados++;

            ImpedirRegistrosDuplicados();

            // Without an infAd row, neither the fiscal reserve nor the complementary text is
            // written here.
            if (_danfeDataSet.infAd.Count != 0)
            {
                _p_ReservFisco!.Value = _danfeDataSet.infAd[0].infAdFisco;
                ImprimeInformacoesComplementares();
            }

            ImprimeCalcIssqn();
        }

        /// <summary>
        /// Fills the emitter and note identification fields before each header print. The first
        /// header comes before any footer, so the counter is still zero and the flag stays false. A
        /// header after a footer marks a new page and allows the next footer to publish another
        /// chunk.
        /// </summary>
        private void DataHeader_BeforePrint(object sender, EventArgs e)
        {
            if (metodos_inicializados > 0)
            {
                cabecalho_impresso = true;
            }

            // Reads emit[0] and NFe[0] without count checks, so both tables must hold a row.
            // Builds "xLgr, nro xCpl", appends district and CEP only when present, then always
            // municipality and state. For example: "Rua A, 10 Sala 2 - Centro - 01000-000 - Sao
            // Paulo - SP". An empty xCpl leaves a double space before the first dash.
            string enderecoCompleto = $"{_danfeDataSet.emit[0].xLgr}, {_danfeDataSet.emit[0].nro} {_danfeDataSet.emit[0].xCpl}";

            if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].xBairro))
            {
                enderecoCompleto += " - " + _danfeDataSet.emit[0].xBairro;
            }

            if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].CEP))
            {
                enderecoCompleto += " - " + _danfeDataSet.emit[0].CEP;
            }

            enderecoCompleto = enderecoCompleto + " - " + _danfeDataSet.emit[0].xMun
                                                + " - " + _danfeDataSet.emit[0].UF;

            _p_NomeEmit!.Value = _danfeDataSet.emit[0].xNome.ToUpper();
            _p_EnderEmit!.Value = enderecoCompleto.ToUpper();

            // Without a phone the parameter is not written, so it keeps whatever value it already
            // had.
            if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].fone))
            {
                _p_FoneEmit!.Value = "FONE/FAX: " + _danfeDataSet.emit[0].fone;
            }

            _p_TipoNF!.Value = _danfeDataSet.NFe[0].tpNF;
            _p_nNF!.Value = "Nº " + _danfeDataSet.NFe[0].nNF;
            _p_SerieNF!.Value = "Série " + _danfeDataSet.NFe[0].serie;
            // The access key is written twice with its spaces removed: once for the barcode and
            // once for the printed key.
            _p_Barcode!.Value = _danfeDataSet.NFe[0].chave.Replace(" ", "");
            _p_Chave!.Value = _danfeDataSet.NFe[0].chave.Replace(" ", "");
            _p_NatOp!.Value = _danfeDataSet.NFe[0].natOp;
            // Protocol number followed by the receipt timestamp as formatted by
            // FormatToDateTimeString.
            _p_ProtAut!.Value = _danfeDataSet.NFe[0].nProt + " " + _danfeDataSet.NFe[0].dhRecbto.FormatToDateTimeString();
            _p_IE!.Value = _danfeDataSet.emit[0].IE;
            _p_IETrib!.Value = _danfeDataSet.emit[0].IEST;
            _p_CnpjEmit!.Value = _danfeDataSet.emit[0].CNPJ;
        }

        /// <summary>
        /// Fills the recipient, billing, tax-total and transport groups before the division band
        /// prints. Each group skips its parameters when its table is empty, except the emission and
        /// exit dates.
        /// </summary>
        private void DivisaoI_BeforePrint(object sender, EventArgs e)
        {
            SetDestDroup();
            SetDupFatGroup();
            SetCalcImpGroup();
            SetVolTranspGroup();
        }

        private void ImgLogo_BeforePrint(object sender, EventArgs e)
        {
            UtilDanfeGenerator.SetBitmap(_dadosDanfe, imgLogo);
        }

        /// <summary>
        /// Once every chunk has been published and a header has printed since, blanks the text so
        /// later pages do not repeat the last chunk. With an empty chunk list the index check is
        /// already true, so the text is blanked on any page whose header follows a footer.
        /// </summary>
        private void ImpedirRegistrosDuplicados()
        {
            if (index_informacao_complementar >= _infoComplementares.Count && cabecalho_impresso)
            {
                _p_InfoCompl!.Value = string.Empty;
            }
        }

        /// <summary>
        /// ISSQN totals come from the first ISSQN row and are written only when one exists; the
        /// municipal registration is always taken from emit[0].
        /// </summary>
        private void ImprimeCalcIssqn()
        {
            if (_danfeDataSet.ISSQN.Count != 0)
            {
                _p_VlrTotServ!.Value = _danfeDataSet.ISSQN[0].vServ;
                _p_CalcIssqn!.Value = _danfeDataSet.ISSQN[0].vBC;
                _p_VlrIssqn!.Value = _danfeDataSet.ISSQN[0].vISS;
            }

            _p_InscMun!.Value = _danfeDataSet.emit[0].IM;
        }

        /// <summary>
        /// Publishes the next chunk and advances the index when chunks remain and either the footer
        /// count is exactly the constant or a header has printed since the last publish. Because
        /// &amp;&amp; binds tighter than ||, the two groups are alternatives. With three chunks,
        /// each qualifying footer publishes chunks 0, 1 and 2 in turn; once the index reaches 3,
        /// nothing more is published. Clearing the flag stops a second footer event on the same
        /// page from advancing again.
        /// </summary>
        private void ImprimeInformacoesComplementares()
        {
            if (_infoComplementares.Count != 0 && index_informacao_complementar < _infoComplementares.Count && QUANTIDADE_METODOS_INICIALIZADOS_ANTES_DO_RODAPE == metodos_inicializados ||
                (_infoComplementares.Count != 0 && index_informacao_complementar < _infoComplementares.Count && cabecalho_impresso))
            {
                _p_InfoCompl!.Value = _infoComplementares[index_informacao_complementar];
                index_informacao_complementar++;
                cabecalho_impresso = false;
            }
        }

        /// <summary>
        /// Looks up each report parameter by its template name and caches the handle. Fields are
        /// paired with names by string, so renaming a parameter in the template means changing the
        /// matching string here.
        /// </summary>
        private void InitializeParameters()
        {
            _p_NomeEmit = Report.GetParameterByName("p_NomeEmit");
            _p_EnderEmit = Report.GetParameterByName("p_EnderEmit");
            _p_FoneEmit = Report.GetParameterByName("p_FoneEmit");
            _p_TipoNF = Report.GetParameterByName("p_TipoNF");
            _p_nNF = Report.GetParameterByName("p_nNF");
            _p_SerieNF = Report.GetParameterByName("p_SerieNF");
            _p_Chave = Report.GetParameterByName("p_Chave");
            _p_Barcode = Report.GetParameterByName("p_Barcode");
            _p_NatOp = Report.GetParameterByName("p_NatOp");
            _p_ProtAut = Report.GetParameterByName("p_ProtAut");
            _p_IE = Report.GetParameterByName("p_IE");
            _p_IETrib = Report.GetParameterByName("p_IETrib");
            _p_CnpjEmit = Report.GetParameterByName("p_CnpjEmit");

            _p_NomeDest = Report.GetParameterByName("p_NomeDest");
            _p_CnpjDest = Report.GetParameterByName("p_CnpjDest");
            _p_DtEmis = Report.GetParameterByName("p_DtEmis");
            _p_EnderDest = Report.GetParameterByName("p_EnderDest");
            _p_DtEntrSaid = Report.GetParameterByName("p_DtEntrSaid");
            _p_BairroDest = Report.GetParameterByName("p_BairroDest");
            _p_CepDest = Report.GetParameterByName("p_CepDest");
            _p_HoraSaida = Report.GetParameterByName("p_HoraSaida");
            _p_MunicipioDest = Report.GetParameterByName("p_MunicipioDest");
            _p_FoneDest = Report.GetParameterByName("p_FoneDest");
            _p_UFDest = Report.GetParameterByName("p_UFDest");
            _p_IEDest = Report.GetParameterByName("p_IEDest");

            // Invoice summary, plus four fixed slots of number, due date and value for
            // installments.
            _p_NumFatura = Report.GetParameterByName("p_NumFatura");
            _p_VlrFatura = Report.GetParameterByName("p_VlrFatura");
            _p_VlrDesconto = Report.GetParameterByName("p_VlrDesconto");
            _p_VlrLiquido = Report.GetParameterByName("p_VlrLiquido");
            _p_NumDupl = Report.GetParameterByName("p_NumDupl");
            _p_DtVencDupl = Report.GetParameterByName("p_DtVencDupl");
            _p_VlrDup = Report.GetParameterByName("p_VlrDup");
            _p_NumDupl2 = Report.GetParameterByName("p_NumDupl2");
            _p_DtVencDupl2 = Report.GetParameterByName("p_DtVencDupl2");
            _p_VlrDup2 = Report.GetParameterByName("p_VlrDupl2");
            _p_NumDupl3 = Report.GetParameterByName("p_NumDupl3");
            _p_DtVencDupl3 = Report.GetParameterByName("p_DtVencDupl3");
            _p_VlrDup3 = Report.GetParameterByName("p_VlrDupl3");
            _p_NumDupl4 = Report.GetParameterByName("p_NumDupl4");
            _p_DtVencDupl4 = Report.GetParameterByName("p_DtVencDupl4");
            _p_VlrDup4 = Report.GetParameterByName("p_VlrDupl4");

            _p_BaseICMS = Report.GetParameterByName("p_BaseICMS");
            _p_VlrICMS = Report.GetParameterByName("p_VlrICMS");
            _p_IcmsST = Report.GetParameterByName("p_IcmsST");
            _p_VlrIcmsSubs = Report.GetParameterByName("p_VlrIcmsSubs");
            _p_VlrTotProdImp = Report.GetParameterByName("p_VlrTotProdImp");
            _p_VlrFrete = Report.GetParameterByName("p_VlrFrete");
            _p_VlrSeguro = Report.GetParameterByName("p_VlrSeguro");
            _p_VlrDescImp = Report.GetParameterByName("p_VlrDescImp");
            _p_OutrasDesp = Report.GetParameterByName("p_OutrasDesp");
            _p_VlrTotIPI = Report.GetParameterByName("p_VlrTotIPI");
            _p_VlrAproxTrib = Report.GetParameterByName("p_VlrAproxTrib");
            _p_VlrTotalNota = Report.GetParameterByName("p_VlrTotalNota");

            _p_TipoFrete = Report.GetParameterByName("p_TipoFrete");
            _p_CodAntt = Report.GetParameterByName("p_CodAntt");
            _p_PlacaVeic = Report.GetParameterByName("p_PlacaVeic");
            _p_UFTransp = Report.GetParameterByName("p_UFTransp");
            _p_CnpjTransp = Report.GetParameterByName("p_CnpjTransp");
            _p_EnderTransp = Report.GetParameterByName("p_EnderTransp");
            _p_MunTransp = Report.GetParameterByName("p_MunTransp");
            _p_UfVeiculo = Report.GetParameterByName("p_UfVeiculo");
            _p_IETransp = Report.GetParameterByName("p_IETransp");
            _p_QtdTransp = Report.GetParameterByName("p_QtdTransp");
            _p_EspecieTransp = Report.GetParameterByName("p_EspecieTransp");
            _p_MarcaVeic = Report.GetParameterByName("p_MarcaVeic");
            _p_NumVeic = Report.GetParameterByName("p_NumVeic");
            _p_PesoBruto = Report.GetParameterByName("p_PesoBruto");
            _p_PesoLiq = Report.GetParameterByName("p_PesoLiq");

            _p_CodProd = Report.GetParameterByName("p_CodProd");
            _p_DescProd = Report.GetParameterByName("p_DescProd");
            _p_NcmProd = Report.GetParameterByName("p_NcmProd");
            _p_CstProd = Report.GetParameterByName("p_CstProd");
            _p_CfopProd = Report.GetParameterByName("p_CfopProd");
            _p_UnProd = Report.GetParameterByName("p_UnProd");
            _p_QtdProd = Report.GetParameterByName("p_QtdProd");
            _p_VlrUnitProd = Report.GetParameterByName("p_VlrUnitProd");
            _p_VlrTotProd = Report.GetParameterByName("p_VlrTotProd");
            _p_CalcIcmsProd = Report.GetParameterByName("p_CalcIcmsProd");
            _p_VlrIcmsProd = Report.GetParameterByName("p_VlrIcmsProd");
            _p_VlrIpiProd = Report.GetParameterByName("p_VlrIpiProd");
            _p_AliqIcmsProd = Report.GetParameterByName("p_AliqIcmsProd");
            _p_AliqIpiProd = Report.GetParameterByName("p_AliqIpiProd");

            _p_InscMun = Report.GetParameterByName("p_InscMun");
            _p_VlrTotServ = Report.GetParameterByName("p_VlrTotServ");
            _p_CalcIssqn = Report.GetParameterByName("p_CalcIssqn");
            _p_VlrIssqn = Report.GetParameterByName("p_VlrIssqn");

            _p_InfoCompl = Report.GetParameterByName("p_InfoCompl");
            _p_ReservFisco = Report.GetParameterByName("p_ReservFisco");

            _p_NomeTransp = Report.GetParameterByName("p_NomeTransp");
        }

        /// <summary>
        /// Rebinding at every page start means the handlers on that page use freshly looked-up
        /// handles.
        /// </summary>
        private void NFePaisagem_StartPage(object sender, EventArgs e)
        {
            InitializeParameters();
        }

        /// <summary>
        /// Totals come from the first total row only; without one, every tax-total parameter is
        /// left untouched.
        /// </summary>
        private void SetCalcImpGroup()
        {
            if (_danfeDataSet.total.Count == 0)
            {
                return;
            }

            _p_BaseICMS!.Value = _danfeDataSet.total[0].vBC;
            _p_VlrICMS!.Value = _danfeDataSet.total[0].vICMS;
            _p_IcmsST!.Value = _danfeDataSet.total[0].vBCST;

            _p_VlrIcmsSubs!.Value = _danfeDataSet.total[0].vST;
            _p_VlrTotProdImp!.Value = _danfeDataSet.total[0].vProd;
            _p_VlrFrete!.Value = _danfeDataSet.total[0].vFrete;
            _p_VlrSeguro!.Value = _danfeDataSet.total[0].vSeg;

            _p_VlrDescImp!.Value = _danfeDataSet.total[0].vDesc;
            _p_OutrasDesp!.Value = _danfeDataSet.total[0].vOutro;
            _p_VlrTotIPI!.Value = _danfeDataSet.total[0].vIPI;
            _p_VlrAproxTrib!.Value = _danfeDataSet.total[0].vTotTrib;

            _p_VlrTotalNota!.Value = _danfeDataSet.total[0].vNF;
        }

        /// <summary>
        /// Emission date, exit date and exit time come from NFe[0] and are set even when there is
        /// no recipient row.
        /// </summary>
        private void SetDestDroup()
        {
            _p_DtEmis!.Value = _danfeDataSet.NFe[0].dEmi.FormatToDateTimeString();
            _p_DtEntrSaid!.Value = _danfeDataSet.NFe[0].dSaiEnt;
            _p_HoraSaida!.Value = _danfeDataSet.NFe[0].hSaiEnt;

            if (_danfeDataSet.dest.Count == 0)
            {
                return;
            }

            // Recipient street line in the form "xLgr, nro xCpl". District, CEP and municipality
            // go to separate parameters, unlike the emitter's single combined line.
            string enderDestinatario = $@"{_danfeDataSet.dest[0].xLgr}, {_danfeDataSet.dest[0].nro} {_danfeDataSet.dest[0].xCpl}";
            _p_NomeDest!.Value = _danfeDataSet.dest[0].xNome;
            // The recipient's CPF column feeds the parameter named for CNPJ.
            _p_CnpjDest!.Value = _danfeDataSet.dest[0].CPF;
            _p_EnderDest!.Value = enderDestinatario;
            _p_BairroDest!.Value = _danfeDataSet.dest[0].xBairro;
            _p_CepDest!.Value = _danfeDataSet.dest[0].CEP;
            _p_MunicipioDest!.Value = _danfeDataSet.dest[0].xMun;
            _p_FoneDest!.Value = _danfeDataSet.dest[0].fone;
            _p_UFDest!.Value = _danfeDataSet.dest[0].UF;
            _p_IEDest!.Value = _danfeDataSet.dest[0].IE;
        }

        /// <summary>
        /// Invoice summary comes from the first fat row when there is one, independently of the
        /// installment rows below.
        /// </summary>
        private void SetDupFatGroup()
        {
            if (_danfeDataSet.fat.Count != 0)
            {
                _p_NumFatura!.Value = _danfeDataSet.fat[0].nFat;
                _p_VlrFatura!.Value = _danfeDataSet.fat[0].vOrig;
                _p_VlrDesconto!.Value = _danfeDataSet.fat[0].vDesc;
                _p_VlrLiquido!.Value = _danfeDataSet.fat[0].vLiq;
            }

            if (_danfeDataSet.dup.Count == 0)
            {
                return;
            }

            // Each slot is filled only when its row exists and is not null; a null row leaves that
            // slot unwritten. Installments after the fourth are not shown. For example, with two
            // rows, slots 1 and 2 are filled and slots 3 and 4 are not written.
            if (_danfeDataSet.dup.Count > 0 && _danfeDataSet.dup[0] != null)
            {
                _p_NumDupl!.Value = _danfeDataSet.dup[0].nDup;
                _p_DtVencDupl!.Value = _danfeDataSet.dup[0].dVenc;
                _p_VlrDup!.Value = _danfeDataSet.dup[0].vDup;
            }

            if (_danfeDataSet.dup.Count > 1 && _danfeDataSet.dup[1] != null)
            {
                _p_NumDupl2!.Value = _danfeDataSet.dup[1].nDup;
                _p_DtVencDupl2!.Value = _danfeDataSet.dup[1].dVenc;
                _p_VlrDup2!.Value = _danfeDataSet.dup[1].vDup;
            }

            if (_danfeDataSet.dup.Count > 2 && _danfeDataSet.dup[2] != null)
            {
                _p_NumDupl3!.Value = _danfeDataSet.dup[2].nDup;
                _p_DtVencDupl3!.Value = _danfeDataSet.dup[2].dVenc;
                _p_VlrDup3!.Value = _danfeDataSet.dup[2].vDup;
            }

            if (_danfeDataSet.dup.Count > 3 && _danfeDataSet.dup[3] != null)
            {
                _p_NumDupl4!.Value = _danfeDataSet.dup[3].nDup;
                _p_DtVencDupl4!.Value = _danfeDataSet.dup[3].dVenc;
                _p_VlrDup4!.Value = _danfeDataSet.dup[3].vDup;
            }
        }

        /// <summary>
        /// Carrier data comes from the first transp row and volume data from the first vol row;
        /// each is optional on its own.
        /// </summary>
        private void SetVolTranspGroup()
        {
            if (_danfeDataSet.transp.Count != 0)
            {
                _p_NomeTransp!.Value = _danfeDataSet.transp[0].xNome;
                _p_TipoFrete!.Value = _danfeDataSet.transp[0].modFrete;
                _p_PlacaVeic!.Value = _danfeDataSet.transp[0].veiPlaca;
                _p_UfVeiculo!.Value = _danfeDataSet.transp[0].veiUF;
                _p_CodAntt!.Value = _danfeDataSet.transp[0].veiRNTC;
                _p_EnderTransp!.Value = _danfeDataSet.transp[0].xEnder;
                _p_MunTransp!.Value = _danfeDataSet.transp[0].xMun;
                _p_UFTransp!.Value = _danfeDataSet.transp[0].UF;
                _p_IETransp!.Value = _danfeDataSet.transp[0].IE;
                _p_CnpjTransp!.Value = _danfeDataSet.transp[0].documento;
            }

            if (_danfeDataSet.vol.Count != 0)
            {
                _p_QtdTransp!.Value = _danfeDataSet.vol[0].qVol;
                _p_EspecieTransp!.Value = _danfeDataSet.vol[0].esp;
                _p_MarcaVeic!.Value = _danfeDataSet.vol[0].marca;
                _p_PesoBruto!.Value = _danfeDataSet.vol[0].pesoB;
                _p_PesoLiq!.Value = _danfeDataSet.vol[0].pesoL;
                // The volume number nVol is written to p_NumVeic.
                _p_NumVeic!.Value = _danfeDataSet.vol[0].nVol;
            }
        }

        /// <summary>
        /// Builds the item table by hand: row 0 prints once as the heading, then for each product
        /// every item parameter is set before row 1 is printed, so each printed row carries that
        /// product's values. With no products, only the heading row is printed.
        /// </summary>
        private void Table1_ManualBuild(object sender, EventArgs e)
        {
            Table1.PrintRow(0);
            Table1.PrintColumns();

            for (int i = 0; i < _danfeDataSet.prod.Count; i++)
            {
                _p_CodProd!.Value = _danfeDataSet.prod[i].cProd;
                _p_DescProd!.Value = _danfeDataSet.prod[i].xProd;
                _p_NcmProd!.Value = _danfeDataSet.prod[i].NCM;
                _p_CstProd!.Value = _danfeDataSet.prod[i].CST;
                _p_CfopProd!.Value = _danfeDataSet.prod[i].CFOP;
                _p_UnProd!.Value = _danfeDataSet.prod[i].uTrib;
                _p_QtdProd!.Value = _danfeDataSet.prod[i].qTrib;
                _p_VlrUnitProd!.Value = _danfeDataSet.prod[i].vUnit;
                _p_VlrTotProd!.Value = _danfeDataSet.prod[i].vTotal;
                _p_CalcIcmsProd!.Value = _danfeDataSet.prod[i].vBC;
                _p_VlrIcmsProd!.Value = _danfeDataSet.prod[i].vICMS;
                _p_VlrIpiProd!.Value = _danfeDataSet.prod[i].vIPI;
                _p_AliqIcmsProd!.Value = _danfeDataSet.prod[i].pICMS;
                _p_AliqIpiProd!.Value = _danfeDataSet.prod[i].pIPI;

                Table1.PrintRow(1);
                Table1.PrintColumns();
            }
        }
    }
}
