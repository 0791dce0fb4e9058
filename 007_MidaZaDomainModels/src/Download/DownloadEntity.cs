/*
 * Full download record. It extends DownloadEntityBase, which supplies container, status, total and
 * URL. On top of that it adds the CNPJ, date window, note number range, series and enum filters
 * that describe the request, plus multi-zip settings and an optional timestamp.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MidaZa.Domain.Enums;
using MidaZa.Domain.Models.SystemManager;

namespace MidaZa.Domain.Models.Download
{
    [ExcludeFromCodeCoverage]
    public class DownloadEntity : DownloadEntityBase
    {
        public string Cnpj { get; set; }
        public string ContainerMulti { get; set; }
        /// <summary>
        /// DataFinal and DataInicial are plain DateTime values, and nothing here checks their
        /// order.
        /// </summary>
        public DateTime DataFinal { get; set; }
        public DateTime DataInicial { get; set; }
        public string Email { get; set; }
        public string IdDownload { get; set; }
        public bool MultiZip { get; set; }
        /// <summary>
        /// NfNumeroFim and NfNumeroIni are longs that default to 0.
        /// </summary>
        public long NfNumeroFim { get; set; }
        public long NfNumeroIni { get; set; }
        public string NfSerie { get; set; }
        public StatusNota StatusNota { get; set; }
        /// <summary>
        /// Timestamp is nullable, so an unset value stays distinct from any real time.
        /// </summary>
        public DateTimeOffset? Timestamp { get; set; }
        public TipoDataDownload TipoDataDownload { get; set; }
        public TipoDownload TipoDownload { get; set; }
        public TipoProduto TipoProduto { get; set; }
    }
}
