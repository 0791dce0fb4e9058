/*
 * Pairs a byte Fabricante, the same type as ModeloSat.Id_fabricante, with a boolean flag.
 */
namespace Client.VALNENEX.Model
{
    public class PersistenciaSessao
    {
        public byte Fabricante { get; set; }
        public bool Persistencia_Sessao { get; set; }
    }
}
