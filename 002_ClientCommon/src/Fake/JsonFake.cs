/*
 * Fixed sample requests built from one shared sale body. Venda holds the body's fields without
 * braces. FromNfce wraps it in braces, and FromCfe adds the CF-e fields before closing it.
 * GetDataEmissor is a complete issuer object on its own.
 */
namespace Client.Common.Fake
{
    /// <summary>
    /// Sample requests that warm the caches and the XML schema check before the first real sale:
    /// a one-item NFC-e and CF-e of the SAT emulator's CNPJ in RS (homologation), and that issuer's data.
    /// </summary>
    public static class JsonFake
    {
        /// <summary>
        /// The raw literal drops the leading whitespace up to the closing quotes' indentation. The
        /// body ends without a trailing comma, so both wrappers can close it or extend it.
        /// </summary>
        private const string Venda = """
            "CNPJ":"11111111111111","xNome":"EMULADOR","IE":"0000000000","CRT":"1","UF":"RS","cMun":4314902,"xMun":"Porto Alegre",
            "xLgr":"Rua Teste","nro":"1","xBairro":"Centro","CEP":"90000000","cPais":1058,"xPais":"Brasil",
            "natOp":"VENDA","serie":1,"nNF":1,"dhEmi":"2025-01-10T10:20:30-03:00","TpAmb":2,"tpEmis":9,"tpImp":4,"finNFe":1,"idDest":1,"IndPres":1,
            "dhCont":"2025-01-10T10:20:30-03:00","xJust":"Aquecimento da validacao do schema",
            "ItemNFCeList":[{"nItem":1,"cProd":"1","cEAN":"SEM GTIN","xProd":"ITEM DE TESTE","NCM":"19059090","CFOP":"5102","uCom":"UN","qCom":1,"vUnCom":1.00,"vProd":1.00,
                "cEANTrib":"SEM GTIN","uTrib":"UN","qTrib":1,"vUnTrib":1.00,"IndTot":1,"orig":"0","CST_CSOSN":"102","CST_PIS":"49","CST_COF":"49"}],
            "vProd":1.00,"vNF":1.00,"modFrete":"9","PagNFCeList":[{"TPag":1,"VPag":1.00}]
            """;

        public const string FromNfce = "{" + Venda + "}";

        /// <summary>
        /// The text that follows starts with a comma because Venda ends at its last field.
        /// </summary>
        public const string FromCfe = "{" + Venda + ""","NumeroCaixa":1,"VersaoLayout":"0.08","CNPJ_Software_House":"11111111111111"}""";

        public const string GetDataEmissor = """
            {"CnpjCpf":"11111111111111","RazaoSocial":"EMULADOR","NomeFantasia":"EMULADOR","InscrEstadual":"0000000000","CRT":1,"UF":"RS","CodUF":43,
             "CodMunicipioIBge":"4314902","DescMunicipio":"Porto Alegre","Logradouro":"Rua Teste","Numero":"1","Bairro":"Centro","Cep":"90000000","Pais":1058,
             "Ambiente":2,"Ambiente_Homologacao":1,"VersaoSchemaPadraoNFCe":"4.00","Inativo":0,"Permite_Contingencia":1,"Emissor_Situacao_ProdutosList":[{"Produto":2,"Ativo":1}]}
            """;
    }
}
