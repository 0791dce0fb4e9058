/*
 * Groups a SefazEnvironment, a TipoProduto, a SefazAction, a UF string and a Version string, with
 * no logic or defaults.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class WsSefazConfig
    {
        public SefazEnvironment Enviroment { get; set; }

        public TipoProduto Produto { get; set; }

        public SefazAction SefazActionType { get; set; }

        public string UF { get; set; }

        public string Version { get; set; }
    }
}
