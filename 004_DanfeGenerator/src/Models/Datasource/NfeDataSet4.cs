using System.Data;
using System.Linq;

namespace DanfeGenerator.Models.Datasource;

/// <summary>
/// NF-e read from its XML, layout 4: the layout 3 tables, the payments in detPag and the IBS/CBS
/// totals of total/IBSCBSTot.
/// </summary>
public class NfeDataSet4 : NfeDataSet
{
    public NfeDataSet4()
    {
        DataSetName = nameof(NfeDataSet4);
        detPag = Add<pagRow>("detPag", "tPag vPag");
        total = Add(new totalDataTable());
        var ibsCbsTot = Add<DanfeDataRow>("IBSCBSTot", "vBCIBSCBS");
        var gIbs = Add<DanfeDataRow>("gIBS", "");
        Nest(ibsCbsTot, gIbs, Add<DanfeDataRow>("gCBS", "vCBS"));
        Nest(gIbs, Add<DanfeDataRow>("gIBSUF", "vIBSUF"), Add<DanfeDataRow>("gIBSMun", "vIBSMun"));
    }

    public DanfeDataTable<pagRow> detPag { get; }

    public totalDataTable total { get; }

    /// <summary>
    /// The total element; its IBS/CBS values are those of IBSCBSTot (the items' own gIBSUF,
    /// gIBSMun and gCBS groups have no IBSCBSTot/gIBS parent), null when the note has none.
    /// </summary>
    public class totalDataTable() : DanfeDataTable<DanfeDataRow>("total", "")
    {
        public string vBCIBSCBS => Total("IBSCBSTot", "vBCIBSCBS");
        public string vIBSUF => Total("gIBSUF", "vIBSUF", "gIBS_Id");
        public string vIBSMun => Total("gIBSMun", "vIBSMun", "gIBS_Id");
        public string vCBS => Total("gCBS", "vCBS", "IBSCBSTot_Id");

        private string Total(string table, string column, string parentKey = null) => DataSet.Tables[table].Rows.Cast<DataRow>()
            .FirstOrDefault(row => parentKey == null || !row.IsNull(parentKey))?[column] as string;
    }
}
