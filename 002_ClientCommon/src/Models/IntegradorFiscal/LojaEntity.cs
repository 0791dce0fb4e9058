/*
 * Store and POS codes with an optional id. Parametros nests more LojaEntity entries.
 */
using System.Collections.Generic;
namespace Client.Common.Models.IntegradorFiscal
{
    public class LojaEntity
    {
        public string CodigoLoja { get; set; }
        public string CodigoPdv { get; set; }
        public int? Id { get; set; }
        public List<LojaEntity> Parametros { get; set; }
    }
}
