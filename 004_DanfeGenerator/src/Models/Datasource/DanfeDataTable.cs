using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DanfeGenerator.Models.Datasource;

/// <summary>
/// Table of the typed DataSets: string columns named in one text ("@" marks an XML attribute),
/// rows of <typeparamref name="TRow"/> by index or enumerated.
/// </summary>
public class DanfeDataTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DanfeDataRow
{
    public DanfeDataTable(string name, string columns) : base(name)
    {
        foreach (var column in columns.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            Columns.Add(column.TrimStart('@')).ColumnMapping = column[0] == '@' ? MappingType.Attribute : MappingType.Element;
        }
    }

    public TRow this[int index] => (TRow)Rows[index];

    public int Count => Rows.Count;

    /// <summary>Adds a row with the values in column order; values past the last column are not kept.</summary>
    protected TRow AddRow(object[] values) => (TRow)Rows.Add(values.Take(Columns.Count).ToArray());

    protected override Type GetRowType() => typeof(TRow);

    protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => (TRow)Activator.CreateInstance(typeof(TRow), builder);

    public IEnumerator<TRow> GetEnumerator() => Rows.Cast<TRow>().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// Row of the typed DataSets: a property reads its column by its own name. An absent value reads as
/// empty text in a note's DataSet (the DANFE code reads those columns straight) and as null in the
/// DANFE's own.
/// </summary>
public class DanfeDataRow(DataRowBuilder builder) : DataRow(builder)
{
    protected string Get([CallerMemberName] string column = null) => this[column] as string ?? (Table.DataSet is DanfeSourceDataSet ? string.Empty : null);

    protected void Set(string value, [CallerMemberName] string column = null) => this[column] = (object)value ?? DBNull.Value;

    /// <summary>Row of the nested parent element (the table's one nested relation).</summary>
    protected TParent Parent<TParent>() where TParent : DataRow => (TParent)GetParentRow(Table.ParentRelations[0]);

    /// <summary>Key of the nested relation to the given parent table, set by ReadXml.</summary>
    protected int Key(string parentTable) => (int)this[parentTable + "_Id"];
}

/// <summary>DataSet read from a note's XML by ReadXml: only the declared tables and columns are kept.</summary>
public abstract class DanfeSourceDataSet : DataSet
{
    protected DanfeSourceDataSet(string name, string xmlNamespace = "") : base(name)
    {
        Namespace = xmlNamespace;
    }

    protected TTable Add<TTable>(TTable table) where TTable : DataTable
    {
        Tables.Add(table);
        return table;
    }

    protected DanfeDataTable<TRow> Add<TRow>(string name, string columns) where TRow : DanfeDataRow =>
        Add(new DanfeDataTable<TRow>(name, columns));

    /// <summary>Makes the child elements nested in the parent's: ReadXml sets the hidden "parent_Id" keys.</summary>
    protected void Nest(DataTable parent, params DataTable[] children)
    {
        var key = parent.Columns[parent.TableName + "_Id"];
        if (key is null)
        {
            key = parent.Columns.Add(parent.TableName + "_Id", typeof(int));
            key.AutoIncrement = true;
            key.ColumnMapping = MappingType.Hidden;
        }

        foreach (var child in children)
        {
            var childKey = child.Columns.Add(parent.TableName + "_Id", typeof(int));
            childKey.ColumnMapping = MappingType.Hidden;
            Relations.Add(parent.TableName + "_" + child.TableName, key, childKey, false).Nested = true;
        }
    }
}
