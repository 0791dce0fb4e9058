/*
 * Supplies SQLite spellings of the shared fragments, using IF NOT EXISTS forms and engine-specific
 * type names.
 */
namespace Client.Infrastructure.SettingsDomain
{
    internal class ReservedWordSqlite : ReservedWordSql
    {
        public override string AddColumn => "ADD COLUMN";

        public override string AutoIncrement { get => "AUTOINCREMENT"; }

        public override string BooleanType => "BOOLEAN";

        public override string ByteType => "BYTE";

        public override string CreateTable => "CREATE TABLE IF NOT EXISTS";

        public override string CreateTableBySelect => "CREATE TABLE {0} AS SELECT {1} FROM {2} {3};";

        public override string CreateTemporaryTable => "CREATE TEMPORARY TABLE IF NOT EXISTS {0}";

        /// <summary>
        /// Empty because SQLite accepts explicit values in autoincrement columns without switching
        /// a mode on or off.
        /// </summary>
        public override string IdentityInsertOff => "";

        public override string IdentityInsertOn => "";

        public override string Int64Type => "INT64";

        public override string NtextType => "NTEXT";

        public override string NumericType => "NUMERIC";

        public override string RenameTo => "ALTER TABLE {0} RENAME TO {1};";

        /// <summary>
        /// No prefix needed; CREATE TEMPORARY TABLE marks the table as temporary.
        /// </summary>
        public override string TemporaryTableName => string.Empty;

        public override string VarbinaryType => "VARBINARY";
    }
}
