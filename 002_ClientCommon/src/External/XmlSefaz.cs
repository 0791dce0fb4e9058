using MidaZa.Domain.Models;
using Microsoft.AspNetCore.Http;
using System;
using System.Xml.Linq;
using System.Text;

namespace Client.Common.External
{
    /// <summary>
    /// Assembles distribution XML and computes access keys for the product held in _produto, fixed
    /// to NFCe here.
    /// </summary>
    public class XmlSefaz
    {
        public static XNamespace ns { get; private set; } = "http://www.portalfiscal.inf.br/nfe";

        private readonly TipoProduto _produto = TipoProduto.NFCe;

        private const string tagRetornoCancelamentoNFe = "retCancNFe";

        public string VersaoMideClient { get; set; }

        public XmlSefaz()
        {
        }

        /// <summary>
        /// Builds nfeProc from the NFe tag of xmlDistribuicao, then appends protNFe and retEvento
        /// when found; any failure is rethrown as InvalidOperationException.
        /// </summary>
        public static string TransformarXmlDistribuicaoAutorizacaoECancelamento(string xmlDistribuicao, string xmlRetornoLote, string versaoSchema, string RetornoCancelamento)
        {
            try
            {
                //Inicia montagem do XML de distribuição.
                XElement retornoXMLNFCe = new XElement(ns + "nfeProc", new XAttribute("versao", versaoSchema));
                // Retorno da NFC-e na inicialização do XML de distribuição.
                retornoXMLNFCe.Add(XElement.Parse(UtilTransformadores.GetConteudoTag(xmlDistribuicao, "NFe")));

                // Variáveis para inicializar o retorno do XML de autorização.
                string protNFe = "", retEvento = "";

                // A protNFe from the cancellation return takes precedence over the one inside
                // xmlDistribuicao.
                if (!string.IsNullOrEmpty(RetornoCancelamento))
                {
                    protNFe = UtilTransformadores.GetConteudoTag(RetornoCancelamento, "protNFe");
                }

                // Caso seja enviado para transformação o xml de retorno do lote,
                // a função irá buscar todo o conteúdo da tag retEvento para montar o retorno do XML de distribuição da NFC-e.
                if (!string.IsNullOrEmpty(xmlRetornoLote)) { 
                    retEvento = UtilTransformadores.GetConteudoTag(xmlRetornoLote, "retEvento");
                }

                // Falls back to retCancNFe when the batch return gave no retEvento; retCancNFe is
                // then appended in place of retEvento.
                if (retEvento == "" && UtilTransformadores.TagExists(RetornoCancelamento, tagRetornoCancelamentoNFe)) {
                    retEvento = UtilTransformadores.GetConteudoTag(RetornoCancelamento, tagRetornoCancelamentoNFe);
                }

                // Caso o XML de distribuição da NFC-e seja recebido como parâmetro, a função irá buscar a tag protNFe
                // ou retEvento, respectivamente.
                if (protNFe == "")
                {
                    // Only consulted when no earlier source supplied protNFe.
                    protNFe = UtilTransformadores.GetConteudoTag(xmlDistribuicao, "protNFe");
                }
                if (retEvento == "")
                {
                    retEvento = UtilTransformadores.GetConteudoTag(xmlDistribuicao, "retEvento");
                }
                // Empty tags are skipped, so the result may hold only NFe.
                if (!string.IsNullOrEmpty(protNFe))
                {
                    retornoXMLNFCe.Add(XElement.Parse(protNFe));
                }
                if (!string.IsNullOrEmpty(retEvento))
                {
                    retornoXMLNFCe.Add(XElement.Parse(retEvento));
                }

                // Whitespace is stripped from the serialized XML.
                return UtilTransformadores.GetXmlSemEspaco(retornoXMLNFCe.ToString());
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Falha inesperada na transformação dos dados no padrão XML SEFAZ. Possível xml inválido.\n" + exception.ToString());
            }
        }

