/*
 * Declares, as abstract properties, the SQL fragments whose spelling differs between database
 * engines. One subclass per dialect fills them, so shared script code can build dialect-specific
 * statements.
 */
using Client.Infrastructure.Interfaces;

namespace Client.Infrastructure.SettingsDomain
{
    /// <summary>
    /// Several fragments carry numbered placeholders such as {0} and {1} that the caller fills;
    /// subclasses must keep the same placeholder meaning.
    /// </summary>
    internal abstract class ReservedWordSql : IReservedWord
    {
        public abstract string AddColumn { get; }

        public abstract string AutoIncrement { get; }

        public abstract string BooleanType { get; }

        public abstract string ByteType { get; }

        public abstract string CreateTable { get; }

        public abstract string CreateTableBySelect { get; }

        public abstract string CreateTemporaryTable { get; }

        public abstract string IdentityInsertOff { get; }

        public abstract string IdentityInsertOn { get; }

        public abstract string Int64Type { get; }

        public abstract string NtextType { get; }

        public abstract string NumericType { get; }

        public abstract string RenameTo { get; }

        public abstract string TemporaryTableName { get; }

        public abstract string VarbinaryType { get; }
    }
}
