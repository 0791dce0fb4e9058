/*
 * Stores one EFD-Reinf record together with its request JSON and the batch and response XML. Cnpj,
 * Group, TipoRegistro and the two identifiers are fixed at construction, while Periodo, the status
 * and the payload fields stay settable.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class EfdReinfEntity
    {
        public string Cnpj { get; private set; }

        /// <summary>
        /// Periodo is set here but, unlike the other constructor arguments, keeps a public setter,
        /// so it can change later.
        /// </summary>
        public EfdReinfEntity(string cnpj, int periodo, int group, int tipoRegistro, string idEstabelecimento, string idTerceiro)
        {
            Cnpj = cnpj;
            Periodo = periodo;
            Group = group;
            TipoRegistro = tipoRegistro;
            IdEstabelecimento = idEstabelecimento;
            IdTerceiro = idTerceiro;
        }

        public int Group { get; private set; }

        public string IdEstabelecimento { get; private set; }

        public string IdTerceiro { get; private set; }

        public string JsonRequest { get; set; }

        public int Periodo { get; set; }

        public bool PeriodoFechado { get; set; }

        public int StatusEfdReinf { get; set; }

        public DateTimeOffset TimestampUtc { get; set; }

        public int TipoRegistro { get; private set; }

        public string XmlLote { get; set; }

        public string XmlLoteResponse { get; set; }

        public string XmlResponse { get; set; }
    }
}
