/*
 * Download record spanning several CNPJs. It lists the containers and table keys involved, a
 * multi-zip target and the counters TotalCnpjs, TotalFinish and TotalZero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Download
{

    [ExcludeFromCodeCoverage]
    public class DownloadMultiEntity : DownloadEntityBase
    {
        /// <summary>
        /// BlobFileContainers and BlobFileKeys are single strings, kept alongside the Containers
        /// and Keys sequences.
        /// </summary>
        public string BlobFileContainers { get; set; }
        public string BlobFileKeys { get; set; }
        public string ContainerMulti { get; set; }
        /// <summary>
        /// Neither sequence is initialised here, so both stay null until set.
        /// </summary>
        public IEnumerable<string> Containers { get; set; }
        public IEnumerable<DownloadTableBase> Keys { get; set; }
        public bool MultiZip { get; set; }
        public DateTimeOffset? Timestamp { get; set; }
        public int TotalCnpjs { get; set; }
        public int TotalFinish { get; set; }
        public int TotalZero { get; set; }
    }
}
