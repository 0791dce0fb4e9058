/*
 * Defines the data set the DANFE layouts print from, with one typed table per block of the
 * document. The blocks are the note header, issuer, recipient, delivery and pick-up places, items,
 * payments, subtotals, totals, ISSQN, duplicates and invoice, carrier, volumes and additional
 * information. Each table is created with its name and a space-separated column list. Each Add…Row
 * method forwards its values to AddRow. Two pairs of tables share a class and differ only by name:
 * entrega and retirada, and SubTotais and SubTotaisAux. Rows expose their columns as strings, and
 * a few of those properties are writable so values can be changed after a row is added.
 */
using System.Data;

namespace DanfeGenerator.Models.Datasource;

/// <summary>
/// The document's data as the layouts print it, built by DanfeGenerator from a source DataSet with
/// the AddXxxRow methods (values in column order).
/// </summary>
public class DanfeDataSet : DataSet
{
    /// <summary>
    /// The table properties are initialised before this body runs, so AddRange registers live
    /// instances. A DataSet rejects two tables with the same name, so the paired tables must keep
    /// distinct names.
    /// </summary>
    public DanfeDataSet() : base(nameof(DanfeDataSet))
    {
        Tables.AddRange([NFe, emit, dest, entrega, retirada, prod, pag, SubTotais, SubTotaisAux, total, ISSQN, dup, fat, transp, vol, infAd]);
    }

    public NFeDataTable NFe { get; } = new();
    public emitDataTable emit { get; } = new();
    public destDataTable dest { get; } = new();
    public localDataTable entrega { get; } = new("entrega");
    public localDataTable retirada { get; } = new("retirada");
    public prodDataTable prod { get; } = new();
    public pagDataTable pag { get; } = new();
    public SubTotaisDataTable SubTotais { get; } = new("SubTotais");
    public SubTotaisDataTable SubTotaisAux { get; } = new("SubTotaisAux");
    public totalDataTable total { get; } = new();
    public ISSQNDataTable ISSQN { get; } = new();
    public dupDataTable dup { get; } = new();
    public fatDataTable fat { get; } = new();
    public transpDataTable transp { get; } = new();
    public volDataTable vol { get; } = new();
    public infAdDataTable infAd { get; } = new();

    /// <summary>
    /// Seventeen columns in AddNFeRow order, with Id first and hSaiEnt seventeenth. Id and dhCont
    /// have no matching property on NFeRow, so they are read by column name.
    /// </summary>
    public class NFeDataTable() : DanfeDataTable<NFeRow>("NFe",
        "Id cStat nProt dhRecbto natOp nNF serie tpNF tpAmb nSerieSAT tpEmis cUF chave dhCont dEmi dSaiEnt hSaiEnt")
    {
        public NFeRow AddNFeRow(params object[] values) => AddRow(values);
    }

