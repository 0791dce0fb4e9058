/*
 * Byte values for storing a boolean: false as 0, true as 1.
 */
namespace Client.Common.Models
{
    public static class StatusBoolToByte
    {
        public const byte False = 0;
        public const byte True = 1;
    }
}
