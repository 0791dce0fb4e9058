namespace Client.Common.Models.Configuracoes
{
    /// <summary>
    /// Authentication settings; Ambiente and IsOnRenrilix are numeric codes whose meanings are not
    /// defined here.
    /// </summary>
    public class AuthConfig
    {
        public int Ambiente { get; set; }
        public string CustomAuthUrl { get; set; }
        public byte IsOnRenrilix { get; set; }
        public string Senha { get; set; }
        public string Usuario { get; set; }
    }
}
