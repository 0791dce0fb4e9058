/*
 * Builds the inutNFe XML for a range of note numbers given by NNfIni and NNfFin, and signs its
 * infInut element. TransformAsync first sets the payload's environment from the issuer's product
 * config and reads the UF code from the issuer's address. It then gets the key from the injected
 * generator, fills an InfInut and serializes it. Finally it wraps the result in inutNFe with the
 * resolved schema version.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using XmlFactory.Models.Inutilizacao;

namespace XmlFactory.Handlers
{
    [StatusNotaStrategyId(StatusNota.Inutilizada_Pendente)]
    public class InutilizacaoXmlSefazHandler : ComplexXmlSefazHandlerBase<DadosInutilizacao>
    {
        private readonly IKeyGenerator<DadosInutilizacao> _nfceKeyGenerator;

        /// <summary>
        /// Delegates to the injected generator. TransformAsync calls it only after TpAmb has been
        /// set on the payload.
        /// </summary>
        protected override string GetKeyNF(DadosInutilizacao payload, DataEmissor dadosEmissor)
        {
            return _nfceKeyGenerator.GenerateKeyNF(payload, dadosEmissor);
        }

        public override async Task<XDocument> SignAsync(XDocument nota, Certificado certificado, DataEmissor dataEmissor = null)
        {
            var x509Certificate = TransformX509Certificate(certificado);
            return await SignAsync(nota, "infInut", x509Certificate);
        }

        #region [ TRANSFORM ]

        public override async Task<XDocument> TransformAsync(DadosInutilizacao payload, DataEmissor dataEmissor, Certificado certificado = null)
        {
            // First throws if the issuer has no product whose Id matches TipoProdutoEmissao. TpAmb
            // is written back to the payload before GetKeyNF runs, so the key generator sees the
            // product's environment.
            var productConfig = dataEmissor.Produtos.First(o => o.Id == (int)this.TipoProdutoEmissao);
            payload.TpAmb = (byte)productConfig.TipoAmbiente;

            string ufCode = dataEmissor.Pessoa.Endereco.UF;
            // UF must name a member of UfCode, or Enum.Parse throws. The member's numeric value
            // becomes cUF.
            int cUFAutor = (int)Enum.Parse(typeof(UfCode), ufCode);
            string chaveNota = GetKeyNF(payload, dataEmissor);

            // Ano keeps the last two of four zero-padded digits: 2024 gives "24", and 5 becomes
            // "0005" and then "05". XJust loses trailing newline characters first and then any
            // remaining trailing whitespace.
            var inutilizar = new InfInut
            {
                Ano = payload.Ano.ToString().PadLeft(4, '0').Substring(2, 2),
                Chave = chaveNota,
                Cnpj = payload.Cnpj,
                CUf = cUFAutor.ToString(),
                NNfFin = payload.NNfFin.ToString(),
                NNfIni = payload.NNfIni.ToString(),
                Serie = payload.Serie.ToString(),
                TpAmb = payload.TpAmb.ToString(),
                XJust = payload.XJust.TrimEnd(Environment.NewLine.ToCharArray()).TrimEnd()
            };

            XElement infInut = Transform.SerializeEntity(inutilizar);
            // The version is resolved by GetDefaultSchemaVersionAsync from payload.Versao and the
            // issuer data.
            string version = await GetDefaultSchemaVersionAsync(payload.Versao, dataEmissor);

            // Wraps infInut in the inutNFe root element, tagged with the schema version.
            XElement xEnvioXmlInutilizacao = new(CommonConsts.NameSpaceSchemaNFCe + "inutNFe", new XAttribute("versao", version));
            xEnvioXmlInutilizacao.Add(infInut);

            // The returned document is the output of CleanupXmlContentInvalidChars, not the
            // element built above.
            return CleanupXmlContentInvalidChars(xEnvioXmlInutilizacao);
        }

        #endregion [ TRANSFORM ]

        public InutilizacaoXmlSefazHandler(ICache cache,
                                    IXmlSignatureGenerator signedXml,
                                    IKeyGenerator<DadosInutilizacao> nfceKeyGenerator,
                                    IConfiguration configuration) : base(cache, signedXml, configuration)
        {
            _nfceKeyGenerator = nfceKeyGenerator;
        }
    }
}
