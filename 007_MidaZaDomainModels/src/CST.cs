namespace MidaZa.Domain.Models
{
    /// <summary>
    /// ICMS CST and CSOSN codes. The values are the codes, since they are parsed from the code
    /// text; the NF-e names (CstNN) and the CF-e names (_NN) are two spellings of one code.
    /// </summary>
    public enum CST
    {
        Cst00 = 0,
        Cst02 = 2,
        Cst10 = 10,
        Cst15 = 15,
        Cst20 = 20,
        Cst30 = 30,
        Cst40 = 40,
        Cst41 = 41,
        Cst50 = 50,
        Cst51 = 51,
        Cst53 = 53,
        Cst60 = 60,
        Cst61 = 61,
        Cst70 = 70,
        Cst90 = 90,
        Cst101 = 101,
        Cst102 = 102,
        Cst103 = 103,
        Cst201 = 201,
        Cst202 = 202,
        Cst203 = 203,
        Cst300 = 300,
        Cst400 = 400,
        Cst500 = 500,
        Cst900 = 900,
        _00 = Cst00,
        _20 = Cst20,
        _40 = Cst40,
        _41 = Cst41,
        _50 = Cst50,
        _60 = Cst60,
        _90 = Cst90,
        _102 = Cst102,
        _300 = Cst300,
        _400 = Cst400,
        _500 = Cst500,
        _900 = Cst900
    }
}
