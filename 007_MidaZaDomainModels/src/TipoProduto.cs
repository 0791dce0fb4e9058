namespace MidaZa.Domain.Models
{
    /// <summary>
    /// Product id of a document, as the issuer's product list (1 NF-e, 2 NFC-e, 7 CF-e) and the
    /// id_produto columns hold it. The same product is spelled several ways by the callers; those
    /// spellings are aliases of one value.
    /// </summary>
    public enum TipoProduto
    {
        NFe = 1,
        NFE = NFe,
        Nfe = NFe,
        Venda = NFe,
        eVeiculo = NFe,

        NFCe = 2,
        NFCE = NFCe,
        Nfce = NFCe,
        nfce = NFCe,
        eNFCe = NFCe,
        ClientNFCe = NFCe,
        CanNFCe = NFCe,
        ConNFCe = NFCe,
        Servico = NFCe,

        NFSe = 3,
        nfse = NFSe,

        MID = 4,

        CfeNfce = 6,

        CFe = 7,
        Cfe = CFe,
        CFCE = CFe,
        SAT = CFe,
        AutorizacaoCfeSat = CFe,
        NFCOM = CFe
    }
}
