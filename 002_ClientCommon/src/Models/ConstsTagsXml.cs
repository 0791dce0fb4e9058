/*
 * Element and attribute names used with fiscal XML documents. XML names are case-sensitive, so
 * mixed forms such as ProcInutNFe and retInutNFe must match the document exactly.
 */
namespace Client.Common.Models
{
    public static class ConstsTagsXml
    {
        public const string TagNfeProc = "nfeProc";
        public const string ProtNfeTag = "protNFe";
        public const string SignatureNfeTag = "Signature";
        public const string TagChaveNfe = "chNFe";
        public const string TagCnpj = "CNPJ";
        public const string TagMod = "mod";
        public const string TagSerie = "serie";
        public const string TagVersao = "versao";
        public const string TagProcInutNfe = "ProcInutNFe";
        public const string TagretInutNfe = "retInutNFe";
        public const string TagJustificativa = "xJust";
        public const string TagChaveCfeASerCancelada = "chCanc";
        public const string TagCfe = "CFe";
        public const string TagQrCode = "qrCode";
    }
}
