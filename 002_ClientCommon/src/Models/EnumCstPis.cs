/*
 * PIS CST codes with the same numbers as EnumCstCofins, but in a separate type, so a value of one
 * needs an explicit cast to become the other. As there, no member is 0.
 */
namespace Client.Common.Models
{
    public enum EnumCstPis
    {
        CSTPIS01 = 1,
        CSTPIS02 = 2,
        CSTPIS03 = 3,
        CSTPIS04 = 4,
        CSTPIS05 = 5,
        CSTPIS06 = 6,
        CSTPIS07 = 7,
        CSTPIS08 = 8,
        CSTPIS09 = 9,
        CSTPIS49 = 49,
        CSTPIS50 = 50,
        CSTPIS51 = 51,
        CSTPIS52 = 52,
        CSTPIS53 = 53,
        CSTPIS54 = 54,
        CSTPIS55 = 55,
        CSTPIS56 = 56,
        CSTPIS60 = 60,
        CSTPIS61 = 61,
        CSTPIS62 = 62,
        CSTPIS63 = 63,
        CSTPIS64 = 64,
        CSTPIS65 = 65,
        CSTPIS66 = 66,
        CSTPIS67 = 67,
        CSTPIS70 = 70,
        CSTPIS71 = 71,
        CSTPIS72 = 72,
        CSTPIS73 = 73,
        CSTPIS74 = 74,
        CSTPIS75 = 75,
        CSTPIS98 = 98,
        CSTPIS99 = 99,
    }
}
