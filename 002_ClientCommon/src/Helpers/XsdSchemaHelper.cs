/*
 * Preloads XML Schema validation settings and keys them by action and version string. Each entry
 * loads one XSD file from the ValidateSchema directory, so a caller looks up the action and
 * version of a document and reads it with the matching settings. Authorization has several
 * versions, while cancellation has a single entry keyed with a null version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Client.Common.Models;
using Client.Tools.IO;

namespace Client.Common.Helpers
{
    public static class XsdSchemaHelper
    {
        /// <summary>
        /// Schemas.Add loads the file immediately and takes the target namespace from the schema
        /// itself. A missing or invalid file therefore throws while InitializeSchemaFiles builds
        /// the dictionary.
        /// </summary>
        private static XmlReaderSettings GetXmlReaderSettings(string schemaFile)
        {
            var path = Path.Combine(AppDirectories.ValidateSchema, schemaFile);

            var settings = new XmlReaderSettings();
            settings.Schemas.Add(null, path);
            // The URL resolver lets include and import references inside a schema load from disk.
            settings.Schemas.XmlResolver = new XmlUrlResolver();
            settings.ValidationType = ValidationType.Schema;

            return settings;
        }

        public static IDictionary<Tuple<SefazActionSchema, string>, XmlReaderSettings> InitializeSchemaFiles()
        {
            // The switch is set before any settings are built, so the default resolver is allowed
            // while the schemas load.
            AppContext.SetSwitch("Switch.System.Xml.AllowDefaultResolver", true);

            // Tuple keys compare by value, so a lookup needs a new tuple with the same enum and
            // exactly the same version string. For example, "4.00" and "4.00_v1.30" are separate
            // entries.
            return new Dictionary<Tuple<SefazActionSchema, string>, XmlReaderSettings>
            {
                { new Tuple<SefazActionSchema, string>(SefazActionSchema.Autorizacao, "4.00"), GetXmlReaderSettings("nfe_v4.00.xsd") },
                { new Tuple<SefazActionSchema, string>(SefazActionSchema.Autorizacao, "4.00_v1.30"), GetXmlReaderSettings("nfe_v4.00_v1.30.xsd") },
                { new Tuple<SefazActionSchema, string>(SefazActionSchema.Autorizacao, "0.06"), GetXmlReaderSettings("xsdmov_v0.06.xsd") },
                { new Tuple<SefazActionSchema, string>(SefazActionSchema.Autorizacao, "0.07"), GetXmlReaderSettings("xsdmov_v0.07.xsd") },
                { new Tuple<SefazActionSchema, string>(SefazActionSchema.Autorizacao, "0.08"), GetXmlReaderSettings("xsdmov_v0.08.xsd") },
                { new Tuple<SefazActionSchema, string>(SefazActionSchema.Autorizacao, "0.09"), GetXmlReaderSettings("xsdmov_v0.09.xsd") },
                { new Tuple<SefazActionSchema, string>(SefazActionSchema.Autorizacao, "0.10"), GetXmlReaderSettings("xsdmov_v0.10.xsd") },
                { new Tuple<SefazActionSchema, string>(SefazActionSchema.Cancelamento, null), GetXmlReaderSettings("xsdcancelamento.xsd") },
            };
        }
    }
}
