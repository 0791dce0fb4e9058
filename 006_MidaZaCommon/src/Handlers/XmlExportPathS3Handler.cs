/*
 * Builds, for a note or event XML, both the bucket path it is uploaded to and the pipe-delimited
 * export path that XmlExportPathHandler later parses to download it. The note status picks a
 * bucket type. The bucket type picks a cached parameter whose value is the bucket name, and the
 * environment segment comes from another cached parameter. Year and month come from the access
 * key, or from the receipt time for rejections, and form the cnpj/year/month folder shared by both
 * outputs. Both lookup tables are built in the constructor and only read afterwards.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MidaZa.Common.Handlers
{
    public class XmlExportPathS3Handler
    {
        private const string EnvironmentName = "MidaZa";
        private const string FormatMonth = "MM";
        private const string FormatYear = "yyyy";
        /// <summary>
        /// Maps each bucket type to the cache parameter descriptor whose stored value is that
        /// bucket's name.
        /// </summary>
        private readonly IReadOnlyDictionary<BucketType, ParametroConfigBase> _bucketNames;
        private readonly ICache _cache;
        /// <summary>
        /// Only the six statuses listed in InitializeStatusNotaToS3 have an entry, and any other
        /// status throws KeyNotFoundException in GetUploadDataToS3RepositoryAsync.
        /// </summary>
        private readonly IReadOnlyDictionary<StatusNota, BucketType> _statusNotaBucketType;
        private static (string ano, string mes) GetMesAnoFromChaveAcesso(string chaveAcesso, StatusNota statusNota, DateTimeOffset dataHoraRecebimento)
        {
            // Rejected notes are filed under the year and month they were received, not those in
            // the access key.
            if (statusNota == StatusNota.StatusNotaRejeicao)
            {
                var ano = dataHoraRecebimento.ToString(FormatYear);
                var mes = dataHoraRecebimento.ToString(FormatMonth);
                return (ano, mes);
            }
            else
            {
                // The key holds only a two-digit year at index 2 and the month at index 4, so the
                // century comes from the local clock. For a key whose characters 2 to 5 are
                // "2407", the year is the current century digits followed by "24" and the month is
                // "07". A key shorter than six characters throws ArgumentOutOfRangeException.
                var ano = DateTime.Now.ToString(FormatYear).Substring(0, 2) + chaveAcesso.Substring(2, 2);
                var mes = chaveAcesso.Substring(4, 2);
                return (ano, mes);
            }
        }
        private static string GetXmlExportPath(string bucketName, string bucketEnvironment, string rootPathKeyAccess, string fileName)
        {
            // Example: "1|bucket|env|cnpj/2024/07|file|true->MidaZa". The flag is always "true",
            // and XmlExportPathHandler reads it as "decompress".
            return $"1|{bucketName}|{bucketEnvironment}|{rootPathKeyAccess}|{fileName}|{true.ToString().ToLower()}->{EnvironmentName}";
        }

        private static IReadOnlyDictionary<BucketType, ParametroConfigBase> InitializeBucketNamesToS3()
        {
            return new Dictionary<BucketType, ParametroConfigBase>()
            {
                { BucketType.DefaultXml, ParametroConfigBase.AsBucketName() },
                { BucketType.Rejections, ParametroConfigBase.AsBucketNameRejections() },
                { BucketType.Cancellations, ParametroConfigBase.AsBucketNameCancellations() },
                { BucketType.Events, ParametroConfigBase.AsBucketNameEvents() }
            };
        }
        private static IReadOnlyDictionary<StatusNota, BucketType> InitializeStatusNotaToS3()
        {
            return new Dictionary<StatusNota, BucketType>
            {
                { StatusNota.StatusNotaNaoTransmitidaAssinada, BucketType.DefaultXml },
                { StatusNota.StatusNotaCancelada, BucketType.Cancellations },
                { StatusNota.StatusNotaTransmitidaEConsultadaInutilizada, BucketType.DefaultXml },
                { StatusNota.StatusNotaRejeicao, BucketType.DefaultXml },
                { StatusNota.StatusNotaValidada, BucketType.DefaultXml },
                { StatusNota.StatusNotaEventoAutorizado, BucketType.DefaultXml }
            };
        }
        private async Task<string> GetBucketEnvironmentAsync()
        {
            // The environment segment is the same for every bucket type and is read from the cache
            // on each call.
            var bucketEnviroment = await _cache.GetParametroAntigoAsync(ParametroConfigBase.AsBucketEnviroment());
            return bucketEnviroment.Valor;
        }
        private async Task<string> GetBucketNameAsync(BucketType bucketType)
        {
            var parametroConfigBase = await _cache.GetParametroAntigoAsync(_bucketNames[bucketType]);
            return parametroConfigBase.Valor;
        }
        private async Task<(string bucketPath, string xmlExportPath)> GetBucketPathAndExportPathAsync(string cnpj, string ano, string mes, string fileName, BucketType bucketType)
        {
            var bucketName = await GetBucketNameAsync(bucketType);
            var bucketEnvironment = await GetBucketEnvironmentAsync();
            // The same cnpj/year/month folder feeds both the bucket path and the export path, so
            // the two outputs point at one location.
            var rootPathKeyAccess = $"{cnpj}/{ano}/{mes.ToString().PadLeft(2, '0')}";
            var bucketPath = $"{bucketName}/{bucketEnvironment}/{rootPathKeyAccess}";
            var xmlExportPath = GetXmlExportPath(bucketName, bucketEnvironment, rootPathKeyAccess, fileName);
            return (bucketPath, xmlExportPath);
        }
        private async Task<(string bucketPath, string xmlDistribuicaoExportPath)> GetExportPathAndBucketNameEventAsync(string chaveAcesso, string cnpj, DateTimeOffset dataHoraRecebimento, TipoEvento tipoEvento, int sequencia, BucketType bucketType)
        {
            // Events pass StatusNotaAutorizada, so their year and month always come from the
            // access key, never from the receipt time.
            var (ano, mes) = GetMesAnoFromChaveAcesso(chaveAcesso, StatusNota.StatusNotaAutorizada, dataHoraRecebimento);

            // For event type value 3 and sequence 1, the name is the key followed by "-3-1", so
            // several events on one note get separate files.
            var fileName = $"{chaveAcesso}-{(int)tipoEvento}-{sequencia}";

            var (bucketPath, xmlExportPath) = await GetBucketPathAndExportPathAsync(cnpj, ano, mes, fileName, bucketType);
            return (bucketPath, xmlExportPath);
        }
        private async Task<(string bucketPath, string xmlExportPath)> GetExportPathAndBucketNameNotaAsync(string chaveAcesso, string cnpj, DateTimeOffset dataHoraRecebimento, StatusNota statusNota, BucketType bucketType)
        {
            var (ano, mes) = GetMesAnoFromChaveAcesso(chaveAcesso, statusNota, dataHoraRecebimento);
            // Notes use the bare access key as the file name.
            var (bucketPath, xmlExportPath) = await GetBucketPathAndExportPathAsync(cnpj, ano, mes, chaveAcesso, bucketType);
            return (bucketPath, xmlExportPath);
        }
        public async Task<(string bucketPath, string xmlDistribuicaoExportPath)> GetUploadDataToS3EventsRepositoryAsync(string chaveAcesso, string cnpj, TipoEvento tipoEvento, int sequencia, DateTimeOffset dataHoraRecebimento)
        {
            // Events always go to the Events bucket, whatever the note's status.
            const BucketType bucketType = BucketType.Events;
            var (bucketPath, xmlDistribuicaoExportPath) = await GetExportPathAndBucketNameEventAsync(chaveAcesso, cnpj, dataHoraRecebimento, tipoEvento, sequencia, bucketType);
            return (bucketPath, xmlDistribuicaoExportPath);
        }
        public async Task<(string bucketPath, string xmlDistribuicaoExportPath)> GetUploadDataToS3RepositoryAsync(string chaveAcesso, string cnpj, StatusNota statusNota, DateTimeOffset dataHoraRecebimento)
        {
            var bucketType = _statusNotaBucketType[statusNota];
            var (bucketPath, xmlDistribuicaoExportPath) = await GetExportPathAndBucketNameNotaAsync(chaveAcesso, cnpj, dataHoraRecebimento, statusNota, bucketType);
            return (bucketPath, xmlDistribuicaoExportPath);
        }

        public XmlExportPathS3Handler(ICache cache)
        {
            _cache = cache;
            _statusNotaBucketType = InitializeStatusNotaToS3();
            _bucketNames = InitializeBucketNamesToS3();
        }
    }
}
