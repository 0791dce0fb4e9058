/*
 * Fills a FastReport DANFE layout for an NF-e from a typed DanfeDataSet and a DadosDanfe settings
 * object. The constructor hooks the report events. At each page start the named report parameters
 * are looked up again. The band BeforePrint handlers then copy dataset values, mostly from row 0
 * of each table, into those parameters and show, hide or move layout objects. The product and
 * duplicate tables are built by hand, printing one row per record, and the page header also builds
 * the FSDA barcode key. The footer and DivisaoVII split one additional-information text at the
 * same 840-character cut.
 */
using System;
using System.Globalization;
using System.Text;
using DanfeGenerator.Extensions;
using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport;
using FastReport.Data;

namespace DanfeGenerator.FastReport.NFe;

public class DanfeNfeReport : DanfeNfe
{
    /// <summary>
    /// Design-time positions, captured once in the constructor. Each is the original Top or header
    /// height minus the summed heights of the three receipt/nature title labels.
    /// PageHeader_BeforePrint uses them to shift the layout up on later pages.
    /// </summary>
    private readonly float _container10;
    private readonly float _container6;
    private readonly float _container8;
    /// <summary>
    /// Both sources are read only inside event handlers. Nearly every handler indexes row 0 of a
    /// dataset table directly, so the tables they touch need at least one row when that band
    /// prints.
    /// </summary>
    private readonly DadosDanfe _dadosDanfe;
    private readonly DanfeDataSet _danfeDataSet;
    private readonly float _pageHeaderHeight;

    /// <summary>
    /// Handles to the report's named parameters. They stay null until InitializeParameters runs
    /// from NFe_StartPage, so any handler that writes to them depends on StartPage having fired
    /// first.
    /// </summary>
    private Parameter _p_BairroEntr;
    private Parameter _p_Barcode2;
    private Parameter _p_BCICMSProd;
    private Parameter _p_BCISSQN;
    private Parameter _p_BCST;
    private Parameter _p_CepEmit;
    private Parameter _p_CEPEntr;
    private Parameter _p_CFOP;
    private Parameter _p_chaveNFe;
    private Parameter _p_CidadeUFEmit;
    private Parameter _p_CNPJEmit;
    private Parameter _p_CNPJEntr;
    private Parameter _p_CodProd;
    private Parameter _p_CST;
    private Parameter _p_DescProd;
    private Parameter _p_DestBairro;
    private Parameter _p_DestCEP;
    private Parameter _p_DestCNPJ;
    private Parameter _p_DestEndereco;
    private Parameter _p_DestFone;
    private Parameter _p_DestIE;
    private Parameter _p_DestMunicipio;
    private Parameter _p_DestNome;
    private Parameter _p_DestUF;
    private Parameter _p_Documento;
    private Parameter _p_DtEmi;
    private Parameter _p_DtEntSai;
    private Parameter _p_DtVenc;
    private Parameter _p_EndEmit;
    private Parameter _p_EnderEntr;
    private Parameter _p_FoneEntr;
    private Parameter _p_HrSaida;
    private Parameter _p_ICMSST;
    private Parameter _p_IEEmit;
    private Parameter _p_IEEntr;
    private Parameter _p_IESTEmit;
    private Parameter _p_IM;
    private Parameter _p_infAdProd;
    private Parameter _p_InfCompl;
    private Parameter _p_InfComplAdd;
    private Parameter _p_modFrete;
    private Parameter _p_MsgImpressao;
    private Parameter _p_MunEntr;
    private Parameter _p_natOper;
    private Parameter _p_NCM;
    private Parameter _p_nDup;
    private Parameter _p_NomeEmit;
    private Parameter _p_NomeEntr;
    private Parameter _p_NomeFant;
    private Parameter _p_NomeTransp;
    private Parameter _p_numNF;
    private Parameter _p_PercICMS;
    private Parameter _p_PercIPI;
    private Parameter _p_ProtAutorizacao;
    private Parameter _p_QtdeProd;
    private Parameter _p_serie;
    private Parameter _p_TelEmit;
    private Parameter _p_tipoNF;
    private Parameter _p_TotalISSQN;
    private Parameter _p_TranspEnder;
    private Parameter _p_TranspEsp;
    private Parameter _p_TranspIE;
    private Parameter _p_TranspMarca;
    private Parameter _p_TranspMun;
    private Parameter _p_TranspNumVol;
    private Parameter _p_TranspPesoBruto;
    private Parameter _p_TranspPesoLiq;
    private Parameter _p_TranspQtdVol;
    private Parameter _p_TranspUF;
    private Parameter _p_UFEntr;
    private Parameter _p_UnidadeProd;
    private Parameter _p_vDup;
    private Parameter _p_veicRNTC;
    private Parameter _p_veicUF;
    private Parameter _p_veiPlaca;
    private Parameter _p_VlrAproxTrib;
    private Parameter _p_VlrAproxTribProd;
    private Parameter _p_vlrBC;
    private Parameter _p_VlrDesconto;
    private Parameter _p_VlrFrete;
    private Parameter _p_vlrICMS;
    private Parameter _p_vlrICMSProd;
    private Parameter _p_VlrIPI;
    private Parameter _p_VlrISSQN;
    private Parameter _p_VlrOutro;
    private Parameter _p_VlrSeguro;
    private Parameter _p_VlrTotalIPI;
    private Parameter _p_VlrTotalNF;
    private Parameter _p_VlrTotalProd;
    private Parameter _p_VlrTotalUnidProd;
    private Parameter _p_VlrUnitario;

