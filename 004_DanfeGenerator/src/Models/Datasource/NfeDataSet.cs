/*
 * Defines the typed tables filled from an NF-e XML. They cover the header with contingency data,
 * the issuer and recipient with their addresses, the pick-up and delivery places, items with their
 * ICMS and IPI taxes, totals, transport, invoice, duplicates, payment, additional information and
 * the authorization protocol. The constructor registers each table with its element name and
 * columns and creates one table for each of the twenty-one ICMS groups nested under ICMS. It then
 * links det to prod and imposto, imposto to ICMS and IPI, and IPI to IPITrib. Code that prints an
 * item starts from det and follows det_Id and the Parent accessors, and the ICMS group tables are
 * fetched by name through Grupo.
 */
using System.Data;

namespace DanfeGenerator.Models.Datasource;

/// <summary>
/// NF-e read from its XML (nfeProc, namespace of the federal layouts), layout 3 tables; an element
/// the layout nests deeper (layout 4's pag/detPag) fills the first enclosing row.
/// </summary>
public class NfeDataSet : DanfeSourceDataSet
{
    /// <summary>
    /// The second argument is the NF-e XML namespace, under which all these element names live in
    /// an nfeProc file.
    /// </summary>
    public NfeDataSet() : base(nameof(NfeDataSet), "http://www.portalfiscal.inf.br/nfe")
    {
        infNFe = Add<infNFeRow>("infNFe", "@Id");
        // dhCont and xJust are the contingency entry time and reason, which the NF-e schema
        // includes only for notes issued in contingency, hence IsdhContNull and IsxJustNull.
        ide = Add<ideRow>("ide", "cUF natOp serie nNF dhEmi dhSaiEnt tpNF tpEmis tpAmb dhCont xJust");
        emit = Add<emitRow>("emit", "CNPJ CPF xNome xFant IE IEST");
        // enderEmit and enderDest share enderRow and the same nine columns, and only the table
        // name tells the issuer address from the recipient's.
        enderEmit = Add<enderRow>("enderEmit", "xLgr nro xCpl xBairro xMun UF CEP xPais fone");
        dest = Add<destRow>("dest", "CNPJ CPF idEstrangeiro xNome IE");
        enderDest = Add<enderRow>("enderDest", "xLgr nro xCpl xBairro xMun UF CEP xPais fone");
        // retirada and entrega share the sixteen columns of localRow.Columns, so both places are
        // read the same way.
        retirada = Add<localRow>("retirada", localRow.Columns);
        entrega = Add<localRow>("entrega", localRow.Columns);
        det = Add<detRow>("det", "infAdProd");
        prod = Add<prodRow>("prod", "cProd xProd NCM CFOP uTrib qTrib vUnTrib vProd vFrete vSeg vDesc vOutro");
        imposto = Add<impostoRow>("imposto", "vTotTrib");
        ICMS = Add<ICMSRow>("ICMS", "");
        // Twenty-one ICMS group names, each given its own table with the same six columns. An
        // item's ICMS element holds only one group, so for a given ICMS row at most one group
        // table has a child.
        foreach (var grupo in new[] { "ICMS00", "ICMS02", "ICMS10", "ICMS15", "ICMS20", "ICMS30", "ICMS40", "ICMS51", "ICMS53",
                     "ICMS60", "ICMS61", "ICMS70", "ICMS90", "ICMSPart", "ICMSST", "ICMSSN101", "ICMSSN102", "ICMSSN201",
                     "ICMSSN202", "ICMSSN500", "ICMSSN900" })
        {
            // The table returned by Add is nested under ICMS at once and not kept in a field. The
            // group properties below find it again by name through Grupo.
            Nest(ICMS, Add<IcmsGrupoRow>(grupo, "orig CST CSOSN vBC pICMS vICMS"));
        }

        // IPI has no columns of its own and only links imposto to IPITrib, which holds the rate
        // and value.
        IPI = Add<IPIRow>("IPI", "");
        IPITrib = Add<IPITribRow>("IPITrib", "pIPI vIPI");
        ICMSTot = Add<ICMSTotRow>("ICMSTot", "vBC vICMS vBCST vST vProd vFrete vSeg vDesc vII vIPI vPIS vCOFINS vOutro vNF vTotTrib");
        ISSQNtot = Add<ISSQNtotRow>("ISSQNtot", "vServ vBC vISS");
        transp = Add<transpRow>("transp", "modFrete");
        transporta = Add<transportaRow>("transporta", "CNPJ CPF xNome IE xEnder xMun UF");
        // veicTransp is read as placa, UF and RNTC, while DanfeDataSet's transp row has columns
        // veiPlaca, veiUF and veiRNTC.
        veicTransp = Add<veicTranspRow>("veicTransp", "placa UF RNTC");
        vol = Add<volRow>("vol", "qVol esp marca nVol pesoL pesoB");
        fat = Add<fatRow>("fat", "nFat vOrig vDesc vLiq");
        dup = Add<dupRow>("dup", "nDup dVenc vDup");
        pag = Add<pagRow>("pag", "tPag vPag vTroco");
        infAdic = Add<infAdicRow>("infAdic", "infAdFisco infCpl");
        // infProt supplies dhRecbto, nProt and cStat from the authorization protocol in the
        // nfeProc wrapper.
        infProt = Add<infProtRow>("infProt", "dhRecbto nProt cStat");
        // Runs after all tables exist. It gives prod and imposto their det_Id key and lets ICMS,
        // IPI and IPITrib rows reach their parents.
        Nest(det, prod, imposto);
        Nest(imposto, ICMS, IPI);
        Nest(IPI, IPITrib);
    }

