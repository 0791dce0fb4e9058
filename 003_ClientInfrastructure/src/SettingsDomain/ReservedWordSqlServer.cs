/*
 * Supplies SQL Server spellings of the shared fragments, including existence guards,
 * IDENTITY_INSERT toggles and a # prefix for temporary tables.
 */
namespace Client.Infrastructure.SettingsDomain
{
    internal class ReservedWordSqlServer : ReservedWordSql
    {
        public override string AddColumn => "ADD";

        public override string AutoIncrement { get => "IDENTITY"; }

        public override string BooleanType => "BIT";

        public override string ByteType => "TINYINT";

        /// <summary>
        /// {0} is the table name, checked in the dbo schema; the guard becomes the prefix of the
        /// CREATE TABLE text.
        /// </summary>
        public override string CreateTable => "IF OBJECT_ID('dbo.{0}', 'U') IS NULL CREATE TABLE";

        /// <summary>
        /// {0} is the new table, {1} the column list, {2} the source and {3} any trailing clause,
        /// the same order as the SQLite form.
        /// </summary>
        public override string CreateTableBySelect => "SELECT {1} INTO {0} FROM {2} {3};";

        /// <summary>
        /// Only an existence guard on tempdb; the caller appends the actual CREATE statement.
        /// </summary>
        public override string CreateTemporaryTable => "IF NOT EXISTS (SELECT * FROM tempdb.sys.objects WHERE object_id = OBJECT_ID('tempdb..{0}'))";

        public override string IdentityInsertOff => "SET IDENTITY_INSERT {0} OFF;";

        public override string IdentityInsertOn => "SET IDENTITY_INSERT {0} ON;";

        public override string Int64Type => "BIGINT";

        public override string NtextType => "NVARCHAR(MAX)";

        public override string NumericType => "FLOAT";

        public override string RenameTo => "exec sp_rename '{0}', '{1}'";

        /// <summary>
        /// Prefixing a table name with # makes it a session-local temporary table.
        /// </summary>
        public override string TemporaryTableName => "#";

        public override string VarbinaryType => "VARBINARY(MAX)";
    }
}
