/*
 * Validates an XDocument against cached XmlReaderSettings. The public Validate builds a key from
 * the action schema and the schema version, with a "_v" suffix when versionNt is given. It looks
 * the settings up in the caller's dictionary and then reads the document through a validating
 * XmlReader. Any failure comes out as XmlSchemaValidationException.
 */
using Client.Common.Models;
using MidaZa.Domain.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Client.Helpers
{
    public static class ValidationSchemaHelper
    {
        /// <summary>
        /// The document is serialized without formatting and loaded through a reader built from the
        /// given settings, so validation happens during XmlDocument.Load. The loaded XmlDocument is
        /// then discarded.
        /// </summary>
        private static void Validate(this XDocument document, XmlReaderSettings settings)
        {
            var xmlToValidate = document.ToString(SaveOptions.DisableFormatting);
            var xmlDocument = new XmlDocument();
            using var schemaReader = new StringReader(xmlToValidate);
            using var reader = XmlReader.Create(schemaReader, settings);
        
            xmlDocument.Load(reader);
        }

        public static void Validate(XDocument document, SefazActionSchema sefazActionSchema, string schemaVersion, string versionNt, IDictionary<Tuple<SefazActionSchema, string>, XmlReaderSettings> schemaCacheDict)
        {
            if (!string.IsNullOrEmpty(versionNt))
            {
                // For example, schemaVersion "4.00" with versionNt "2020" gives the key version
                // "4.00_v2020", and with no versionNt the key is just "4.00".
                versionNt = $"_v{versionNt}";
            }
            try
            {
                if (!schemaCacheDict.TryGetValue(new Tuple<SefazActionSchema, string>(sefazActionSchema, schemaVersion + versionNt), out var cachedSettings))
                {
                    // When the dictionary has no settings for the key, the method returns without
                    // validating and without throwing.
                    return;
                }
                document.Validate(cachedSettings);
            }
            catch (Exception e)
            {
                // Any exception, including one from Load, is rethrown as
                // XmlSchemaValidationException. Only its message is carried over, with the NFe
                // namespace prefix replaced by "Falha de Schema em ".
                throw new XmlSchemaValidationException(e.Message.Replace("http://www.portalfiscal.inf.br/nfe:", "Falha de Schema em "));
            }

        }
    }
}
