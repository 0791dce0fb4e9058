/*
 * Builds the small authorised documents the tests parse and print: an NF-e/NFC-e wrapped in
 * nfeProc with its protNFe, a SAT CF-e, and a CF-e cancellation. Each is an interpolated raw
 * string where only the access key, the issuer name and, for the NF-e, the model are filled in.
 * Everything else is fixed, so tests that read numbers, dates or totals depend on the values
 * written here. The strings keep line breaks between groups, and the distribution test expects the
 * code under test to remove them.
 */
namespace Client.Tests.Danfe;

/// <summary>Small authorised notes: an NF-e/NFC-e (model 55/65, layout 4.00), a SAT CF-e and its cancellation, one item of 12,34.</summary>
internal static class NotaXml
{
    /// <summary>
    /// chave fills both infNFe's Id, after the NFe prefix, and protNFe's chNFe, so the key can be
    /// read from either place. The figures agree with each other: 2 units at 6.17 give vProd 12.34,
    /// 18% ICMS on 12.34 is 2.22, and 20.00 paid for 12.34 leaves 7.66 change. cStat 100 appears
    /// only in the protocol, nNF is 123, and dhEmi carries the -03:00 offset.
    /// </summary>
    public static string Nfe(string modelo, string chave, string emitente) => $"""
        <nfeProc xmlns="http://www.portalfiscal.inf.br/nfe" versao="4.00"><NFe><infNFe Id="NFe{chave}" versao="4.00">
        <ide><cUF>35</cUF><natOp>VENDA</natOp><mod>{modelo}</mod><serie>1</serie><nNF>123</nNF><dhEmi>2025-01-10T10:20:30-03:00</dhEmi><tpNF>1</tpNF><tpEmis>1</tpEmis><tpAmb>2</tpAmb></ide>
        <emit><CNPJ>12345678000195</CNPJ><xNome>{emitente}</xNome><enderEmit><xLgr>Rua A</xLgr><nro>10</nro><xBairro>Centro</xBairro><xMun>São Paulo</xMun><UF>SP</UF><CEP>01001000</CEP><xPais>Brasil</xPais></enderEmit><IE>111222333444</IE></emit>
        <det nItem="1"><prod><cProd>1</cProd><xProd>Pão</xProd><NCM>19059090</NCM><CFOP>5102</CFOP><uCom>UN</uCom><qCom>2.0000</qCom><vUnCom>6.1700</vUnCom><vProd>12.34</vProd><uTrib>UN</uTrib><qTrib>2.0000</qTrib><vUnTrib>6.1700</vUnTrib></prod>
        <imposto><vTotTrib>1.00</vTotTrib><ICMS><ICMS00><orig>0</orig><CST>00</CST><vBC>12.34</vBC><pICMS>18.00</pICMS><vICMS>2.22</vICMS></ICMS00></ICMS></imposto></det>
        <total><ICMSTot><vBC>12.34</vBC><vICMS>2.22</vICMS><vICMSDeson>0.00</vICMSDeson><vBCST>0.00</vBCST><vST>0.00</vST><vProd>12.34</vProd><vFrete>0.00</vFrete><vSeg>0.00</vSeg><vDesc>0.00</vDesc><vII>0.00</vII><vIPI>0.00</vIPI><vPIS>0.00</vPIS><vCOFINS>0.00</vCOFINS><vOutro>0.00</vOutro><vNF>12.34</vNF><vTotTrib>1.00</vTotTrib></ICMSTot></total>
        <transp><modFrete>9</modFrete></transp><pag><detPag><tPag>01</tPag><vPag>20.00</vPag></detPag><vTroco>7.66</vTroco></pag></infNFe></NFe>
        <protNFe versao="4.00"><infProt><tpAmb>2</tpAmb><chNFe>{chave}</chNFe><dhRecbto>2025-01-10T10:20:31-03:00</dhRecbto><nProt>135250000000001</nProt><cStat>100</cStat></infProt></protNFe></nfeProc>
        """;

    /// <summary>
    /// The key goes only into infCFe's Id, after a CFe prefix, and there is no protocol. nCFe is
    /// 000123, and vCFe is 12.34 with the same 20.00 payment and 7.66 change as the NF-e.
    /// </summary>
    public static string Cfe(string chave, string emitente) => $"""
        <CFe><infCFe Id="CFe{chave}" versao="0.08">
        <ide><cUF>35</cUF><nCFe>000123</nCFe><dEmi>20250110</dEmi><hEmi>102030</hEmi><tpAmb>1</tpAmb><nserieSAT>900004019</nserieSAT></ide>
        <emit><CNPJ>12345678000195</CNPJ><xNome>{emitente}</xNome><enderEmit><xLgr>Rua A</xLgr><nro>10</nro><xBairro>Centro</xBairro><xMun>São Paulo</xMun><CEP>01001000</CEP></enderEmit><IE>111222333444</IE></emit>
        <dest/><det nItem="1"><prod><cProd>1</cProd><xProd>Pão</xProd><NCM>19059090</NCM><CFOP>5102</CFOP><uCom>UN</uCom><qCom>2.0000</qCom><vUnCom>6.170</vUnCom><vProd>12.34</vProd></prod>
        <imposto><vItem12741>1.00</vItem12741><ICMS><ICMS00><Orig>0</Orig><CST>00</CST><pICMS>18.00</pICMS><vICMS>2.22</vICMS></ICMS00></ICMS></imposto></det>
        <total><ICMSTot><vICMS>2.22</vICMS><vProd>12.34</vProd><vDesc>0.00</vDesc><vPIS>0.00</vPIS><vCOFINS>0.00</vCOFINS><vOutro>0.00</vOutro></ICMSTot><vCFe>12.34</vCFe><vCFeLei12741>1.00</vCFeLei12741></total>
        <pgto><MP><cMP>01</cMP><vMP>20.00</vMP></MP><vTroco>7.66</vTroco></pgto></infCFe></CFe>
        """;

    /// <summary>
    /// chCanc holds the cancelled sale's key and Id holds the cancellation's own key, both with a
    /// CFe prefix. The cancellation is numbered 000124, and it carries only the total, with no
    /// items.
    /// </summary>
    public static string CfeCanc(string chaveCancelada, string chave, string emitente) => $"""
        <CFeCanc><infCFe Id="CFe{chave}" chCanc="CFe{chaveCancelada}" versao="0.08"><dEmi>20250110</dEmi><hEmi>102030</hEmi>
        <ide><cUF>35</cUF><signAC>x</signAC><nCFe>000124</nCFe><dEmi>20250110</dEmi><hEmi>103000</hEmi><nserieSAT>900004019</nserieSAT></ide>
        <emit><CNPJ>12345678000195</CNPJ><xNome>{emitente}</xNome><enderEmit><xLgr>Rua A</xLgr><nro>10</nro><xBairro>Centro</xBairro><xMun>São Paulo</xMun><CEP>01001000</CEP></enderEmit><IE>111222333444</IE></emit>
        <dest/><total><vCFe>12.34</vCFe></total></infCFe></CFeCanc>
        """;
}
