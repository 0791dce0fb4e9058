/*
 * Property bag with userName and password, CNPJ, Periodo, a byte tpAmb, versao and an XML string;
 * DevolveXml is nullable and may stay unset.
 */
namespace Client.Common.External.Model
{
    public class DadosEFdReinf
    {
        public string CNPJ { get; set; }
        public string CurrentUser { get; set; }
        public bool? DevolveXml { get; set; }
        public string password { get; set; }
        public int Periodo { get; set; }
        public byte tpAmb { get; set; }
        public string userName { get; set; }
        public string versao { get; set; }
        public string XML { get; set; }
    }
}
