/*
 * Holds a single settable string, Palavra, with no behavior.
 */
namespace Client.Infrastructure.Security
{
    public class ClasseCriptografia
    {
        public string Palavra { get; set; }
    }
}
