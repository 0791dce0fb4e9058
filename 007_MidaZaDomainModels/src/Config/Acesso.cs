/*
 * Plain data holder that links an application, a company and an access group by identifier
 * strings, with an untyped Descricao.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class Acesso
    {
        public object Descricao { get; set; }
        public string UIdAplicacao { get; set; }
        public string UIdEmpresa { get; set; }
        public string UIdGrupoAcesso { get; set; }
    }
}
