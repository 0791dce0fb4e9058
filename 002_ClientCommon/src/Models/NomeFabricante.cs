/*
 * Turns a byte manufacturer code into a display name with a switch expression. Codes 0–11, 90 and
 * 99 are listed, and any other byte, such as 12 or 255, returns "Não implementado".
 */
namespace Client.Common.Models
{
    public static class NomeFabricante
    {
        public static string RetornaNomeFabricante(byte Fabricante)
        {
            return Fabricante switch
            {
                0 => "Dimep",
                1 => "Urano",
                2 => "Sweda",
                3 => "Bematech",
                4 => "Gertec",
                5 => "Elgin",
                6 => "Kryptus",
                7 => "Tanca",
                8 => "Nitere",
                9 => "Daruma",
                10 => "Epson",
                11 => "S@tID",
                90 => "Desabilitado",
                99 => "Emulador",
                _ => "Não implementado"
            };
        }
    }
}
