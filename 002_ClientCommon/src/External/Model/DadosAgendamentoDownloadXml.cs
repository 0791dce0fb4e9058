/*
 * Property bag carrying CNPJ, a DataInicial and DataFinal pair kept as strings, and IdProduto; the
 * nullable Consulta, IdDownload and Status may be left unset.
 */
using System.Collections.Generic;

namespace Client.Common.External.Model
{
    public class DadosAgendamentoDownloadXml
    {
        public string CNPJ { get; set; }
        public bool? Consulta { get; set; }
        /// <summary>
        /// Holds ConsultaAgendamentoDownload entries and starts null, since no constructor creates
        /// the list.
        /// </summary>
        public List<ConsultaAgendamentoDownload> ConsultaLista { get; set; }
        public string DataFinal { get; set; }
        public string DataInicial { get; set; }
        public string Email { get; set; }
        public int? IdDownload { get; set; }
        public int IdProduto { get; set; }
        public string Mensagem { get; set; }
        public int? Status { get; set; }
    }
}