    public DanfeNfeReport(DanfeDataSet danfeDataSet, DadosDanfe dadosDanfe)
    {
        // O tipo double usa '.' como separador decimal, por isso a necessidade de definir datetime para usar a cultura em, por exemplo, exibir datetime formatado em dd/MM/yyyy
        // https://learn.microsoft.com/pt-br/dotnet/api/system.double.tostring?view=net-6.0
        CultureInfo.DefaultThreadCurrentCulture = CultureInfoExtensions.GetCultureInfo();

        _dadosDanfe = dadosDanfe;
        _danfeDataSet = danfeDataSet;

        // Each handler is attached once, here. Creating a second instance over the same report
        // objects would attach its handlers as well.
        NFe.StartPage += NFe_StartPage;
        PageHeader.BeforePrint += PageHeader_BeforePrint;
        DivisaoI.BeforePrint += DivisaoI_BeforePrint;
        DivisaoII.BeforePrint += DivisaoII_BeforePrint;
        DivisaoIII.BeforePrint += DivisaoIII_BeforePrint;
        DivisaoIV.BeforePrint += DivisaoIV_BeforePrint;
        DivisaoV.BeforePrint += DivisaoV_BeforePrint;
        DivisaoVII.BeforePrint += DivisaoVII_BeforePrint;
        PageFooter1.BeforePrint += PageFooter1_BeforePrint;
        Table2.ManualBuild += CriaTabelaDuplicatas;
        Table1.ManualBuild += Table1_ManualBuild;
        logoNFe.BeforePrint += LogoNFe_BeforePrint;

        // The three title labels are the ones PageHeader_BeforePrint hides after the first page.
        // Their combined height is the amount the header shrinks and the containers move up. For
        // example, with label heights of 10, 8 and 12 and a header of 300, _pageHeaderHeight
        // becomes 270.
        float sumDataHeaders = lblRecebProdTitle.Height + lblDataRecebTitle.Height + lblNatOpTitle.Height;
        _pageHeaderHeight = PageHeader.Height - sumDataHeaders;
        _container6 = Container6.Top - sumDataHeaders;
        _container8 = Container8.Top - sumDataHeaders;
        _container10 = Container10.Top - sumDataHeaders;
    }

    /// <summary>
    /// Returns true only for a count of zero. CriaTabelaDuplicatas then still prints a single row.
    /// </summary>
    private static bool ImprimirLinhaVazia(int quantidadeRegistros)
    {
        return quantidadeRegistros == 0;
    }

    /// <summary>
    /// ManualBuild handler for Table2. With no duplicates it prints row 0 once without assigning
    /// the duplicate parameters. Otherwise it sets nDup, dVenc and vDup for each record before
    /// printing row 0 again, so each printed copy shows the values current at that moment. Three
    /// duplicates give three printed rows.
    /// </summary>
    private void CriaTabelaDuplicatas(object sender, EventArgs e)
    {
        if (ImprimirLinhaVazia(_danfeDataSet.dup.Count))
        {
            Table2.PrintRow(0);
            Table2.PrintColumns();
            return;
        }

        for (var i = 0; i < _danfeDataSet.dup.Count; i++)
        {
            _p_nDup.Value = _danfeDataSet.dup[i].nDup;
            _p_DtVenc.Value = _danfeDataSet.dup[i].dVenc;
            _p_vDup.Value = _danfeDataSet.dup[i].vDup;

            Table2.PrintRow(0);
            Table2.PrintColumns();
        }
    }

    /// <summary>
    /// Fills the recipient block from row 0 of dest and NFe. The emission date goes through
    /// FormatToDateTimeString, while the exit/entry date and time are passed as stored. The address
    /// is built as "xLgr, nro xCpl"; when xCpl is empty it keeps a trailing space.
    /// </summary>
    private void DivisaoI_BeforePrint(object sender, EventArgs e)
    {
        _p_DestNome.Value = _danfeDataSet.dest[0].xNome;
        // The recipient document parameter is filled from the CPF column of dest.
        _p_DestCNPJ.Value = _danfeDataSet.dest[0].CPF;
        _p_DtEmi.Value = _danfeDataSet.NFe[0].dEmi.FormatToDateTimeString();
        _p_DestEndereco.Value = $"{_danfeDataSet.dest[0].xLgr}, {_danfeDataSet.dest[0].nro} {_danfeDataSet.dest[0].xCpl}";
        _p_DestBairro.Value = _danfeDataSet.dest[0].xBairro;
        _p_DestCEP.Value = _danfeDataSet.dest[0].CEP;
        _p_DtEntSai.Value = _danfeDataSet.NFe[0].dSaiEnt;
        _p_DestMunicipio.Value = _danfeDataSet.dest[0].xMun;
        _p_DestFone.Value = _danfeDataSet.dest[0].fone;
        _p_DestUF.Value = _danfeDataSet.dest[0].UF;
        _p_DestIE.Value = _danfeDataSet.dest[0].IE;
        _p_HrSaida.Value = _danfeDataSet.NFe[0].hSaiEnt;
    }

