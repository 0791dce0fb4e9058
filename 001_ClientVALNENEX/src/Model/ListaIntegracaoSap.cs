/*
 * Wraps one optional Cupomfiscal and an optional list of Cuponsfiscais, and either may be null.
 */
using System.Collections.Generic;
namespace Client.VALNENEX.Model
{
    public class ListaIntegracaoSap
    {
        public Cupomfiscal? cupomfiscal { get; set; }
        public List<Cuponsfiscais>? cuponsfiscais { get; set; }
    }
}
