/*
 * Sealed filter description for a download. It has the same CNPJ, date, number range, series and
 * enum fields as DownloadEntity, but no container, status, URL, email or timestamp.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MidaZa.Domain.Enums;
using MidaZa.Domain.Models.SystemManager;

namespace MidaZa.Domain.Models.Download
{

    [ExcludeFromCodeCoverage]
    public sealed class DownloadMetadata : ManagerType
    {
        public string Cnpj { get; set; }
        public DateTime DataFinal { get; set; }
        public DateTime DataInicial { get; set; }
        /// <summary>
        /// NfNumeroFim and NfNumeroIni are longs that default to 0. No order between them is
        /// enforced here.
        /// </summary>
        public long NfNumeroFim { get; set; }
        public long NfNumeroIni { get; set; }
        public string NfSerie { get; set; }
        public StatusNota StatusNota { get; set; }
        public TipoDataDownload TipoDataDownload { get; set; }
        public TipoDownload TipoDownload { get; set; }
        public TipoProduto TipoProduto { get; set; }
    }

}
