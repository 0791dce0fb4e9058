/*
 * Extends NotaEntityBase for the contingency flow with a retry count, a work status, and the query
 * and batch response XML. The constructor passes every argument, with the same defaults, straight
 * to the base.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class NotaContingenciaEntity : NotaEntityBase
    {
        /// <summary>
        /// Internal, so it can be read and set only inside this assembly.
        /// </summary>
        internal int ContingenciaStatus { get; set; }

        public NotaContingenciaEntity(string cnpj, long numero, string serie, int idproduto, bool possuiAgendamento = false, int internalSourceSystem = 0) : base(cnpj, numero, serie, idproduto, possuiAgendamento, internalSourceSystem)
        {
        }

        public int RetryAmount { get; set; }

        public ContingenciaWorkingStatus WorkStatus { get; set; }

        public string XmlConsulta { get; set; }

        public string XmlRespostaLote { get; set; }
    }
}
