namespace Client.Common.Models
{
    /// <summary>
    /// Zero is Nfce, so an unset value reads as NFC-e.
    /// </summary>
    public enum TipoSolicitacaoVenda
    {
        Nfce = 0,
        Cfe = 1
    }
}
