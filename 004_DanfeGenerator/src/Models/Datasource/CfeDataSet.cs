/*
 * Declares the typed tables for a SAT receipt (CF-e) read from its XML. The constructor registers
 * each table through Add with its element name and a space-separated column list. Nest then builds
 * the item chain from det to prod and imposto, from imposto to ICMS, and from ICMS to the ICMS
 * group, so one det row ties a product to its taxes. The nested row classes give string access to
 * the columns, and the Is…Null helpers check optional columns before they are read. CfeCancDataSet
 * reuses several of these row classes.
 */
using System.Data;

namespace DanfeGenerator.Models.Datasource;

/// <summary>SAT receipt (CF-e) read from its XML; elements carry no namespace.</summary>
public class CfeDataSet : DanfeSourceDataSet
{
    /// <summary>
    /// Passes its own class name, so the data set is named CfeDataSet.
    /// </summary>
    public CfeDataSet() : base(nameof(CfeDataSet))
    {
        // Id carries the @ mark here, as xCampo does in obsFisco. Both are attributes in the CF-e
        // XML rather than child elements.
        infCFe = Add<infCFeRow>("infCFe", "@Id");
        ide = Add<ideRow>("ide", "cUF dEmi hEmi nCFe nserieSAT tpAmb");
        emit = Add<emitRow>("emit", "CNPJ xNome xFant IE IM");
        enderEmit = Add<enderEmitRow>("enderEmit", "xLgr nro xCpl xBairro xMun CEP");
        dest = Add<destRow>("dest", "CNPJ CPF xNome");
        entrega = Add<entregaRow>("entrega", "xLgr nro xCpl xBairro xMun UF");
        // det, prod and imposto each hold one row per item. The Nest call at the end links prod
        // and imposto to their det row.
        det = Add<detRow>("det", "infAdProd");
        prod = Add<prodRow>("prod", "cProd xProd NCM CFOP uCom qCom vUnCom vProd vDesc vOutro vRatDesc vRatAcr");
        imposto = Add<impostoRow>("imposto", "vItem12741");
        // ICMS has no columns of its own and serves only as the link between an imposto row and
        // the ICMS group that holds the values.
        ICMS = Add<ICMSRow>("ICMS", "");
        // The four groups share one column set from IcmsGrupoRow.Columns. CST and CSOSN both
        // appear because normal-regime groups use CST and the Simples Nacional groups (ICMSSN…)
        // use CSOSN.
        ICMS00 = Add<IcmsGrupoRow>("ICMS00", IcmsGrupoRow.Columns);
        ICMS40 = Add<IcmsGrupoRow>("ICMS40", IcmsGrupoRow.Columns);
        ICMSSN102 = Add<IcmsGrupoRow>("ICMSSN102", IcmsGrupoRow.Columns);
        ICMSSN900 = Add<IcmsGrupoRow>("ICMSSN900", IcmsGrupoRow.Columns);
        ISSQN = Add<ISSQNRow>("ISSQN", "vBC vDeducISSQN");
        total = Add<totalRow>("total", "vCFe vCFeLei12741");
        ICMSTot = Add<ICMSTotRow>("ICMSTot", "vICMS vProd vDesc vPIS vCOFINS vOutro");
        ISSQNtot = Add<ISSQNtotRow>("ISSQNtot", "vBC vISS");
        DescAcrEntr = Add<DescAcrEntrRow>("DescAcrEntr", "vDescSubtot vAcresSubtot");
        pgto = Add<pgtoRow>("pgto", "vTroco");
        MP = Add<MPRow>("MP", "cMP vMP");
        infAdic = Add<infAdicRow>("infAdic", "infCpl");
        obsFisco = Add<obsFiscoRow>("obsFisco", "@xCampo xTexto");
        // Runs after every Add, so the tables it links are already assigned to their properties.
        Nest(det, prod, imposto);
        Nest(imposto, ICMS);
        // The CF-e schema allows one ICMS group per item, so each ICMS row normally has a child in
        // just one of these four tables.
        Nest(ICMS, ICMS00, ICMS40, ICMSSN102, ICMSSN900);
    }

    public DanfeDataTable<infCFeRow> infCFe { get; }
    public DanfeDataTable<ideRow> ide { get; }
    public DanfeDataTable<emitRow> emit { get; }
    public DanfeDataTable<enderEmitRow> enderEmit { get; }
    public DanfeDataTable<destRow> dest { get; }
    public DanfeDataTable<entregaRow> entrega { get; }
    public DanfeDataTable<detRow> det { get; }
    public DanfeDataTable<prodRow> prod { get; }
    public DanfeDataTable<impostoRow> imposto { get; }
    public DanfeDataTable<ICMSRow> ICMS { get; }
    public DanfeDataTable<IcmsGrupoRow> ICMS00 { get; }
    public DanfeDataTable<IcmsGrupoRow> ICMS40 { get; }
    public DanfeDataTable<IcmsGrupoRow> ICMSSN102 { get; }
    public DanfeDataTable<IcmsGrupoRow> ICMSSN900 { get; }
    public DanfeDataTable<ISSQNRow> ISSQN { get; }
    public DanfeDataTable<totalRow> total { get; }
    public DanfeDataTable<ICMSTotRow> ICMSTot { get; }
    public DanfeDataTable<ISSQNtotRow> ISSQNtot { get; }
    public DanfeDataTable<DescAcrEntrRow> DescAcrEntr { get; }
    public DanfeDataTable<pgtoRow> pgto { get; }
    public DanfeDataTable<MPRow> MP { get; }
    public DanfeDataTable<infAdicRow> infAdic { get; }
    public DanfeDataTable<obsFiscoRow> obsFisco { get; }

