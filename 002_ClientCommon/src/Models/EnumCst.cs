/*
 * ICMS CST and CSOSN codes whose numbers equal their digits, with CSTNull at -1 outside both
 * ranges. CST00 casts to 0, so showing "00" needs ((int)value).ToString("00").
 */
namespace Client.Common.Models
{
    public enum EnumCst
    {
        CSTNull = -1,
        CST00 = 0,
        CST02 = 2,
        CST10 = 10,
        CST15 = 15,
        CST20 = 20,
        CST30 = 30,
        CST40 = 40,
        CST41 = 41,
        CST50 = 50,
        CST53 = 53,
        CST51 = 51,
        CST60 = 60,
        CST61 = 61,
        CST70 = 70,
        CST90 = 90,
        CSOSN101 = 101,
        CSOSN102 = 102,
        CSOSN103 = 103,
        CSOSN201 = 201,
        CSOSN202 = 202,
        CSOSN203 = 203,
        CSOSN300 = 300,
        CSOSN400 = 400,
        CSOSN500 = 500,
        CSOSN900 = 900,
    }
}