    /// <summary>
    /// The band is hidden first and shown again only by whichever generator finds data. Retirada
    /// runs second, so when both delivery and pickup data exist, its title and values overwrite
    /// those of the delivery.
    /// </summary>
    private void DivisaoII_BeforePrint(object sender, EventArgs e)
    {
        DivisaoII.Visible = false;
        GenerateDataEntrega();
        GenerateDataRetirada();
    }

    /// <summary>
    /// Shows the first duplicate in this band's parameters. With no duplicates the parameters keep
    /// whatever they held before.
    /// </summary>
    private void DivisaoIII_BeforePrint(object sender, EventArgs e)
    {
        if (_danfeDataSet.dup.Count > 0)
        {
            _p_nDup.Value = _danfeDataSet.dup[0].nDup;
            _p_DtVenc.Value = _danfeDataSet.dup[0].dVenc;
            _p_vDup.Value = _danfeDataSet.dup[0].vDup;
        }
    }

    /// <summary>
    /// Copies the invoice totals from row 0 of total as they are, with no formatting or parsing.
    /// </summary>
    private void DivisaoIV_BeforePrint(object sender, EventArgs e)
    {
        _p_vlrBC.Value = _danfeDataSet.total[0].vBC;
        _p_vlrICMS.Value = _danfeDataSet.total[0].vICMS;
        _p_BCST.Value = _danfeDataSet.total[0].vBCST;
        _p_ICMSST.Value = _danfeDataSet.total[0].vST;
        _p_VlrTotalProd.Value = _danfeDataSet.total[0].vProd;
        _p_VlrFrete.Value = _danfeDataSet.total[0].vFrete;
        _p_VlrSeguro.Value = _danfeDataSet.total[0].vSeg;
        _p_VlrDesconto.Value = _danfeDataSet.total[0].vDesc;
        _p_VlrOutro.Value = _danfeDataSet.total[0].vOutro;
        _p_VlrTotalIPI.Value = _danfeDataSet.total[0].vIPI;
        _p_VlrAproxTrib.Value = _danfeDataSet.total[0].vTotTrib;
        _p_VlrTotalNF.Value = _danfeDataSet.total[0].vNF;
    }

    /// <summary>
    /// Needs at least one row in both transp and vol. Only the first volume row is shown.
    /// </summary>
    private void DivisaoV_BeforePrint(object sender, EventArgs e)
    {
        _p_NomeTransp.Value = _danfeDataSet.transp[0].xNome;
        _p_modFrete.Value = _danfeDataSet.transp[0].modFrete;
        _p_veicRNTC.Value = _danfeDataSet.transp[0].veiRNTC;
        _p_veiPlaca.Value = _danfeDataSet.transp[0].veiPlaca;
        _p_veicUF.Value = _danfeDataSet.transp[0].veiUF;
        _p_Documento.Value = _danfeDataSet.transp[0].documento;
        _p_TranspEnder.Value = _danfeDataSet.transp[0].xEnder;
        _p_TranspMun.Value = _danfeDataSet.transp[0].xMun;
        _p_TranspUF.Value = _danfeDataSet.transp[0].UF;
        _p_TranspIE.Value = _danfeDataSet.transp[0].IE;
        _p_TranspQtdVol.Value = _danfeDataSet.vol[0].qVol;
        _p_TranspEsp.Value = _danfeDataSet.vol[0].esp;
        _p_TranspMarca.Value = _danfeDataSet.vol[0].marca;
        _p_TranspNumVol.Value = _danfeDataSet.vol[0].nVol;
        _p_TranspPesoBruto.Value = _danfeDataSet.vol[0].pesoB;
        _p_TranspPesoLiq.Value = _danfeDataSet.vol[0].pesoL;
    }

    /// <summary>
    /// Rebuilds the same text as PageFooter1_BeforePrint and shows only the part after the footer's
    /// cut. The cut is the last space in the first 840 characters. For a 1000-character text whose
    /// last space in that range is at index 830, the footer prints characters 0 to 829 plus "...",
    /// and this band prints "..." plus characters 830 to 999 with leading blanks removed. The
    /// threshold here and in the footer must stay equal, or text is lost or duplicated between the
    /// two bands.
    /// </summary>
    private void DivisaoVII_BeforePrint(object sender, EventArgs e)
    {
        var informacaoAdicional = SetInfAdd();
        if (informacaoAdicional.ToString().Length >= 841)
        {
            var indexOf = informacaoAdicional.ToString().Substring(0, 840).LastIndexOf(' ');
            var infAdd = informacaoAdicional.ToString();
            _p_InfComplAdd.Value = "..." + infAdd.Substring(indexOf, infAdd.Length - indexOf).TrimStart();
            DivisaoVII.Visible = true;
        }
    }

