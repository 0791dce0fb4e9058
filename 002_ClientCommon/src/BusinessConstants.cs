/*
 * Shared constants holding the SAT emulator's CNPJ and manufacturer identifier.
 */
namespace Client.Common
{
    public static class BusinessConstants
    {
        public const string CnpjEmuladorSat = "11111111111111";

        public const int IdFabricanteEmuladorSat = 99;
    }
}
