/*
 * Adds a Wait extension that blocks the calling thread for the given TimeSpan.
 */
namespace Client.Extensions;

public static class TimeSpanExtensions
{
    public static void Wait(this TimeSpan timeSpan)
    {
        Task.Delay(timeSpan).Wait();
    }
}