    /// <summary>
    /// Skips the whole block when the delivery UF is null or empty. Otherwise the document shown is
    /// the CNPJ when it has any non-blank character, falling back to the CPF.
    /// </summary>
    private void GenerateDataEntrega()
    {
        if (string.IsNullOrEmpty(_danfeDataSet.entrega[0].UF))
        {
            return;
        }

        var cpfCnpj = !string.IsNullOrWhiteSpace(_danfeDataSet.entrega[0].CNPJ)
            ? _danfeDataSet.entrega[0].CNPJ
            : _danfeDataSet.entrega[0].CPF;

        lblInfosLocEntrTitle.Text = "INFORMAÇÕES DO LOCAL DE ENTREGA";
        _p_NomeEntr.Value = _danfeDataSet.entrega[0].xNome;
        // The delivery address is joined with spaces only, unlike the recipient address, which
        // puts a comma after the street.
        _p_EnderEntr.Value = $"{_danfeDataSet.entrega[0].xLgr} {_danfeDataSet.entrega[0].nro} {_danfeDataSet.entrega[0].xCpl}";
        _p_MunEntr.Value = _danfeDataSet.entrega[0].xMun;
        _p_CNPJEntr.Value = cpfCnpj;
        _p_BairroEntr.Value = _danfeDataSet.entrega[0].xBairro;
        _p_UFEntr.Value = _danfeDataSet.entrega[0].UF;
        _p_IEEntr.Value = _danfeDataSet.entrega[0].IE;
        _p_CEPEntr.Value = _danfeDataSet.entrega[0].CEP;
        _p_FoneEntr.Value = _danfeDataSet.entrega[0].fone;

        DivisaoII.Visible = true;
    }

    /// <summary>
    /// Returns only when both cMun and UF are empty, so either field alone is enough to print the
    /// pickup block. Here the CPF takes precedence when it is non-empty, which is the reverse of
    /// the delivery block's order.
    /// </summary>
    private void GenerateDataRetirada()
    {
        if (string.IsNullOrEmpty(_danfeDataSet.retirada[0].cMun) && string.IsNullOrEmpty(_danfeDataSet.retirada[0].UF))
        {
            return;
        }

        lblInfosLocEntrTitle.Text = "INFORMAÇÕES DO LOCAL DE RETIRADA";
        _p_NomeEntr.Value = _danfeDataSet.retirada[0].xNome;
        _p_EnderEntr.Value = $"{_danfeDataSet.retirada[0].xLgr} {_danfeDataSet.retirada[0].nro} {_danfeDataSet.retirada[0].xCpl}";
        _p_MunEntr.Value = _danfeDataSet.retirada[0].xMun;
        _p_CNPJEntr.Value = string.IsNullOrEmpty(_danfeDataSet.retirada[0].CPF) ? _danfeDataSet.retirada[0].CNPJ : _danfeDataSet.retirada[0].CPF;
        _p_BairroEntr.Value = _danfeDataSet.retirada[0].xBairro;
        _p_UFEntr.Value = _danfeDataSet.retirada[0].UF;
        _p_IEEntr.Value = _danfeDataSet.retirada[0].IE;
        _p_CEPEntr.Value = _danfeDataSet.retirada[0].CEP;
        _p_FoneEntr.Value = _danfeDataSet.retirada[0].fone;

        DivisaoII.Visible = true;
    }

