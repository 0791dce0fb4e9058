/*
 * Flat record of a SAT submission: received JSON, SAT return and XML, note number, series,
 * protocol, authorization key and URL, status, session and timestamp.
 */
using System;

namespace Client.Common.External.Model
{
    public class Json
    {
        public string API { get; set; }
        public string chave_autorizacao { get; set; }
        /// <summary>
        /// Non-nullable, so it holds DateTime.MinValue when it is never set.
        /// </summary>
        public DateTime data { get; set; }
        public long Id_json { get; set; }
        public string jsonRecebido { get; set; }
        public string nCFe_SAT { get; set; }
        public string numeroNota { get; set; }
        public string protocolo { get; set; }
        public string retornoSAT { get; set; }
        public string serie { get; set; }
        public int Session { get; set; }
        public string status { get; set; }
        public string URL_Autorizacao { get; set; }
        public string xmlSAT { get; set; }
    }
}
