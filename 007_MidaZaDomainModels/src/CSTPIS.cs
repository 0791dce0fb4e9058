namespace MidaZa.Domain.Models
{
    /// <summary>
    /// PIS CST codes. The values are the codes, since they are parsed from the code
    /// text; the NF-e names (PisNN) and the CF-e names (_NN) are two spellings of one code.
    /// </summary>
    public enum CSTPIS
    {
        Pis01 = 1,
        Pis02 = 2,
        Pis03 = 3,
        Pis04 = 4,
        Pis05 = 5,
        Pis06 = 6,
        Pis07 = 7,
        Pis08 = 8,
        Pis09 = 9,
        Pis49 = 49,
        Pis50 = 50,
        Pis51 = 51,
        Pis52 = 52,
        Pis53 = 53,
        Pis54 = 54,
        Pis55 = 55,
        Pis56 = 56,
        Pis60 = 60,
        Pis61 = 61,
        Pis62 = 62,
        Pis63 = 63,
        Pis64 = 64,
        Pis65 = 65,
        Pis66 = 66,
        Pis67 = 67,
        Pis70 = 70,
        Pis71 = 71,
        Pis72 = 72,
        Pis73 = 73,
        Pis74 = 74,
        Pis75 = 75,
        Pis98 = 98,
        Pis99 = 99,
        _01 = Pis01,
        _02 = Pis02,
        _03 = Pis03,
        _04 = Pis04,
        _05 = Pis05,
        _06 = Pis06,
        _07 = Pis07,
        _08 = Pis08,
        _09 = Pis09,
        _49 = Pis49,
        _99 = Pis99
    }
}