    /// <summary>
    /// Looks each parameter up by its name in the report definition. A parameter renamed in the
    /// layout must be renamed here too, because the matching field is then left without a usable
    /// parameter. This runs on every page start and reassigns all fields each time.
    /// </summary>
    private void InitializeParameters()
    {
        _p_NomeEmit = Report.GetParameterByName("p_NomeEmit");
        _p_EndEmit = Report.GetParameterByName("p_EndEmit");
        _p_CidadeUFEmit = Report.GetParameterByName("p_CidadeUFEmit");
        _p_CepEmit = Report.GetParameterByName("p_CepEmit");
        _p_TelEmit = Report.GetParameterByName("p_TelEmit");
        _p_DtEmi = Report.GetParameterByName("p_DtEmi");
        _p_Barcode2 = Report.GetParameterByName("p_Barcode2");
        _p_IEEmit = Report.GetParameterByName("p_IEEmit");
        _p_IESTEmit = Report.GetParameterByName("p_IESTEmit");
        _p_CNPJEmit = Report.GetParameterByName("p_CNPJEmit");
        _p_DtEntSai = Report.GetParameterByName("p_DtEntSai");
        _p_HrSaida = Report.GetParameterByName("p_HrSaida");
        _p_nDup = Report.GetParameterByName("p_nDup");
        _p_DtVenc = Report.GetParameterByName("p_DtVenc");
        _p_vDup = Report.GetParameterByName("p_vDup");
        _p_NomeTransp = Report.GetParameterByName("p_NomeTransp");
        _p_veicRNTC = Report.GetParameterByName("p_veicRNTC");
        _p_veiPlaca = Report.GetParameterByName("p_veiPlaca");
        _p_veicUF = Report.GetParameterByName("p_veicUF");
        _p_Documento = Report.GetParameterByName("p_Documento");
        _p_TranspEnder = Report.GetParameterByName("p_TranspEnder");
        _p_TranspMun = Report.GetParameterByName("p_TranspMun");
        _p_TranspUF = Report.GetParameterByName("p_TranspUF");
        _p_TranspIE = Report.GetParameterByName("p_TranspIE");
        _p_TranspQtdVol = Report.GetParameterByName("p_TranspQtdVol");
        _p_TranspEsp = Report.GetParameterByName("p_TranspEsp");
        _p_TranspMarca = Report.GetParameterByName("p_TranspMarca");
        _p_TranspNumVol = Report.GetParameterByName("p_TranspNumVol");
        // The lookup name differs in spelling from the field name. It has to match the name
        // defined in the report layout, not the field.
        _p_TranspPesoBruto = Report.GetParameterByName("p_TranpPesoBruto");
        _p_TranspPesoLiq = Report.GetParameterByName("p_TranspPesoLiq");
        _p_CST = Report.GetParameterByName("p_CST");
        _p_PercIPI = Report.GetParameterByName("p_PercIPI");
        _p_InfComplAdd = Report.GetParameterByName("p_InfComplAdd");
        _p_TotalISSQN = Report.GetParameterByName("p_TotalISSQN");
        _p_BCISSQN = Report.GetParameterByName("p_BCISSQN");
        _p_VlrISSQN = Report.GetParameterByName("p_VlrISSQN");
        _p_InfCompl = Report.GetParameterByName("p_InfCompl");
        _p_MsgImpressao = Report.GetParameterByName("p_MsgImpressao");
        _p_NomeEntr = Report.GetParameterByName("p_NomeEntr");
        _p_CNPJEntr = Report.GetParameterByName("p_CNPJEntr");
        _p_IEEntr = Report.GetParameterByName("p_IEEntr");
        _p_EnderEntr = Report.GetParameterByName("p_EnderEntr");
        _p_BairroEntr = Report.GetParameterByName("p_BairroEntr");
        _p_CEPEntr = Report.GetParameterByName("p_CEPEntr");
        _p_MunEntr = Report.GetParameterByName("p_MunEntr");
        _p_UFEntr = Report.GetParameterByName("p_UFEntr");
        _p_FoneEntr = Report.GetParameterByName("p_FoneEntr");
        _p_numNF = Report.GetParameterByName("p_numNF");
        _p_serie = Report.GetParameterByName("p_serie");
        _p_tipoNF = Report.GetParameterByName("p_tipoNF");
        _p_chaveNFe = Report.GetParameterByName("p_chaveNFe");
        _p_natOper = Report.GetParameterByName("p_natOper");
        _p_ProtAutorizacao = Report.GetParameterByName("p_ProtAutorizacao");
        _p_DestNome = Report.GetParameterByName("p_DestNome");
        _p_DestCNPJ = Report.GetParameterByName("p_DestCNPJ");
        _p_DestEndereco = Report.GetParameterByName("p_DestEndereco");
        _p_DestBairro = Report.GetParameterByName("p_DestBairro");
        _p_DestCEP = Report.GetParameterByName("p_DestCEP");
        _p_DestMunicipio = Report.GetParameterByName("p_DestMunicipio");
        _p_DestFone = Report.GetParameterByName("p_DestFone");
        _p_DestUF = Report.GetParameterByName("p_DestUF");
        _p_DestIE = Report.GetParameterByName("p_DestIE");
        _p_vlrBC = Report.GetParameterByName("p_vlrBC");
        _p_vlrICMS = Report.GetParameterByName("p_vlrICMS");
        _p_BCST = Report.GetParameterByName("p_BCST");
        _p_ICMSST = Report.GetParameterByName("p_ICMSST");
        _p_VlrTotalProd = Report.GetParameterByName("p_VlrTotalProd");
        _p_VlrFrete = Report.GetParameterByName("p_VlrFrete");
        _p_VlrSeguro = Report.GetParameterByName("p_VlrSeguro");
        _p_VlrDesconto = Report.GetParameterByName("p_VlrDesconto");
        _p_VlrOutro = Report.GetParameterByName("p_VlrOutro");
        _p_VlrTotalIPI = Report.GetParameterByName("p_VlrTotalIPI");
        _p_VlrAproxTrib = Report.GetParameterByName("p_VlrAproxTrib");
        _p_VlrTotalNF = Report.GetParameterByName("p_VlrTotalNF");
        _p_modFrete = Report.GetParameterByName("p_modFrete");
        _p_CodProd = Report.GetParameterByName("p_CodProd");
        _p_DescProd = Report.GetParameterByName("p_DescProd");
        _p_NCM = Report.GetParameterByName("p_NCM");
        _p_CFOP = Report.GetParameterByName("p_CFOP");
        _p_UnidadeProd = Report.GetParameterByName("p_UnidadeProd");
        _p_QtdeProd = Report.GetParameterByName("p_QtdeProd");
        _p_VlrUnitario = Report.GetParameterByName("p_VlrUnitario");
        _p_VlrTotalUnidProd = Report.GetParameterByName("p_VlrTotalUnidProd");
        _p_BCICMSProd = Report.GetParameterByName("p_BCICMSProd");
        _p_VlrIPI = Report.GetParameterByName("p_VlrIPI");
        _p_PercICMS = Report.GetParameterByName("p_PercICMS");
        _p_IM = Report.GetParameterByName("p_IM");
        _p_VlrAproxTribProd = Report.GetParameterByName("p_VlrAproxTribProd");
        _p_vlrICMSProd = Report.GetParameterByName("p_vlrICMSProd");
        _p_infAdProd = Report.GetParameterByName("p_infAdProd");
        _p_NomeFant = Report.GetParameterByName("p_NomeFant");
    }

