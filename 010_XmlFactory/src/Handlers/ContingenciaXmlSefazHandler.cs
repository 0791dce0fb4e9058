/*
 * Rebuilds an NF-e/NFC-e XML taken from a payload, wraps a note in an enviNFe batch, and signs its
 * infNFe element. TransformAsync parses the payload XML, strips IBSCBS groups when
 * ConfigurationXml.UtilizaNT2025_002 is off, and finds the NFe element. It then uses the existing
 * QR code to decide whether to rebuild it. For any QR code version other than "3", the old
 * infNFeSupl is dropped, an infRespTec group is added if none has text, and the QR code builder
 * runs. A version "3" note passes through unchanged. GenerateLote and SignAsync act on whole
 * documents.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using XmlFactory.Models;
using XmlFactory.Models.Autorizacao;

namespace XmlFactory.Handlers
{
    [StatusNotaStrategyId(StatusNota.Pendente_TransmissaoContingencia)]
    public class ContingenciaXmlSefazHandler : ComplexXmlSefazHandlerBase<DadosXml>
    {
        // versão do QRCode
        // 3 = QR-Code gerado via contingência totalmente off-line
        private const string version3 = "3";

        private readonly XmlSefazElementFactory _xmlSefazElementFactory;

        /// <summary>
        /// Returns the version found in the qrCode text, or an empty string when the note has none.
        /// Any version other than "3" also removes infNFeSupl so TransformAsync can rebuild it. An
        /// empty result is not "3" either, so a note with no QR code still goes through
        /// regeneration.
        /// </summary>
        private static string ConfigureQrCodeRecaulculation(XElement xml)
        {
            // Text of the qrCode element. A missing element or an empty value means there is no QR
            // code to rebuild.
            string qrCodeValue = xml.GetFirstElementByName("qrCode")?.Value;

            // caso não tenha QR CODE na nota
            if (string.IsNullOrEmpty(qrCodeValue))
                return string.Empty;

            // Pega versão do QR CODE
            string qrCodeVersion = GetQrCodeVersionFromString(qrCodeValue);
            // caso seja versão 3 não realiza recalculo

            if (version3.Equals(qrCodeVersion))
                return qrCodeVersion;

            // excluí tag infNFeSupl
            xml.GetFirstElementByName("infNFeSupl")?.Remove();

            return qrCodeVersion;
        }

        private async Task AssignResponsavelTecnicoInformationAsync(XElement xmlDocument, DataEmissor dataEmissor)
        {
            // An infRespTec that already has text is left untouched. Value joins all descendant
            // text, so an element whose children are all empty counts as missing.
            if (!string.IsNullOrEmpty(xmlDocument.GetFirstElementByName("infRespTec")?.Value))
                return;

            // IdSolucao is read with .Value, so an issuer without a solution id throws
            // InvalidOperationException here.
            var solucaoCache = await Cache.GetSolucaoAsync(dataEmissor.Pessoa.IdSolucao.Value);
            string chaveNota = xmlDocument.GetChaveNotaFromIdAttribute();
            string ufCode = dataEmissor.Pessoa.Endereco.UF;

            XElement infRespTec = _xmlSefazElementFactory.GenerateInfRespTec(solucaoCache, chaveNota, ufCode);

            // The factory may return null, in which case no infRespTec group is added.
            if (infRespTec == null)
                return;

            // The factory's element is cleaned of invalid characters and stripped of its
            // namespace. What gets appended to infNFe is the cleaned root, not the original
            // element.
            var infRespTecXmlDocument = CleanupXmlContentInvalidChars(infRespTec);
            infRespTecXmlDocument.Root.RemoveNamespace();
            infRespTec = infRespTecXmlDocument.Root;

            xmlDocument.GetFirstElementByName("infNFe").AddNotNull(infRespTec);
        }

        private void RemoveTagsNotAllowedOnNT2025002(XElement xmlFromPayload)
        {
            // With NT 2025.002 enabled, the IBSCBS groups are kept and nothing is removed.
            if (this.ConfigurationXml.UtilizaNT2025_002)
                return;

            var allTagsIBSCBS = xmlFromPayload.Descendants()
                                              .Where(x => x.Name.LocalName == "IBSCBS")
                                              .ToList();

            // When no IBSCBS element exists, infNFeSupl is also left alone, so the QR code is
            // dropped here only if the document actually changed.
            if (allTagsIBSCBS.Count == 0)
                return;

            allTagsIBSCBS.ForEach(x => x.Remove());

            // após remover as tags IBSCBS, remove a infNFeSupl
            xmlFromPayload.GetFirstElementByName("infNFeSupl")?.Remove();
        }

        /// <summary>
        /// Takes the second pipe-separated field of the QR code text as its version, so
        /// "...?p=KEY|2|1|1|HASH" gives "2". Text with no pipe splits into a single item, and the
        /// default "2" is returned.
        /// </summary>
        public static string GetQrCodeVersionFromString(string qrCodeValue)
        {
            // formato: [...]/qrcode?p=<chave>|2|1|1|<hash>
            // quebra pra pegar a versão padrão 2
            var arrayValues = qrCodeValue.Split('|');
            if (arrayValues.IsNullOrEmpty() || arrayValues.Length <= 1)
                return "2";

            return arrayValues[1];
        }

        /// <summary>
        /// The batch holds versao copied from the note and idLote padded to 15 digits (42 becomes
        /// "000000000000042"). It also holds indSinc, "0" when isAsync is true and "1" otherwise,
        /// followed by the note itself.
        /// </summary>
        public override System.Xml.Linq.XDocument GenerateLote(System.Xml.Linq.XDocument xml, long loteId, bool isAsync)
        {
            try
            {
                RemoveLoteTagIfExists(ref xml);

                // This is the first versao attribute found in the note. If there is none, the null
                // dereference is caught below and rethrown.
                string versao = xml.GetFirstAttributeByName("versao").Value;
                XElement enviNFe = new(CommonConsts.NameSpaceSchemaNFCe + "enviNFe",
                                       new XAttribute("versao", versao),
                                       new XElement(CommonConsts.NameSpaceSchemaNFCe + "idLote", loteId.ToString("D15")));

                string indSinc = isAsync ? "0" : "1";
                enviNFe.Add(new XElement(CommonConsts.NameSpaceSchemaNFCe + "indSinc", indSinc));

                // Re-parsing the serialized note gives a new element with no parent, which is then
                // appended under enviNFe.
                System.Xml.Linq.XElement notaXml = System.Xml.Linq.XElement.Parse(xml.ToString());
                enviNFe.Add(notaXml);

                return new System.Xml.Linq.XDocument(enviNFe);
            }
            catch (Exception detail)
            {
                // Any failure while building the batch surfaces as InvalidCastException, with the
                // original exception kept as InnerException.
                throw new InvalidCastException("Unexpected error to transform XML SEFAZ. Invalid data.", detail);
            }
        }

        /// <summary>
        /// Only the infNFe element is signed, and dataEmissor is not used.
        /// </summary>
        public override async Task<XDocument> SignAsync(XDocument nota, Certificado certificado, DataEmissor dataEmissor = null)
        {
            var x509Certificate = TransformX509Certificate(certificado);
            return await SignAsync(nota, "infNFe", x509Certificate);
        }

        #region [ TRANSFORM ]

        public override async Task<XDocument> TransformAsync(DadosXml payload, DataEmissor dataEmissor, Certificado certificado = null)
        {
            // This is awaited with the issuer's UF and CNPJ/CPF before the IBSCBS step reads
            // ConfigurationXml.UtilizaNT2025_002.
            await this.ConfigurationXml.CheckUsingNTAsync(dataEmissor.Pessoa.Endereco.UF, dataEmissor.Pessoa.CNPJCPF);

            var xmlFromPayload = XElement.Parse(payload.Xml);

            RemoveTagsNotAllowedOnNT2025002(xmlFromPayload);

            // Accepts either a bare NFe root or a wrapper that contains one. All later steps work
            // on that NFe element.
            var xml = xmlFromPayload.Name.LocalName == "NFe" ? xmlFromPayload : xmlFromPayload.GetFirstElementByName("NFe");

            string qrCodeVersion = ConfigureQrCodeRecaulculation(xml);

            // Version "3" notes keep their QR code and any infRespTec as they are.
            if (!version3.Equals(qrCodeVersion))
            {
                await AssignResponsavelTecnicoInformationAsync(xml, dataEmissor);

                await _qrCodeBuilder.GenerateQrCodeAsync(xml, dataEmissor, certificado, this.ConfigurationXml);
            }

            // The returned document is rooted at NFe, so any wrapper element from the payload is
            // dropped.
            return new(xml);
        }

        #endregion [ TRANSFORM ]

        public ContingenciaXmlSefazHandler(ICache cache, IXmlSignatureGenerator xmlSignatureGenerator, IConfiguration configuration) : base(cache, xmlSignatureGenerator, configuration)
        {
            // Built in the constructor body after the base constructor has run, so it receives the
            // base class's Transform.
            _xmlSefazElementFactory = new XmlSefazElementFactory(this.Transform);
        }
    }
}
