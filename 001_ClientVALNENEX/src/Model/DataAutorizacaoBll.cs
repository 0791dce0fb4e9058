/*
 * Repeats the credential and proxy fields of DadosAutenticacao under lowercase names, and adds
 * bAutenticou, sURL_Utilizada and two nullable lists: url of strings and URL_Autenticada of ints.
 */
using System.Collections.Generic;

namespace Client.VALNENEX.Model
{
    public class DataAutorizacaoBll
    {
        public string? application { get; set; }

        public bool bAutenticou { get; set; }

        public string? password { get; set; }

        public string? proxyDominioUsuario { get; set; }

        public int? proxyPorta { get; set; }

        public string? proxySenhaUsuario { get; set; }

        public string? proxyServidor { get; set; }

        public string? proxyUsuario { get; set; }

        public bool proxyUtiliza { get; set; }

        public string? sURL_Utilizada { get; set; }

        /// <summary>
        /// Both lists are nullable and start null, so a caller must create them before adding
        /// items.
        /// </summary>
        public List<string>? url { get; set; }

        public List<int>? URL_Autenticada { get; set; }

        public string? userName { get; set; }
    }
}
