/*
 * Property bag for one entry of DadosAgendamentoDownloadXml.ConsultaLista; DataProcessamento is
 * nullable, so it may be absent.
 */
using System;

namespace Client.Common.External.Model
{
    public class ConsultaAgendamentoDownload
    {
        public DateTime? DataProcessamento { get; set; }
        public string EnderecoDownload { get; set; }
        public int IdDownload { get; set; }
        public int LxStatusDownload { get; set; }
        public string StatusProcessamento { get; set; }
    }
}
