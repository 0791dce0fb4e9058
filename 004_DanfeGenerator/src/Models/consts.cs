/*
 * Holds the fixed texts printed on a consumer invoice (state codes, labels for totals, discounts
 * and payments, contingency and environment codes) and four read-only lookup tables: copy type to
 * heading, state code to query address for each of the two environments, and payment code to
 * payment name. The two query tables share the same seven state keys, so a state found in one is
 * also found in the other. Const members are copied into each calling assembly at compile time,
 * while the static readonly tables are built once, on first use of the class. Immutable
 * dictionaries cannot change after creation, so every caller reads the same entries.
 */
namespace DanfeGenerator.Models;

using System.Collections.Generic;
using System.Collections.Immutable;

/// <summary>
/// Classe estática para armazenar consts utilizadas no projeto, para facilitar a modificação e melhorar a legibilidade do código.
/// </summary>
public static class Consts
{
    /// <summary>
    /// State codes are two upper-case letters and the query tables use the default case-sensitive
    /// string comparer, so looking up "sp" finds nothing while "SP" finds the São Paulo entry.
    /// </summary>
    public const string Acre = "AC";
    public const string AcrescimoSubtotal = "Acréscimo sobre subtotal";
    public const string Alagoas = "AL";
    public const string Amazonas = "AM";
    /// <summary>
    /// Only Consumidor and Estabelecimento are mapped; indexing with any other Via value throws
    /// KeyNotFoundException, so a caller unsure of the value should use TryGetValue.
    /// </summary>
    public static readonly ImmutableDictionary<Via, string> DocumentCopyTypes = ImmutableDictionary.CreateRange(new[]
    {
        new KeyValuePair<Via, string>(Via.Consumidor, "Via Consumidor"),
        new KeyValuePair<Via, string>(Via.Estabelecimento, "Via Estabelecimento")
    });
    /// <summary>
    /// Upper-case text, unlike the mixed-case total labels further down; NaoIdentificado below is
    /// the shorter form without the word for consumer.
    /// </summary>
    public const string ConsumidorNaoIdentificado = "CONSUMIDOR NÃO IDENTIFICADO";
    /// <summary>
    /// Contingency codes are strings, so any comparison is textual: a value of "09" does not equal
    /// Contingencia, and neither does the number 9.
    /// </summary>
    public const string Contingencia = "9";
    public const string ContingenciaEpec = "4";
    /// <summary>
    /// Labels ending in "R$" already carry the currency sign, so only the amount needs to follow
    /// them.
    /// </summary>
    public const string DescontoDesc = "Desconto R$";
    /// <summary>
    /// Discount and surcharge on the subtotal get labels of their own, separate from
    /// TotalDescAcrescItem, which covers discounts and surcharges per item.
    /// </summary>
    public const string DescontoSubtotal = "Desconto sobre subtotal";
    public const string FormaPagamentoDesc = "FORMA DE PAGAMENTO";
    public const string FreteDesc = "Frete R$";
    /// <summary>
    /// Ambiente de Homologação
    /// </summary>
    public const string HomologationEnvironment = "2";
    /// <summary>Dictionary contendo as URLs para consulta de NFC-e em ambiente de homologação, organizado por UF</summary>
    public static readonly ImmutableDictionary<string, string> HomologationQueryUrls = ImmutableDictionary.CreateRange(new[]
    {
        new KeyValuePair<string, string>(Amazonas, "http://homnfce.sefaz.am.gov.br/nfceweb/formConsulta.do"),
        new KeyValuePair<string, string>(SaoPaulo, "https://www.homologacao.nfce.fazenda.sp.gov.br/NFCeConsultaPublica/Paginas/ConsultaPublica.aspx"),
        new KeyValuePair<string, string>(Roraima, "http://200.174.88.103:8080/nfce/servlet/wp_consulta_nfce"),
        new KeyValuePair<string, string>(RioJaneiro, "http://nfce.fazenda.rj.gov.br/consulta"),
        new KeyValuePair<string, string>(Paraiba, "https://www5.receita.pb.gov.br/atf/seg/SEGf_AcessarFuncao.jsp?cdFuncao=FIS_1410"),
        new KeyValuePair<string, string>(Acre, "http://sefaznet.ac.gov.br/nfce/consulta.xhtml"),
        new KeyValuePair<string, string>(Alagoas, "http://nfce.sefaz.al.gov.br/consultaNFCe.htm")
    });
    /// <summary>
    /// Being const, this long text is inlined into every assembly that reads it, so changing it
    /// means rebuilding those callers as well as this project.
    /// </summary>
    public const string logoBeltaro = "iVBORw0KGgoAAAANSUhEUgAAAF0AAAA3CAYAAABuHkb/AAAABGdBTUEAALGPC/xhBQAAAAlwSFlzAAAuIgAALiIBquLdkgAAAAd0SU1FB+AEARUVNJtAA70AAAfFSURBVHhe7VtZTFRXGB40tnHroulD0yZtH7okTV+6kDZNH7qksW3SJa02TVsUERVEERfEBcENUFkEVJRBARFBEcQFWYpYQW1s2vSl6WKb6JupKVLU2tgKp9935vx0nDgwl5mBS3q/5Mu5Z7v33G/++c9/zr3X5cDBiEd6evqEZcuWjY2MjDQlDsKCjRs36nTFihXTZsyYocAbusBBeLFp06a3oqKiVGxsrKYpdhAOrFu3zpWTkzMuJiamd9asWWrOnDlq7ty5JabaQahRUlLi6u3tjVi5cuXl6Ohoiq1Fh0+/LzEx0bRyEDLAneg0Pz//DN0KxSYh9vu6wkFogQnT5Xa7R23evPlUfHy8uBS1YMGCVtPEQagB0SevWrXqItyKmjlzphY8Li7uZlpa2pjk5GTTykFQKCgo0OnWrVtHp6amTk1KSlIQWAsOsbXoq1evfkg3chAcysvLzZEWfgqEvrV48WKVkpKi5s2bp8UmMXFuYxtYvm7rwCKampp0Wl9f/xFYuG/fvouw8D+zsrJozYpWvnDhQjV79mxt5chf0B0cBAcIf6OxsVEdPnxYQXRVXFysEK0o+nBYtV78cAKdP39+T15e3nj8GKang0GjublZi37s2DF18OBBVVpaqrDUV5hA+yycosO/f2q6OAgGENwFwV8Be48fP66tvaKiQuXm5jIk7IvH4dfrTRcHoQAEj2hoaHgMol89evSoqqmp0ZbOZT6tfMmSJWrnzp0TN2zYYHo4CAkguk4h/AW6GK466VIYtWBSXaorHYQH586dc3mHh/TrO3bsyDPVDsIBRCjVssynpTN62b59u0I4+a5p4iCUQDwex2iFYlN0+nMs/9WWLVtUVVUVo5t3TFMHwQKRiQvh4DMiuEQssHq9/KfoZWVlqra2Vh05cuQ99kGq+zoYBBiRdHd3R0DkLlo2xeZiiCm3ANLT07Xou3btUtXV1aquro7CT2VfR/hBAJatU1j3eYpMl8KUoSIn0+TkZLV27VotutvtVpWVlTqcPHToEON53dkR3gJkKb9o0aIiWXVSdHkEx/0WRi7r169XWPozTld79uxR+/fv127GCK+fUDvCWwBEjaQrEQsX0RMSErRrgZ9XGRkZ2tIRNmq/zglVREdEQ1fzBc+FH0Cf04Ef8HkmXMdksWqSEyh/AFo86rVr4STKlWlBQYG2dIrODTEunig6BNfbBuCvPK9j8X4AH+3q7OwcBaGviOB0L7RuCs4ULkfvMNK1ZGdnq8LCQu3Ty8vLtaVTdGPlepOMWwc4vgTxRzsW7weYJKslQpFJk+EhU28r5546XUtRUZHavXu32rt3r/bpJoJRDQ0NiruTJI9R1o0fY5Jj8T7ABPmZuBVaOFPuJlJwWjk3t+DLr2VmZp6F4JXw5VmlpaVLMYkmwspTEL3kQtgDsPBvmpqaelpbW9WJEycU05aWForfA9czxlzu/401a9a4INgYEZqWTvFp4cbKr2DyrIHgT5ouGrBuc+RBV1eXOfIAQr99Cmhvb78JqpMnT9Ly20x1H0aBd3kOLSMCHOc5HHmAuAcoOgXnQ2ZadlJS0jW4lOmmSVDo6OioPX369PW2trYzpqgPHeDfnkPLKAP53l6Fzo0wICQ8HxMTo+TtrOXLlyekpKTQkFxwMbpNMIDVu2D0EbB2U/IfKBr5nM5Zg/S9BY5mwUgCLDyVFo7wcBti9ImmeEggwj2vc9bAV8j4NPx1nRtBQBhojjzAhGmOhgbBiO5gkBhq0V8C48EskBse08BA3466F0wD79G5wPExGO05tAeCEZ1+/AnP4YCYAtL3y/V8yYeSk8H+wA2lXvCKzgWGT0C5hm0gAxqM6Nkg+9Jq/YHRQDso16Fo18BOkEHuX6DUkS+C/sA6adfCggEwCZT2X7HALpBBDUb0RpB9v9S5O4MhqVzjJ5AuQodlJuU6wdsaydsWJD6IAqUdXVN/+B1ku9tXMDaA3EA4RH8VlPMP9O7ZWPAqyLaXWdAP6kA5rz/39gMobR5hgZ0gAwuH6D0g63/WuYHxNCjj4WTrD/yHXAfZ7h/Qd2IVt0d+yAK7QQYXatGfBVlHHz7QBOmNWpD96Br6wwRQzv8dCwxeBllO5rLAjpABhlr0z0HWcaK0slrl03X247eY4vv94Q1Qxl8M8seVPOcP20IGGWrRU0HW0Q0MJJ43+Kkx+3E/KJB++aDcQ7dJ+UNbueaQQwYcatG5iGEdRbcCjoP96KsDFY5bp3IfdDcPgLaGDHYwH7PbRfQMUO6D1m57MDzjYGN0zhrsIDpXumzvzV9AW4PfPnKgXMRYxXCLfjfIdnQpjMv5biH7kjmgbcF3rTlILs2tYrhFlxUnJ937WQB4x+ivscCOeBSUQcaywAKGU3TvyZN9vPEjKHUPs8COqARlkE+xIEAMl+hcrcp4uR64E3hd1v+mczbEeFBuguSD2UAeVg+H6NyPl3FyD8YfGDZKO8+3LDYEd/9kkCT3TS6BfOeAn3tkgtwR9MZQi/4gKOP7A/Qdjy/iQGlPX29LcKevCpSB+tL3QWIzyHLul/siHWSdVdFfANnvTqJ/DbKOE2egr41434+tQYv6AHSD3Pz/HvwW9F3pyf7Kmzp3Oxg5sE5/N28BspHFyMRXdIlMHte5wHEWDHSnM8xwuf4FOxy1W3OFnWwAAAAASUVORK5CYII";
    public const string NaoIdentificado = "NÃO IDENTIFICADO";
    /// <summary>
    /// Paraiba, RioJaneiro, Acre and Alagoas map to the same address in both query tables; only
    /// Amazonas, SaoPaulo and Roraima have separate production and homologation addresses.
    /// </summary>
    public const string Paraiba = "PB";
    /// <summary>
    /// Ambiente de Produção
    /// </summary>
    public const string ProductionEnvironment = "1";
    /// <summary>Dictionary contendo as URLs para consulta de NFC-e em ambiente de produção, organizado por UF</summary>
    public static readonly ImmutableDictionary<string, string> ProductionQueryUrls = ImmutableDictionary.CreateRange(new[]
    {
        new KeyValuePair<string, string>(Amazonas, "http://sistemas.sefaz.am.gov.br/nfceweb/formConsulta.do"),
        new KeyValuePair<string, string>(SaoPaulo, "https://www.nfce.fazenda.sp.gov.br/NFCeConsultaPublica/Paginas/ConsultaPublica.aspx"),
        new KeyValuePair<string, string>(Roraima, "https://www.sefaz.rr.gov.br/nfce/servlet/wp_consulta_nfce"),
        new KeyValuePair<string, string>(RioJaneiro, "http://nfce.fazenda.rj.gov.br/consulta"),
        new KeyValuePair<string, string>(Paraiba, "https://www5.receita.pb.gov.br/atf/seg/SEGf_AcessarFuncao.jsp?cdFuncao=FIS_1410"),
        new KeyValuePair<string, string>(Acre, "http://sefaznet.ac.gov.br/nfce/consulta.xhtml"),
        new KeyValuePair<string, string>(Alagoas, "http://nfce.sefaz.al.gov.br/consultaNFCe.htm")
    });
    /// <summary>
    /// A count rather than a money amount, which is why this label has no "R$" suffix.
    /// </summary>
    public const string QtdeTotalItensDesc = "Qtde. total de itens";
    public const string RioJaneiro = "RJ";
    public const string Roraima = "RR";
    /// <summary>
    /// The query tables above use this and other state codes declared after them; that works
    /// because const values are fixed at compile time, whereas a static readonly field read before
    /// its own initializer ran would still hold null.
    /// </summary>
    public const string SaoPaulo = "SP";
    public const string TotalBrutoItens = "Total Bruto de Itens";
    /// <summary>
    /// Per-item discounts and surcharges share one label, while the subtotal versions use separate
    /// labels, AcrescimoSubtotal and DescontoSubtotal.
    /// </summary>
    public const string TotalDescAcrescItem = "Total de descontos/acréscimos sobre item";
    public const string TrocoDesc = "Troco R$";
    public const string ValorItensDesc = "Valor itens R$";
    public const string ValorOutrosDesc = "Valor outros (+) R$";
    /// <summary>
    /// Upper case, like FormaPagamentoDesc, unlike the other "R$" labels such as TrocoDesc and
    /// ValorTotalDesc.
    /// </summary>
    public const string ValorPagoDesc = "VALOR PAGO R$";
    /// <summary>
    /// The payment table that follows uses two-digit string keys, so a code read as "1" or as the
    /// number 1 does not find "01"; codes 06 to 09 and 25 to 89 have no entry, and a repeated key
    /// with a different value would make ImmutableDictionary.CreateRange throw, failing the type
    /// initializer on first use of Consts.
    /// </summary>
    public const string ValorTotalDesc = "Valor total R$";
    /// <summary>
    /// Tradução dos códigos no XML para forma de pagamento de acordo com o Anexo III da Nota Técnica 2025.01
    /// </summary>
    public static readonly ImmutableDictionary<string, string> MethodsOfPayment = ImmutableDictionary.CreateRange(new[]
    {
        new KeyValuePair<string, string>("01", "Dinheiro"),
        new KeyValuePair<string, string>("02", "Cheque"),
        new KeyValuePair<string, string>("03", "Cartão de Crédito"),
        new KeyValuePair<string, string>("04", "Cartão de Débito"),
        new KeyValuePair<string, string>("05", "Cartão da Loja (Private Label), Crediário Digital, Outros Crediários"),
        new KeyValuePair<string, string>("10", "Vale Alimentação"),
        new KeyValuePair<string, string>("11", "Vale Refeição"),
        new KeyValuePair<string, string>("12", "Vale Presente"),
        new KeyValuePair<string, string>("13", "Vale Combustível"),
        new KeyValuePair<string, string>("14", "Duplicata Mercantil"),
        new KeyValuePair<string, string>("15", "Boleto Bancário"),
        new KeyValuePair<string, string>("16", "Depósito Bancário"),
        new KeyValuePair<string, string>("17", "Pagamento Instantâneo (PIX) – Dinâmico"),
        new KeyValuePair<string, string>("18", "TED (Transferência Eletrônica Disponível)"),
        new KeyValuePair<string, string>("19", "Programa de Fidelidade, Cashback ou Crédito Virtual"),
        new KeyValuePair<string, string>("20", "Pagamento Instantâneo (PIX) – Estático"),
        new KeyValuePair<string, string>("21", "Crédito em Loja"),
        new KeyValuePair<string, string>("22", "Pagamento eletrônico NÃO informado por falha de hardware"),
        new KeyValuePair<string, string>("23", "Pagamento Instantâneo (PIX) – Automático"),
        new KeyValuePair<string, string>("24", "TEF – Book Transfer"),
        new KeyValuePair<string, string>("90", "Sem Pagamento"),
        new KeyValuePair<string, string>("91", "Pagamento Posterior"),
        new KeyValuePair<string, string>("99", "Outros")
    });
}