    /// <summary>
    /// Delegates the logo image to UtilDanfeGenerator.SetBitmap, passing the settings object and
    /// the picture object.
    /// </summary>
    private void LogoNFe_BeforePrint(object sender, EventArgs e)
    {
        UtilDanfeGenerator.SetBitmap(_dadosDanfe, logoNFe);
    }

    /// <summary>
    /// Parameter lookup is placed here so the fields are bound before the bands' BeforePrint
    /// handlers write to them. The watermark is only ever turned off here, never on, so its enabled
    /// state otherwise comes from the layout.
    /// </summary>
    private void NFe_StartPage(object sender, EventArgs e)
    {
        InitializeParameters();

        if (!_dadosDanfe.ImprimeMarcaDagua)
        {
            NFe.Watermark.Enabled = false;
        }
    }

    /// <summary>
    /// Besides the municipal registration and the ISSQN totals, this handler decides where the
    /// additional information goes. Text of 840 characters or fewer fits entirely in the footer; in
    /// that case DivisaoVII is hidden and its height is added to DivisaoVI.
    /// </summary>
    private void PageFooter1_BeforePrint(object sender, EventArgs e)
    {
        _p_IM.Value = _danfeDataSet.emit[0].IM;

        // ISSQN values are read through the typed column accessors and converted with ToString.
        // They are set only when an ISSQN row exists, otherwise the parameters keep their previous
        // value.
        if (_danfeDataSet.ISSQN.Count > 0)
        {
            _p_TotalISSQN.Value = _danfeDataSet.ISSQN[0][_danfeDataSet.ISSQN.vServColumn].ToString();
            _p_BCISSQN.Value = _danfeDataSet.ISSQN[0][_danfeDataSet.ISSQN.vBCColumn].ToString();
            _p_VlrISSQN.Value = _danfeDataSet.ISSQN[0][_danfeDataSet.ISSQN.vISSColumn].ToString();
        }

        var informacaoAdicional = SetInfAdd();
        if (informacaoAdicional.ToString().Length < 841)
        {
            _p_InfCompl.Value = informacaoAdicional.ToString();
            // The Visible check makes the height transfer happen once per hide. Later footers see
            // DivisaoVII already hidden and do not grow DivisaoVI again.
            if (DivisaoVII.Visible)
            {
                DivisaoVII.Visible = false;
                DivisaoVI.Height += DivisaoVII.Height;
            }
        }
        else
        {
            // Ends the footer part at the last space within the first 840 characters and appends
            // "...". DivisaoVII_BeforePrint continues from that same index.
            var indexOf = informacaoAdicional.ToString().Substring(0, 840).LastIndexOf(' ');
            _p_InfCompl.Value = informacaoAdicional.ToString().Substring(0, indexOf).TrimEnd() + "...";
        }

        if (!string.IsNullOrEmpty(_dadosDanfe.Mensagem))
        {
            // A "|" in the message becomes a line break. For example, "A|B" prints as two lines.
            _p_MsgImpressao.Value = _dadosDanfe.Mensagem.Replace("|", Environment.NewLine).Trim();
        }

        if (!_dadosDanfe.ImprimeRodape)
        {
            imgRodape.Visible = false;
            lblMsgRodape.Visible = false;
        }
    }