    public class NFeRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string cStat => Get();
        public string nProt => Get();
        public string dhRecbto => Get();
        public string natOp => Get();
        public string nNF => Get();
        public string serie => Get();
        public string tpNF => Get();
        public string tpAmb => Get();
        public string nSerieSAT => Get();
        public string tpEmis => Get();
        public string cUF => Get();
        public string chave => Get();
        public string dEmi => Get();
        public string dSaiEnt => Get();
        public string hSaiEnt => Get();
    }

    public class emitDataTable : DanfeDataTable<emitRow>
    {
        public emitDataTable() : base("emit", "CNPJ xNome xFant documento xLgr nro xCpl xBairro xMun UF CEP xPais fone IE IEST IM")
        {
            // logo is appended after the sixteen text columns, so it is the seventeenth value
            // passed to AddemitRow. It is the only column created with an explicit type, byte[],
            // to hold the image bytes.
            Columns.Add("logo", typeof(byte[]));
        }

        public emitRow AddemitRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class emitRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string CNPJ => Get();
        public string xNome => Get();
        public string xFant => Get();
        /// <summary>
        /// documento is the only writable issuer field.
        /// </summary>
        public string documento { get => Get(); set => Set(value); }
        public string xLgr => Get();
        public string nro => Get();
        public string xCpl => Get();
        public string xBairro => Get();
        public string xMun => Get();
        public string UF => Get();
        public string CEP => Get();
        public string xPais => Get();
        public string fone => Get();
        public string IE => Get();
        public string IEST => Get();
        public string IM => Get();
    }

    public class destDataTable() : DanfeDataTable<destRow>("dest", "CPF xNome documento xLgr nro xCpl xBairro xMun UF CEP fone IE")
    {
        public destRow AdddestRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    /// <summary>Recipient: CPF holds the formatted document number, documento its kind ("CPF ", "CNPJ - "...).</summary>
    public class destRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string CPF => Get();
        public string xNome => Get();
        public string documento => Get();
        public string xLgr => Get();
        public string nro => Get();
        public string xCpl => Get();
        public string xBairro => Get();
        public string xMun => Get();
        public string UF => Get();
        public string CEP => Get();
        public string fone => Get();
        public string IE => Get();
    }

    /// <summary>Delivery (entrega) or pick-up (retirada) place.</summary>
    public class localDataTable(string name) : DanfeDataTable<localRow>(name,
        "CPF CNPJ xNome xCpl nro cMun xMun UF CEP cPais xPais fone email IE xLgr xBairro")
    {
        /// <summary>
        /// Both Add methods append to the table they are called on. Whether entrega or retirada
        /// receives the row depends on the instance, not on the method name.
        /// </summary>
        public localRow AddentregaRow(NFeRow nfe, params object[] values) => AddRow(values);

        public localRow AddretiradaRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class localRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string CPF => Get();
        public string CNPJ => Get();
        public string xNome => Get();
        public string xCpl => Get();
        public string nro => Get();
        public string cMun => Get();
        public string xMun => Get();
        public string UF => Get();
        public string CEP => Get();
        public string fone => Get();
        public string IE => Get();
        public string xLgr => Get();
        public string xBairro => Get();
    }

    /// <summary>
    /// AddprodRow values follow this order: vUnit is the seventh value, CST the ninth and vFrete
    /// the twenty-third of twenty-three.
    /// </summary>
    public class prodDataTable() : DanfeDataTable<prodRow>("prod",
        "cProd xProd NCM CFOP uTrib qTrib vUnit vTotal CST vBC vICMS pICMS vIPI pIPI infAdProd vTotTrib indexProd sDescricao vValor vDesc vOutro vSeg vFrete")
    {
        public prodRow AddprodRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    /// <summary>Item: sDescricao and vValor hold the discount/surcharge lines and their values.</summary>
    public class prodRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string cProd => Get();
        public string xProd => Get();
        public string NCM => Get();
        public string CFOP => Get();
        public string uTrib => Get();
        public string qTrib => Get();
        public string vUnit => Get();
        public string vTotal => Get();
        /// <summary>
        /// The tax fields CST through pIPI, and vTotTrib, are writable so they can be set on an
        /// item row after it has been added.
        /// </summary>
        public string CST { get => Get(); set => Set(value); }
        public string vBC { get => Get(); set => Set(value); }
        public string vICMS { get => Get(); set => Set(value); }
        public string pICMS { get => Get(); set => Set(value); }
        public string vIPI { get => Get(); set => Set(value); }
        public string pIPI { get => Get(); set => Set(value); }
        public string infAdProd => Get();
        public string vTotTrib { get => Get(); set => Set(value); }
        public string indexProd => Get();
        public string sDescricao => Get();
        public string vValor => Get();
        public string vDesc => Get();
    }

    /// <summary>
    /// Values go in as tPag then vPag. For example, AddpagRow(nfe, "01", "10.00") gives a row with
    /// tPag "01" and vPag "10.00".
    /// </summary>
    public class pagDataTable() : DanfeDataTable<pagRow>("pag", "tPag vPag")
    {
        public pagRow AddpagRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class pagRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string tPag => Get();
        public string vPag => Get();
    }

    /// <summary>
    /// Shared by SubTotais and SubTotaisAux. As with localDataTable, both Add methods append to
    /// whichever instance they are called on.
    /// </summary>
    public class SubTotaisDataTable(string name) : DanfeDataTable<SubTotaisRow>(name, "Descricao Valor")
    {
        public SubTotaisRow AddSubTotaisRow(NFeRow nfe, params object[] values) => AddRow(values);

        public SubTotaisRow AddSubTotaisAuxRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class SubTotaisRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string Descricao => Get();
        public string Valor => Get();
    }

    /// <summary>
    /// Twenty-two columns in AddtotalRow order, from vBC first to vCBS last. totalRow exposes only
    /// some of them, so vII, vPIS, vCOFINS, qtdItens, vDescSubtot and vAcresSubtot are reached by
    /// column name.
    /// </summary>
    public class totalDataTable() : DanfeDataTable<totalRow>("total",
        "vBC vICMS vBCST vST vProd vFrete vSeg vDesc vII vIPI vPIS vCOFINS vOutro vNF vTotTrib qtdItens vDescSubtot vAcresSubtot vBCIBSCBS vIBSUF vIBSMun vCBS")
    {
        public totalRow AddtotalRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class totalRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vBC => Get();
        public string vICMS => Get();
        public string vBCST => Get();
        public string vST => Get();
        public string vProd => Get();
        public string vFrete => Get();
        public string vSeg => Get();
        public string vDesc => Get();
        public string vIPI => Get();
        public string vOutro => Get();
        public string vNF => Get();
        public string vTotTrib => Get();
        public string vBCIBSCBS => Get();
        public string vIBSUF => Get();
        public string vIBSMun => Get();
        public string vCBS => Get();
    }

    public class ISSQNDataTable() : DanfeDataTable<ISSQNRow>("ISSQN", "vBC vServ vISS")
    {
        /// <summary>
        /// The column objects let callers address these columns directly, for example when reading
        /// or setting a value on an ISSQNRow.
        /// </summary>
        public DataColumn vBCColumn => Columns["vBC"];
        public DataColumn vServColumn => Columns["vServ"];
        public DataColumn vISSColumn => Columns["vISS"];

        public ISSQNRow AddISSQNRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class ISSQNRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string vBC => Get();
        public string vServ => Get();
        public string vISS => Get();
    }

    public class dupDataTable() : DanfeDataTable<dupRow>("dup", "nDup dVenc vDup")
    {
        public dupRow AdddupRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class dupRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string nDup => Get();
        public string dVenc => Get();
        public string vDup => Get();
    }

    public class fatDataTable() : DanfeDataTable<fatRow>("fat", "nFat vOrig vDesc vLiq")
    {
        public fatRow AddfatRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class fatRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string nFat => Get();
        public string vOrig => Get();
        public string vDesc => Get();
        public string vLiq => Get();
    }

    /// <summary>
    /// modFrete is fixed once the row is added, while transpRow makes every carrier and vehicle
    /// field writable so those can be filled or replaced later.
    /// </summary>
    public class transpDataTable() : DanfeDataTable<transpRow>("transp", "modFrete xNome xEnder xMun UF documento IE veiPlaca veiUF veiRNTC")
    {
        public transpRow AddtranspRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class transpRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string modFrete => Get();
        public string xNome { get => Get(); set => Set(value); }
        public string xEnder { get => Get(); set => Set(value); }
        public string xMun { get => Get(); set => Set(value); }
        public string UF { get => Get(); set => Set(value); }
        public string documento { get => Get(); set => Set(value); }
        public string IE { get => Get(); set => Set(value); }
        public string veiPlaca { get => Get(); set => Set(value); }
        public string veiUF { get => Get(); set => Set(value); }
        public string veiRNTC { get => Get(); set => Set(value); }
    }

    public class volDataTable() : DanfeDataTable<volRow>("vol", "qVol esp marca nVol pesoL pesoB")
    {
        /// <summary>
        /// Volume rows take the transpRow they belong to instead of an NFeRow.
        /// </summary>
        public volRow AddvolRow(transpRow transp, params object[] values) => AddRow(values);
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

    /// <summary>
    /// Column objects are exposed for all six columns, while infAdRow has properties only for
    /// infAdFisco, infCpl and entrega.
    /// </summary>
    public class infAdDataTable() : DanfeDataTable<infAdRow>("infAd", "infAdFisco infCpl obsCont xJust dhCont entrega")
    {
        public DataColumn infAdFiscoColumn => Columns["infAdFisco"];
        public DataColumn infCplColumn => Columns["infCpl"];
        public DataColumn obsContColumn => Columns["obsCont"];
        public DataColumn xJustColumn => Columns["xJust"];
        public DataColumn dhContColumn => Columns["dhCont"];
        public DataColumn entregaColumn => Columns["entrega"];

        public infAdRow AddinfAdRow(NFeRow nfe, params object[] values) => AddRow(values);
    }

    public class infAdRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string infAdFisco => Get();
        public string infCpl => Get();
        public string entrega => Get();
    }
}