    public class infCFeRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string Id => Get();
    }

    public class ideRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string cUF => Get();
        public string dEmi => Get();
        public string hEmi => Get();
        public string nCFe => Get();
        public string nserieSAT => Get();
        public string tpAmb => Get();
    }

    public class emitRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string CNPJ => Get();
        public string xNome => Get();
        public string xFant => Get();
        public string IE => Get();
        public string IM => Get();
        /// <summary>
        /// The Is…Null helpers name the column as a string literal. Renaming a column in the
        /// constructor list therefore means updating these literals too.
        /// </summary>
        public bool IsxFantNull() => IsNull("xFant");
        public bool IsIMNull() => IsNull("IM");
    }

    public class enderEmitRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string xLgr => Get();
        public string nro => Get();
        public string xCpl => Get();
        public string xBairro => Get();
        public string xMun => Get();
        public string CEP => Get();
        public bool IsnroNull() => IsNull("nro");
        public bool IsxCplNull() => IsNull("xCpl");
    }

    public class destRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string CNPJ => Get();
        public string CPF => Get();
        public string xNome => Get();
        public bool IsCNPJNull() => IsNull("CNPJ");
        public bool IsCPFNull() => IsNull("CPF");
        public bool IsxNomeNull() => IsNull("xNome");
    }

    public class entregaRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string xLgr => Get();
        public string nro => Get();
        public string xCpl => Get();
        public string xBairro => Get();
        public string xMun => Get();
        public string UF => Get();
    }

    public class detRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string infAdProd => Get();
        public bool IsinfAdProdNull() => IsNull("infAdProd");
    }

    public class prodRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// Key of the parent det row set up by Nest. Equal det_Id values on prod and imposto pair
        /// an item's product data with its taxes.
        /// </summary>
        public int det_Id => Key("det");
        public string cProd => Get();
        public string xProd => Get();
        public string NCM => Get();
        public string CFOP => Get();
        public string uCom => Get();
        public string qCom => Get();
        public string vUnCom => Get();
        public string vProd => Get();
        public string vDesc => Get();
        public string vOutro => Get();
        public string vRatDesc => Get();
        public string vRatAcr => Get();
        public bool IsvDescNull() => IsNull("vDesc");
        public bool IsvOutroNull() => IsNull("vOutro");
        public bool IsvRatDescNull() => IsNull("vRatDesc");
        public bool IsvRatAcrNull() => IsNull("vRatAcr");
    }

    public class impostoRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public int det_Id => Key("det");
        public string vItem12741 => Get();
        public bool IsvItem12741Null() => IsNull("vItem12741");
    }

    public class ICMSRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// Parent row through the imposto-to-ICMS nesting.
        /// </summary>
        public impostoRow impostoRow => Parent<impostoRow>();
    }

    /// <summary>Any ICMS group of an item (ICMS00, ICMS40, ICMSSN102, ICMSSN900).</summary>
    public class IcmsGrupoRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// Column list shared by all four group tables in the constructor, so a change here applies
        /// to every group.
        /// </summary>
        internal const string Columns = "Orig CST CSOSN pICMS vICMS";
        /// <summary>
        /// Going from a group row to ICMSRow, then to impostoRow and its det_Id, reaches the item
        /// the group belongs to.
        /// </summary>
        public ICMSRow ICMSRow => Parent<ICMSRow>();
        public string Orig => Get();
        public string CST => Get();
        public string CSOSN => Get();
        public string pICMS => Get();
        public string vICMS => Get();
    }

    public class ISSQNRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vBC => Get();
        public string vDeducISSQN => Get();
        public bool IsvDeducISSQNNull() => IsNull("vDeducISSQN");
    }

    public class totalRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vCFe => Get();
        public string vCFeLei12741 => Get();
        public bool IsvCFeLei12741Null() => IsNull("vCFeLei12741");
    }

    public class ICMSTotRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vICMS => Get();
        public string vProd => Get();
        public string vDesc => Get();
        public string vPIS => Get();
        public string vCOFINS => Get();
        public string vOutro => Get();
    }

    public class ISSQNtotRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vBC => Get();
        public string vISS => Get();
    }

    public class DescAcrEntrRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vDescSubtot => Get();
        public string vAcresSubtot => Get();
        public bool IsvDescSubtotNull() => IsNull("vDescSubtot");
        public bool IsvAcresSubtotNull() => IsNull("vAcresSubtot");
    }

    public class pgtoRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vTroco => Get();
    }

    public class MPRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// cMP is the one writable field in this data set, so a caller can replace the payment code
        /// on a row after it has been read.
        /// </summary>
        public string cMP { get => Get(); set => Set(value); }
        public string vMP => Get();
    }

    public class infAdicRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string infCpl => Get();
        public bool IsinfCplNull() => IsNull("infCpl");
    }

    /// <summary>
    /// xCampo comes from the obsFisco attribute and xTexto from its child element.
    /// </summary>
    public class obsFiscoRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string xCampo => Get();
        public string xTexto => Get();
    }
}
