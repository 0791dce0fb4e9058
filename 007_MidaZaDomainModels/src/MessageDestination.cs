namespace MidaZa.Domain.Models
{
    /// <summary>
    /// Where a handled message goes; 0 leaves it where it is.
    /// </summary>
    public enum MessageDestination
    {
        DeadLetter = 1
    }
}