    public DanfeDataTable<infNFeRow> infNFe { get; }
    public DanfeDataTable<ideRow> ide { get; }
    public DanfeDataTable<emitRow> emit { get; }
    public DanfeDataTable<enderRow> enderEmit { get; }
    public DanfeDataTable<destRow> dest { get; }
    public DanfeDataTable<enderRow> enderDest { get; }
    public DanfeDataTable<localRow> retirada { get; }
    public DanfeDataTable<localRow> entrega { get; }
    public DanfeDataTable<detRow> det { get; }
    public DanfeDataTable<prodRow> prod { get; }
    public DanfeDataTable<impostoRow> imposto { get; }
    public DanfeDataTable<ICMSRow> ICMS { get; }
    /// <summary>
    /// Each group property looks its table up by name on every read instead of holding it.
    /// </summary>
    public DanfeDataTable<IcmsGrupoRow> ICMS00 => Grupo("ICMS00");
    public DanfeDataTable<IcmsGrupoRow> ICMS02 => Grupo("ICMS02");
    public DanfeDataTable<IcmsGrupoRow> ICMS10 => Grupo("ICMS10");
    public DanfeDataTable<IcmsGrupoRow> ICMS15 => Grupo("ICMS15");
    public DanfeDataTable<IcmsGrupoRow> ICMS20 => Grupo("ICMS20");
    public DanfeDataTable<IcmsGrupoRow> ICMS30 => Grupo("ICMS30");
    public DanfeDataTable<IcmsGrupoRow> ICMS40 => Grupo("ICMS40");
    public DanfeDataTable<IcmsGrupoRow> ICMS51 => Grupo("ICMS51");
    public DanfeDataTable<IcmsGrupoRow> ICMS53 => Grupo("ICMS53");
    public DanfeDataTable<IcmsGrupoRow> ICMS60 => Grupo("ICMS60");
    public DanfeDataTable<IcmsGrupoRow> ICMS61 => Grupo("ICMS61");
    public DanfeDataTable<IcmsGrupoRow> ICMS70 => Grupo("ICMS70");
    public DanfeDataTable<IcmsGrupoRow> ICMS90 => Grupo("ICMS90");
    public DanfeDataTable<IcmsGrupoRow> ICMSPart => Grupo("ICMSPart");
    public DanfeDataTable<IcmsGrupoRow> ICMSST => Grupo("ICMSST");
    public DanfeDataTable<IcmsGrupoRow> ICMSSN101 => Grupo("ICMSSN101");
    public DanfeDataTable<IcmsGrupoRow> ICMSSN102 => Grupo("ICMSSN102");
    public DanfeDataTable<IcmsGrupoRow> ICMSSN201 => Grupo("ICMSSN201");
    public DanfeDataTable<IcmsGrupoRow> ICMSSN202 => Grupo("ICMSSN202");
    public DanfeDataTable<IcmsGrupoRow> ICMSSN500 => Grupo("ICMSSN500");
    public DanfeDataTable<IcmsGrupoRow> ICMSSN900 => Grupo("ICMSSN900");
    public DanfeDataTable<IPIRow> IPI { get; }
    public DanfeDataTable<IPITribRow> IPITrib { get; }
    public DanfeDataTable<ICMSTotRow> ICMSTot { get; }
    public DanfeDataTable<ISSQNtotRow> ISSQNtot { get; }
    public DanfeDataTable<transpRow> transp { get; }
    public DanfeDataTable<transportaRow> transporta { get; }
    public DanfeDataTable<veicTranspRow> veicTransp { get; }
    public DanfeDataTable<volRow> vol { get; }
    public DanfeDataTable<fatRow> fat { get; }
    public DanfeDataTable<dupRow> dup { get; }
    public DanfeDataTable<pagRow> pag { get; }
    public DanfeDataTable<infAdicRow> infAdic { get; }
    public DanfeDataTable<infProtRow> infProt { get; }

