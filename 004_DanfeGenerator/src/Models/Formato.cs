namespace DanfeGenerator.Models
{
    /// <summary>
    /// Chooses normal or resumido output; default(Formato) is Normal.
    /// </summary>
    public enum Formato
    {
        Normal = 0,
        Resumido = 1
    }
}
