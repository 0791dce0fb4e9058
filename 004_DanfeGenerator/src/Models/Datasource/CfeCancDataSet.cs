/*
 * Declares the tables read from a SAT cancellation receipt. It has its own infCFe and ide rows and
 * reuses CfeDataSet's row types for the issuer, the address, the recipient, the total and the
 * tax-authority note.
 */
using System.Data;

namespace DanfeGenerator.Models.Datasource;

/// <summary>SAT cancellation receipt (CFeCanc) read from its XML; rows as in <see cref="CfeDataSet"/>.</summary>
public class CfeCancDataSet : DanfeSourceDataSet
{
    public CfeCancDataSet() : base(nameof(CfeCancDataSet))
    {
        // Unlike the sale's infCFe, this one also maps @chCanc, dEmi and hEmi, and infCFeRow
        // exposes them.
        infCFe = Add<infCFeRow>("infCFe", "@Id @chCanc dEmi hEmi");
        ide = Add<ideRow>("ide", "cUF signAC dEmi hEmi nCFe nserieSAT");
        emit = Add<CfeDataSet.emitRow>("emit", "CNPJ xNome xFant IE IM");
        enderEmit = Add<CfeDataSet.enderEmitRow>("enderEmit", "xLgr nro xCpl xBairro xMun CEP");
        dest = Add<CfeDataSet.destRow>("dest", "CNPJ CPF xNome");
        total = Add<CfeDataSet.totalRow>("total", "vCFe vCFeLei12741");
        obsFisco = Add<CfeDataSet.obsFiscoRow>("obsFisco", "@xCampo xTexto");
    }

    public DanfeDataTable<infCFeRow> infCFe { get; }
    public DanfeDataTable<ideRow> ide { get; }
    public DanfeDataTable<CfeDataSet.emitRow> emit { get; }
    public DanfeDataTable<CfeDataSet.enderEmitRow> enderEmit { get; }
    public DanfeDataTable<CfeDataSet.destRow> dest { get; }
    public DanfeDataTable<CfeDataSet.totalRow> total { get; }
    public DanfeDataTable<CfeDataSet.obsFiscoRow> obsFisco { get; }

    public class infCFeRow(DataRowBuilder rb) : DanfeDataRow(rb)
    {
        public string Id => Get();
        public string chCanc => Get();
        public string dEmi => Get();
        public string hEmi => Get();
    }

    /// <summary>
    /// Derives from the sale's ide row, so the cUF, dEmi, hEmi, nCFe and nserieSAT accessors are
    /// reused and only signAC is added.
    /// </summary>
    public class ideRow(DataRowBuilder rb) : CfeDataSet.ideRow(rb)
    {
        public string signAC => Get();
    }
}
