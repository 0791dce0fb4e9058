/*
 * IPI CST codes numbered by their digits; CSTIPI00 is 0, so the default value is a real code.
 */
namespace Client.Common.Models
{
    public enum EnumCstIpi
    {
        CSTIPI00 = 0,
        CSTIPI01 = 1,
        CSTIPI02 = 2,
        CSTIPI03 = 3,
        CSTIPI04 = 4,
        CSTIPI49 = 49,
        CSTIPI50 = 50,
        CSTIPI51 = 51,
        CSTIPI52 = 52,
        CSTIPI53 = 53,
        CSTIPI54 = 54,
        CSTIPI55 = 55,
        CSTIPI99 = 99
    }
}