    /// <summary>
    /// Once more than one page has been prepared, the receipt labels are hidden and the header is
    /// shortened to the precomputed height. Containers 1 to 3 move to the top, and 6, 8 and 10 move
    /// up by the removed label height.
    /// </summary>
    private void PageHeader_BeforePrint(object sender, EventArgs e)
    {
        if (Report.PreparedPages.Count > 1)
        {
            lblRecebProdTitle.Visible = false;
            txtRecebNomeEmit.Visible = false;
            lblDataRecebTitle.Visible = false;
            PageHeader.Height = _pageHeaderHeight;
            Container1.Top = 0;
            Container2.Top = 0;
            Container3.Top = 0;
            Container6.Top = _container6;
            Container8.Top = _container8;
            Container10.Top = _container10;
        }

        _p_numNF.Value = _danfeDataSet.NFe[0].nNF;
        _p_serie.Value = _danfeDataSet.NFe[0].serie;
        _p_tipoNF.Value = _danfeDataSet.NFe[0].tpNF;

        // Builds "xLgr, nro", then appends " xCpl" and " - xBairro" only when they are non-empty.
        // For example: "Rua A, 10 Sala 2 - Centro".
        var enderecoEmit = _danfeDataSet.emit[0].xLgr + ", " + _danfeDataSet.emit[0].nro;
        if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].xCpl))
        {
            enderecoEmit = enderecoEmit + " " + _danfeDataSet.emit[0].xCpl;
        }

        if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].xBairro))
        {
            enderecoEmit = enderecoEmit + " - " + _danfeDataSet.emit[0].xBairro;
        }

        string cidadeUfPaisEmit = $"{_danfeDataSet.emit[0].xMun}/{_danfeDataSet.emit[0].UF} - {_danfeDataSet.emit[0].xPais}";
        string cepEmit = "CEP: " + _danfeDataSet.emit[0].CEP;
        string telEmit = "TEL: " + _danfeDataSet.emit[0].fone;

        // Uses the trade name when present and the legal name otherwise, upper-cased in both
        // cases.
        _p_NomeFant.Value = string.IsNullOrEmpty(_danfeDataSet.emit[0].xFant) ? _danfeDataSet.emit[0].xNome.ToUpper() : _danfeDataSet.emit[0].xFant.ToUpper();
        _p_DestNome.Value = _danfeDataSet.dest[0].xNome;
        _p_VlrTotalNF.Value = _danfeDataSet.total[0].vNF;
        _p_NomeEmit.Value = _danfeDataSet.emit[0].xNome;
        _p_EndEmit.Value = enderecoEmit;
        _p_CidadeUFEmit.Value = cidadeUfPaisEmit;
        _p_CepEmit.Value = cepEmit;
        _p_TelEmit.Value = telEmit;
        _p_IEEmit.Value = _danfeDataSet.emit[0].IE;
        _p_IESTEmit.Value = _danfeDataSet.emit[0].IEST;
        _p_CNPJEmit.Value = _danfeDataSet.emit[0].CNPJ;
        // Spaces are stripped from the access key before it is handed to the report.
        _p_chaveNFe.Value = _danfeDataSet.NFe[0].chave.Replace(" ", "");
        _p_natOper.Value = _danfeDataSet.NFe[0].natOp;
        _p_ProtAutorizacao.Value = _danfeDataSet.NFe[0].nProt + " " + _danfeDataSet.NFe[0].dhRecbto.FormatToDateTimeString();

        // The barcode is reset to hidden and empty on every header print. Only the tpEmis "5"
        // branch turns it back on.
        Barcode2.Visible = false;
        _p_Barcode2.Value = string.Empty;

        // When tpEmis equals Consts.ContingenciaEpec and cStat is "124", only the protocol title
        // text changes and the site label is hidden.
        if (_danfeDataSet.NFe[0].tpEmis.Equals(Consts.ContingenciaEpec) && _danfeDataSet.NFe[0].cStat.Equals("124"))
        {
            lblProtAutTitle.Text = "NÚMERO DE REGISTRO DPEC";
            lblSiteTitle.Visible = false;
        }
        else if (_danfeDataSet.NFe[0].tpEmis.Equals("5"))
        {
            /*Montagem do codigo de barras (chave unica) regime FSDA*/

            var codbarras2 = new StringBuilder();

            // 02 -> cUF (http://www.ibge.gov.br/home/geociencias/areaterritorial/codigosuf.shtm)
            string modBarras = _danfeDataSet.dest[0].UF.ToUpper().Equals("EX") ? "99" : _danfeDataSet.NFe[0].cUF.PadLeft(2, '0');
            // 01 -> tpEmis
            modBarras += _danfeDataSet.NFe[0].tpEmis;
            // 14 -> CNPJ/CPF DESTINATARIO
            modBarras += StringExtensions.ToString(_danfeDataSet.dest[0].CPF, "ClearMask").PadLeft(14, '0');
            // 14 -> vNF 
            modBarras += _danfeDataSet.total[0].vNF.Replace(",", "").Replace(".", "").PadLeft(14, '0');
            // 01 -> Houve destaque para o ICMS no layout padrão da NF-e L2? 1-Sim, 2-Não
            modBarras += (!string.IsNullOrEmpty(_danfeDataSet.total[0].vICMS.Trim())) && Convert.ToDouble(_danfeDataSet.total[0].vICMS) > 0 ? "1" : "2";
            // 01 -> Houve destaque para o ST no layout padrão da NF-e L3? 1-Sim, 2-Não
            modBarras += (!string.IsNullOrEmpty(_danfeDataSet.total[0].vST.Trim())) && Convert.ToDouble(_danfeDataSet.total[0].vST) > 0 ? "1" : "2";
            // 02 -> Dia de emissão da NF-e
            modBarras += Convert.ToDateTime(_danfeDataSet.NFe[0].dEmi.FormatToDateTimeString()).Day.ToString().PadLeft(2, '0');
            //01 cdv
            modBarras += UtilDanfeGenerator.CalcularDigitoVerificadorMod11(modBarras);

            // The key is split into groups of four, each followed by a space, for the readable
            // label. With every part at its commented width the key has 2+1+14+14+1+1+2+1 = 36
            // characters, which gives nine groups. Substring(i, 4) needs the length to be a
            // multiple of four.
            for (int i = 0; i < modBarras.Length; i += 4)
            {
                codbarras2.Append($"{modBarras.Substring(i, 4)} ");
            }

            // The barcode gets the unspaced key, while lblInfProt shows the grouped form with the
            // final space trimmed.
            Barcode2.Visible = true;
            _p_Barcode2.Value = modBarras;
            lblProtAutTitle.Text = "DADOS DA NF-E";
            lblInfProt.Text = codbarras2.ToString().Trim();
            lblConsultAutTitle.Visible = false;
            lblHtmlFazenda.Visible = false;
            lblSiteTitle.Visible = false;
        }
    }

    /// <summary>
    /// Concatenates six infAd columns of the first row, each converted to text, upper-cased and
    /// trimmed, with no separator between them. With no infAd row it returns an empty builder, so
    /// both callers take the short path that fits in the footer.
    /// </summary>
    private StringBuilder SetInfAdd()
    {
        var informacaoAdicional = new StringBuilder();

        if (_danfeDataSet.infAd.Count > 0)
        {
            informacaoAdicional.Append(_danfeDataSet.infAd[0][_danfeDataSet.infAd.obsContColumn].ToString().ToUpper().Trim());
            informacaoAdicional.Append(_danfeDataSet.infAd[0][_danfeDataSet.infAd.xJustColumn].ToString().ToUpper().Trim());
            informacaoAdicional.Append(_danfeDataSet.infAd[0][_danfeDataSet.infAd.dhContColumn].ToString().ToUpper().Trim());
            informacaoAdicional.Append(_danfeDataSet.infAd[0][_danfeDataSet.infAd.infCplColumn].ToString().ToUpper().Trim());
            informacaoAdicional.Append(_danfeDataSet.infAd[0][_danfeDataSet.infAd.infAdFiscoColumn].ToString().ToUpper().Trim());
            informacaoAdicional.Append(_danfeDataSet.infAd[0][_danfeDataSet.infAd.entregaColumn].ToString().ToUpper().Trim());
        }

        return informacaoAdicional;
    }

    /// <summary>
    /// ManualBuild handler for Table1. The header row prints once, then each product prints row 1
    /// after its parameters are set. When infAdProd is non-empty, row 2 is also printed with that
    /// text right below the product.
    /// </summary>
    private void Table1_ManualBuild(object sender, EventArgs e)
    {
        //Imprime o header do itens da nota
        Table1.PrintRow(0);
        Table1.PrintColumns();

        for (var i = 0; i < _danfeDataSet.prod.Count; i++)
        {
            _p_CodProd.Value = _danfeDataSet.prod[i].cProd;
            _p_DescProd.Value = _danfeDataSet.prod[i].xProd;
            _p_NCM.Value = _danfeDataSet.prod[i].NCM;
            _p_CST.Value = _danfeDataSet.prod[i].CST;
            _p_CFOP.Value = _danfeDataSet.prod[i].CFOP;
            _p_UnidadeProd.Value = _danfeDataSet.prod[i].uTrib;
            // The unit and quantity come from the taxable fields uTrib and qTrib of the product
            // row.
            _p_QtdeProd.Value = _danfeDataSet.prod[i].qTrib;
            _p_VlrUnitario.Value = _danfeDataSet.prod[i].vUnit;
            _p_VlrTotalUnidProd.Value = _danfeDataSet.prod[i].vTotal;
            _p_BCICMSProd.Value = _danfeDataSet.prod[i].vBC;
            _p_VlrAproxTribProd.Value = _danfeDataSet.prod[i].vTotTrib;
            _p_vlrICMSProd.Value = _danfeDataSet.prod[i].vICMS;
            _p_VlrIPI.Value = _danfeDataSet.prod[i].vIPI;
            _p_PercICMS.Value = _danfeDataSet.prod[i].pICMS;
            _p_PercIPI.Value = _danfeDataSet.prod[i].pIPI;

            //Imprime um produto na tabela principal com seus dados
            Table1.PrintRow(1);
            Table1.PrintColumns();

            if (!string.IsNullOrEmpty(_danfeDataSet.prod[i].infAdProd))
            {
                _p_infAdProd.Value = _danfeDataSet.prod[i].infAdProd;
                // Row3's visibility is set on every iteration, so a product without additional
                // information does not inherit the visible state left by the previous product.
                Row3.Visible = true;
                Table1.PrintRow(2);
                Table1.PrintColumns();
            }
            else
            {
                Row3.Visible = false;
            }
        }
    }
}
