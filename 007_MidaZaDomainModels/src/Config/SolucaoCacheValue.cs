/*
 * A CacheValueBase entry for one Solucao. It has an int Id, descriptive strings, a GestaoCrm flag,
 * a DadosResponsavelTecnico contact, and a DadosCsrt collection that stays null until assigned.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class SolucaoCacheValue : CacheValueBase
    {
        public string CnpjSoftwareHouse { get; set; }

        public ICollection<DadosCsrt> CsrtList { get; set; }

        public string Desc { get; set; }

        public string Email { get; set; }

        public bool GestaoCrm { get; set; }

        public int Id { get; set; }

        public DadosResponsavelTecnico ResponsavelTecnico { get; set; }

        public string Vertical { get; set; }
    }
}
