/*
 * Exposes SQL keywords and type names as read-only strings, so code that builds table, column,
 * identity and temporary-table statements can get each fragment here instead of fixing one
 * database's syntax.
 */
namespace Client.Infrastructure.Interfaces
{
    public interface IReservedWord
    {
        string AddColumn { get; }
        string AutoIncrement { get; }
        string BooleanType { get; }
        string ByteType { get; }
        string CreateTable { get; }
        string CreateTableBySelect { get; }
        string CreateTemporaryTable { get; }
        /// <summary>
        /// Off and On come as a pair and are meant to wrap explicit identity inserts.
        /// </summary>
        string IdentityInsertOff { get; }
        string IdentityInsertOn { get; }
        string Int64Type { get; }
        string NtextType { get; }
        string NumericType { get; }
        string RenameTo { get; }
        string TemporaryTableName { get; }
        string VarbinaryType { get; }
    }
}
