/*
 * Holds a validator access key, CNPJ and identifier, plus a non-nullable long IdFila and int
 * IdReferenciaClient.
 */
namespace Client.Common.Models.IntegradorFiscal
{
    public class VerificarStatusValidadorEntity
    {
        public string ChaveAcessoValidador { get; set; }
        public string CNPJ { get; set; }
        public string Identificador { get; set; }
        public long IdFila { get; set; }
        public int IdReferenciaClient { get; set; }
    }
}