    /// <summary>
    /// Tables[name] returns null for a name that was never added, and the cast lets null through. A
    /// group name that differs from the constructor's list therefore gives a null table rather than
    /// an exception.
    /// </summary>
    private DanfeDataTable<IcmsGrupoRow> Grupo(string name) => (DanfeDataTable<IcmsGrupoRow>)Tables[name];

    public class infNFeRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string Id => Get();
    }

    public class ideRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string cUF => Get();
        public string natOp => Get();
        public string serie => Get();
        /// <summary>
        /// nNF is writable, so a caller can replace the note number on the row after reading it.
        /// </summary>
        public string nNF { get => Get(); set => Set(value); }
        public string dhEmi => Get();
        public string dhSaiEnt => Get();
        public string tpNF => Get();
        public string tpEmis => Get();
        public string tpAmb => Get();
        public string dhCont => Get();
        public string xJust => Get();
        public bool IsdhContNull() => IsNull("dhCont");
        public bool IsxJustNull() => IsNull("xJust");
    }

    public class emitRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string CNPJ => Get();
        public string CPF => Get();
        public string xNome => Get();
        public string xFant => Get();
        public string IE => Get();
        public string IEST => Get();
    }

    /// <summary>Address of the issuer (enderEmit) or of the recipient (enderDest).</summary>
    public class enderRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string xLgr => Get();
        public string nro => Get();
        public string xCpl => Get();
        public string xBairro => Get();
        public string xMun => Get();
        public string UF => Get();
        public string CEP => Get();
        public string xPais => Get();
        public string fone => Get();
    }

    public class destRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// In the NF-e schema CNPJ, CPF and idEstrangeiro are alternatives, so a recipient normally
        /// has only one of them filled.
        /// </summary>
        public string CNPJ => Get();
        public string CPF => Get();
        public string idEstrangeiro => Get();
        public string xNome => Get();
        public string IE => Get();
    }

    /// <summary>Pick-up (retirada) or delivery (entrega) place.</summary>
    public class localRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        internal const string Columns = "CNPJ CPF xNome xLgr nro xCpl xBairro cMun xMun UF CEP cPais xPais fone email IE";
        public string CNPJ => Get();
        public string CPF => Get();
        public string xNome => Get();
        public string xLgr => Get();
        public string nro => Get();
        public string xCpl => Get();
        public string xBairro => Get();
        public string cMun => Get();
        public string xMun => Get();
        public string UF => Get();
        public string CEP => Get();
        public string cPais => Get();
        public string xPais => Get();
        public string fone => Get();
        public string email => Get();
        public string IE => Get();
        public bool IsCNPJNull() => IsNull("CNPJ");
        public bool IsCPFNull() => IsNull("CPF");
        public bool IsxCplNull() => IsNull("xCpl");
        public bool IsCEPNull() => IsNull("CEP");
        public bool IsfoneNull() => IsNull("fone");
        public bool IsemailNull() => IsNull("email");
        public bool IsIENull() => IsNull("IE");
    }

    public class detRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string infAdProd => Get();
    }

    public class prodRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// Key of the det row from Nest(det, prod, imposto). Equal det_Id values on prod and
        /// imposto mark the same item.
        /// </summary>
        public int det_Id => Key("det");
        public string cProd => Get();
        public string xProd => Get();
        public string NCM => Get();
        public string CFOP => Get();
        public string uTrib => Get();
        public string qTrib => Get();
        public string vUnTrib => Get();
        public string vProd => Get();
        public string vFrete => Get();
        public string vSeg => Get();
        /// <summary>Discount and other charges read as empty when the item has none.</summary>
        public string vDesc => Get() ?? string.Empty;
        public string vOutro => Get() ?? string.Empty;
        public bool IsvFreteNull() => IsNull("vFrete");
        public bool IsvSegNull() => IsNull("vSeg");
    }

    public class impostoRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public int det_Id => Key("det");
        public string vTotTrib => Get();
    }

    public class ICMSRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// Parent row through Nest(imposto, ICMS, IPI).
        /// </summary>
        public impostoRow impostoRow => Parent<impostoRow>();
    }

    /// <summary>Any ICMS group of an item (ICMS00 … ICMSSN900).</summary>
    public class IcmsGrupoRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// From a group row, ICMSRow.impostoRow.det_Id leads back to the item and its prod row.
        /// </summary>
        public ICMSRow ICMSRow => Parent<ICMSRow>();
        public string orig => Get();
        public string CST => Get();
        public string CSOSN => Get();
        public string vBC => Get();
        public string pICMS => Get();
        public string vICMS => Get();
        /// <summary>
        /// Groups such as ICMS40 have no vBC, pICMS or vICMS elements, so these checks tell such
        /// items apart before the values are used.
        /// </summary>
        public bool IsvBCNull() => IsNull("vBC");
        public bool IspICMSNull() => IsNull("pICMS");
        public bool IsvICMSNull() => IsNull("vICMS");
    }

    public class IPIRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public impostoRow impostoRow => Parent<impostoRow>();
    }

    public class IPITribRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// An IPITrib row reaches its item through IPIRow.impostoRow.det_Id.
        /// </summary>
        public IPIRow IPIRow => Parent<IPIRow>();
        public string pIPI => Get();
        public string vIPI => Get();
    }

    public class ICMSTotRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vBC => Get();
        public string vICMS => Get();
        public string vBCST => Get();
        public string vST => Get();
        public string vProd => Get();
        public string vFrete => Get();
        public string vSeg => Get();
        public string vDesc => Get();
        public string vII => Get();
        public string vIPI => Get();
        public string vPIS => Get();
        public string vCOFINS => Get();
        public string vOutro => Get();
        public string vNF => Get();
        public string vTotTrib => Get();
    }

    public class ISSQNtotRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vServ => Get();
        public string vBC => Get();
        public string vISS => Get();
    }

    public class transpRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// modFrete is writable, so code can replace the freight-mode code on the row.
        /// </summary>
        public string modFrete { get => Get(); set => Set(value); }
    }

    public class transportaRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string CNPJ => Get();
        public string CPF => Get();
        public string xNome => Get();
        public string IE => Get();
        public string xEnder => Get();
        public string xMun => Get();
        public string UF => Get();
        /// <summary>
        /// Every transporta field has a null check because the schema makes each of them optional
        /// in the carrier element.
        /// </summary>
        public bool IsCNPJNull() => IsNull("CNPJ");
        public bool IsCPFNull() => IsNull("CPF");
        public bool IsxNomeNull() => IsNull("xNome");
        public bool IsIENull() => IsNull("IE");
        public bool IsxEnderNull() => IsNull("xEnder");
        public bool IsxMunNull() => IsNull("xMun");
        public bool IsUFNull() => IsNull("UF");
    }

    public class veicTranspRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string placa => Get();
        public string UF => Get();
        public string RNTC => Get();
    }

    public class volRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string qVol => Get();
        public string esp => Get();
        public string marca => Get();
        public string nVol => Get();
        public string pesoL => Get();
        public string pesoB => Get();
    }

    public class fatRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string nFat => Get();
        public string vOrig => Get();
        public string vDesc => Get();
        public string vLiq => Get();
        public bool IsvDescNull() => IsNull("vDesc");
    }

    public class dupRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string nDup => Get();
        public string dVenc => Get();
        public string vDup => Get();
    }

    /// <summary>Payment: tPag and vPag in layout 3 (in layout 4 they are in detPag), vTroco in layout 4.</summary>
    public class pagRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        /// <summary>
        /// tPag is writable, so a payment code can be replaced on the row after it is read.
        /// </summary>
        public string tPag { get => Get(); set => Set(value); }
        public string vPag => Get();
        public string vTroco => Get();
        public bool IsvTrocoNull() => IsNull("vTroco");
    }

    public class infAdicRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string infAdFisco => Get();
        public string infCpl => Get();
        public bool IsinfCplNull() => IsNull("infCpl");
    }

    public class infProtRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string dhRecbto => Get();
        public string nProt => Get();
        public string cStat => Get();
    }
}
