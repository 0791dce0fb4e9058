/*
 * Property bag with a byte codigo, a mensagem and a listaNotas of ListaNfEntradaRetorno entries.
 */
using System.Collections.Generic;

namespace Client.Common.External.Model
{
    public class DadosNfEntradaRetorno
    {
        public byte codigo { get; set; }
        public List<ListaNfEntradaRetorno> listaNotas { get; set; }
        public string mensagem { get; set; }
    }
}
