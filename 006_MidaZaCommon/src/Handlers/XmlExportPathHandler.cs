/*
 * Turns an export-path string into the folder and file name of a stored XML, downloads it from the
 * blob repository and returns its content, unzipping it when the path's flag says so.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;

using System;
using System.Linq;
using System.Threading.Tasks;

namespace MidaZa.Common.Handlers
{
    public class XmlExportPathHandler : IXmlExportPathHandler
    {
        private readonly IBlobRepository _blobRepositoryS3;
        private static string DecodeXmlDistribuicao(BlobInfo xmlDistribuicaoFile, string xmlExportPath)
        {
            // For "1|bucket|env|cnpj/yyyy/MM|file|true->MidaZa", splitting on "|" and "->" makes
            // the sixth token "true", the zip flag.
            string[] keyValues = xmlExportPath.Split(new string[] { "|", "->" }, StringSplitOptions.RemoveEmptyEntries);
            // With fewer than six tokens this takes the last one present. Any text bool.TryParse
            // rejects leaves the flag false, so the content is returned as stored.
            var isZip = keyValues.Take(6).LastOrDefault();

            bool.TryParse(isZip, out bool isToDecompactZip);

            if (!isToDecompactZip)
                return xmlDistribuicaoFile.Content;

            var xml = xmlDistribuicaoFile.Content.DecodeToZIP();
            return xml;
        }
        public async Task<string> GetXmlDistribuicaoAsync(string xmlExportPath)
        {
            // Processa as informações e retorna essa pasta
            string[] xmlDistribuicaoExportKeyValues = xmlExportPath.Split(new string[] { "|", "/" }, StringSplitOptions.RemoveEmptyEntries);

            // For "1|bucket|env|cnpj/yyyy/MM|file|true->MidaZa" the split gives eight tokens:
            // folder bucket/env/cnpj/yyyy/MM and file name "file". Seven or fewer tokens mean no
            // download and an empty string.
            if (xmlDistribuicaoExportKeyValues.Length <= 7)
                return string.Empty;

            var folderToAuthorized = $"{xmlDistribuicaoExportKeyValues[1]}/{xmlDistribuicaoExportKeyValues[2]}/{xmlDistribuicaoExportKeyValues[3]}/{xmlDistribuicaoExportKeyValues[4]}/{xmlDistribuicaoExportKeyValues[5]}";
            var fileName = $"{xmlDistribuicaoExportKeyValues[6]}";

            var xmlDistribuicaoFile = await _blobRepositoryS3.DownloadAsync(folderToAuthorized, fileName);

            var xml = DecodeXmlDistribuicao(xmlDistribuicaoFile, xmlExportPath);

            return xml;
        }

        public XmlExportPathHandler(IBlobRepository blobRepositoryS3)
        {
            _blobRepositoryS3 = blobRepositoryS3;
        }
    }
}
