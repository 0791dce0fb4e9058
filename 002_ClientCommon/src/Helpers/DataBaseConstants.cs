using System.Collections.Generic;

namespace Client.Common.Helpers
{
    /// <summary>
    /// Texts of the SQLite errors that mean the database file is damaged.
    /// </summary>
    public static class DataBaseConstants
    {
        public static readonly IEnumerable<string> MsgBDCorrompido =
        [
            "The database disk image is malformed",
            "file is not a database"
        ];
    }
}
