namespace Client.Common.Models
{
    /// <summary>
    /// Lifecycle of the local database; Error is 5, not the zero default.
    /// </summary>
    public enum DataBaseStatus
    {
        NotExists = 0,
        Creating = 1,
        Created = 2,
        Updating = 3,
        Updated = 4,
        Error = 5,
    }
}
