/*
 * Shared state of a stored note: identity fields, a number range, status, timestamps and several
 * XML payload strings. Cnpj, Numero, Serie and Idproduto have protected setters, so after
 * construction only this class and its subclasses can change them. The other fields stay publicly
 * settable.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class NotaEntityBase
    {
        public string Cnpj { get; protected set; }
        public int Idproduto { get; protected set; }
        public int InternalSourceSystem { get; set; }

        public NotaEntityBase(string cnpj, long numero, string serie, int idproduto, bool possuiAgendamento = false, int internalSourceSystem = 0)
        {
            Cnpj = cnpj;
            Numero = numero;
            Serie = serie;
            Idproduto = idproduto;
            // Seeds the start of the range with the note's own number. NumeroFinal is not set and
            // stays 0 until assigned, so numero 15 gives Numero 15, NumeroInicial 15 and
            // NumeroFinal 0.
            NumeroInicial = numero;
            this.PossuiAgendamento = possuiAgendamento;
            this.InternalSourceSystem = internalSourceSystem;
        }

        public long Numero { get; protected set; }

        public long NumeroFinal { get; set; }

        public long NumeroInicial { get; set; }

        public bool PossuiAgendamento { get; set; }

        public string Serie { get; protected set; }

        public int StatusMide { get; set; }

        public DateTimeOffset TimestampUtc { get; set; }

        public string XJust { get; set; }

        public string XmlDistribuicao { get; set; }

        public string XmlDistribuicaoEvento { get; set; }

        public string XmlLote { get; set; }

        public string XmlLoteCancelamento { get; set; }

        public string XmlRespostaSefaz { get; set; }

        public string XmlRespostaSefazCancelamento { get; set; }
    }
}