        /// <summary>
        /// Serve tanto para o evento de cancelamento quanto para inutilização
        /// </summary>
        /// <param name="xmlEnvioLote">XML envio lote</param>
        /// <param name="xmlRetornoLote">XML retorno lote</param>
        public static string TransformarXmlDistribuicaoEvento(string xmlEnvioLote, string xmlRetornoLote)
        {
            // Builds procEventoNFe version 1.00 for cancellation or voiding events.
            try
            {
                //Inicia montagem do XML de distribuição
                XElement retornoXMLEvento = new XElement(ns + "procEventoNFe", new XAttribute("versao", "1.00"));

                // Insere o dadosEvento do evento de cancelamento/inutilização
                try
                {
                    // Caso seja enviado para transformação o xml de transmissão do
                    // evento de cancelamento/inutilização, a função irá buscar todo
                    // o conteúdo da tag retEvento para montar o retorno do XML de distribuição
                    // do Cancelamento/Inutilização.
                    if (string.IsNullOrEmpty(UtilTransformadores.GetConteudoTag(xmlRetornoLote, "evento")))
                    {
                        // The evento from the return takes precedence; when the return lacks it,
                        // the one from the sent batch is used.
                        retornoXMLEvento.Add(XElement.Parse(UtilTransformadores.GetConteudoTag(xmlEnvioLote, "evento")));
                    }
                    else
                    {
                        retornoXMLEvento.Add(XElement.Parse(UtilTransformadores.GetConteudoTag(xmlRetornoLote, "evento")));
                    }
                }
                catch
                {
                    // Continua o processamento caso a tag "<evento>" não for encontrada.
                }
                 
                //anexa a tag <retCancNFe> caso ela exista.
                if (UtilTransformadores.TagExists(xmlRetornoLote, tagRetornoCancelamentoNFe))
                {
                    // retCancNFe and retEvento are exclusive: only one is appended. A missing
                    // retEvento makes parsing fail and surfaces as InvalidOperationException.
                    retornoXMLEvento.Add(XElement.Parse(UtilTransformadores.GetConteudoTag(xmlRetornoLote, tagRetornoCancelamentoNFe)));
                }
                else // Insere o retEvento
                {
                    retornoXMLEvento.Add(XElement.Parse(UtilTransformadores.GetConteudoTag(xmlRetornoLote, "retEvento")));
                }

                return UtilTransformadores.GetXmlSemEspaco(retornoXMLEvento.ToString());
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Falha inesperada na transformação dos dados no padrão XML SEFAZ. Possível xml inválido.\n" + exception.ToString());
            }
        }

        /// <summary>
        /// Builds the access key: UF code, yymm from dhEmi, 14-digit CNPJ/CPF, model, series,
        /// number, tpEmis, then a check digit. dhEmi must be in yyyy-MM-dd form, so "2024-05-..."
        /// gives "2405".
        /// </summary>
        public string GetChaveNFe(string dhEmi, string serie, string nNF, string tpEmis, string Uf, string CnpjCpf)
        {
            try
            {
                // Model 65 is NFC-e, 55 is NF-e, 59 is used for NFCOM.
                string Modelo = CommonConsts.ModeloNFCe;

                if (_produto == TipoProduto.NFE)
                {
                    Modelo = CommonConsts.ModeloNFe;
                }

                if (_produto == TipoProduto.NFCOM)
                {
                    Modelo = "59";
                }

                StringBuilder ChNFe = new StringBuilder();
                
                // Adiciona a UF
                int CodigoUf = (int)System.Enum.Parse(typeof(UfCode), Uf);
                ChNFe.Append(CodigoUf);

                // Adiciona a Data de emissão
                ChNFe.Append(dhEmi.AsSpan(2, 2));
                ChNFe.Append(dhEmi.AsSpan(5, 2));

                // Adiciona o CPF/CNPJ
                ChNFe.Append(CnpjCpf.PadLeft(14, '0'));

                // Adiciona o modelo da NF
                ChNFe.Append(Modelo);

                // Adiciona à Serie
                if (_produto == TipoProduto.NFCOM)
                {
                    // NFCOM uses a 9-digit series with a 6-digit number; other products use 3 and
                    // 9. Both total 15 characters.
                    ChNFe.Append(serie.PadLeft(9, '0'));

                    // Adiciona o Número da NF
                    ChNFe.Append(nNF.PadLeft(6, '0'));
                }
                else
                {
                    // Values longer than the pad width are not truncated, which would lengthen the
                    // key.
                    ChNFe.Append(serie.PadLeft(3, '0'));

                    // Adiciona o Número da NF
                    ChNFe.Append(nNF.PadLeft(9, '0'));
                }

                // Adiciona o Tipo de Emissão
                ChNFe.Append(tpEmis);

                // Adiciona o Dígito Verificador
                UtilTransformadores.CriaDigitoVerificador(ChNFe, _produto);

                return ChNFe.ToString();
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Falha inesperada na geração da chave da NFC-e.\n" + exception.ToString());
            }
        }
    }
}
