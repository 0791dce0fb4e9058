/*
 * Adds the client XML to NotaEntityBase; its constructor forwards every argument, defaults
 * included, to the base constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class NotaEntity : NotaEntityBase
    {
        public NotaEntity(string cnpj, long numero, string serie, int idproduto, bool possuiAgendamento = false, int internalSourceSystem = 0) : base(cnpj, numero, serie, idproduto, possuiAgendamento, internalSourceSystem)
        {
        }

        public string XmlClient { get; set; }
    }
}
