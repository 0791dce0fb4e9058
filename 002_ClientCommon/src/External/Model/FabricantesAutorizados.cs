/*
 * Data holder pairing a manufacturer code byte with a session-persistence flag.
 */
namespace Client.Common.External.Model
{
    public class FabricantesAutorizados
    {
        public byte Fabricante { get; set; }
        public bool PersistenciaSessao { get; set; }
    }
}
