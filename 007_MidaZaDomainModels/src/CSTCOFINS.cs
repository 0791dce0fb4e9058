namespace MidaZa.Domain.Models
{
    /// <summary>
    /// COFINS CST codes. The values are the codes, since they are parsed from the code
    /// text; the NF-e names (CofinsNN) and the CF-e names (_NN) are two spellings of one code.
    /// </summary>
    public enum CSTCOFINS
    {
        Cofins01 = 1,
        Cofins02 = 2,
        Cofins03 = 3,
        Cofins04 = 4,
        Cofins05 = 5,
        Cofins06 = 6,
        Cofins07 = 7,
        Cofins08 = 8,
        Cofins09 = 9,
        Cofins49 = 49,
        Cofins50 = 50,
        Cofins51 = 51,
        Cofins52 = 52,
        Cofins53 = 53,
        Cofins54 = 54,
        Cofins55 = 55,
        Cofins56 = 56,
        Cofins60 = 60,
        Cofins61 = 61,
        Cofins62 = 62,
        Cofins63 = 63,
        Cofins64 = 64,
        Cofins65 = 65,
        Cofins66 = 66,
        Cofins67 = 67,
        Cofins70 = 70,
        Cofins71 = 71,
        Cofins72 = 72,
        Cofins73 = 73,
        Cofins74 = 74,
        Cofins75 = 75,
        Cofins98 = 98,
        Cofins99 = 99,
        _01 = Cofins01,
        _02 = Cofins02,
        _03 = Cofins03,
        _04 = Cofins04,
        _05 = Cofins05,
        _06 = Cofins06,
        _07 = Cofins07,
        _08 = Cofins08,
        _09 = Cofins09,
        _49 = Cofins49,
        _99 = Cofins99
    }
}
