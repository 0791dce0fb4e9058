/*
 * Implements ICustomDataClient for an integration return that carries a raw response, a protocol,
 * an e-mail and DANFE parameters instead of a full note. Most getters return fixed neutral values
 * (null key, zero series and number, no environment, normal emission, no contingency). The DANFE
 * getters read DanfeParams, which the constructor creates so they work right after construction.
 * Cnpj and IdProduto change only through their setter methods.
 */
using Client.Interfaces;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload;

namespace Client.Models
{
    public class RetornoSatIntegracao : ICustomDataClient
    {
        public RetornoSatIntegracao()
        {
            DanfeParams = new DanfeParams();
        }

        public string Cnpj { get; private set; }

        public DanfeParams DanfeParams { get; set; }

        public bool? DevolveXml { get; set; }

        public string Email { get; set; }

        public int IdProduto { get; private set; }

        public string ProtocoloSat { get; set; }

        public string Retorno { get; set; }

        /// <summary>
        /// A null GeraDanfe counts as false.
        /// </summary>
        private bool GenerateDanfe()
        {
            if (DanfeParams.GeraDanfe.GetValueOrDefault())
                return true;

            return false;
        }

        public bool DevolveXmlPdv()
        {
            // A null DevolveXml means the XML is not returned; GetControleRetornoPdv reuses this
            // answer.
            if (DevolveXml != null)
                return DevolveXml.Value;

            return false;
        }

        public string GetCnpj()
        {
            return Cnpj;
        }

        public string GetChave()
        {
            return null;
        }

        public bool GetControleRetornoPdv()
        {
            return DevolveXmlPdv();
        }

        public string GetEmail()
        {
            return Email;
        }

        public int GetSerieInteger()
        {
            return 0;
        }

        public SefazEnvironment GetTipoAmbiente()
        {
            return SefazEnvironment.None;
        }

        public TipoEmissao GetTipoEmissao()
        {
            return TipoEmissao.Normal;
        }

        public bool GetTipoEmissaoContingencia()
        {
            return false;
        }

        public void RemoveContingenciaPayload()
        {
        }

        public string GetDestaqueConsumidor()
        {
            return DanfeParams.ImpDestConsumidor;
        }

        public RenderReportFormat GetExtensaoDanfe()
        {
            // Converts by name: the DanfeParams value becomes its string and is parsed as
            // RenderReportFormat, so Enum.Parse throws an ArgumentException when no member has
            // that name.
            return Enum.Parse<RenderReportFormat>(DanfeParams.ExtensaoDanfe.ToString());
        }

        public bool GetGeraDanfe56mm()
        {
            return DanfeParams.GeraDanfe56mm.GetValueOrDefault();
        }

        public int GetIdProduto()
        {
            return IdProduto;
        }

        public long GetNumeroNota()
        {
            return 0;
        }

        public string GetScopedLog()
        {
            return string.Empty;
        }

        public string GetSerie()
        {
            return string.Empty;
        }

        public TipoEmissaoDanfe GetTpDanfe()
        {
            // Same name-based conversion, here to TipoEmissaoDanfe, with the same exception when
            // no name matches.
            return Enum.Parse<TipoEmissaoDanfe>(DanfeParams.TpDanfe.ToString());
        }

        public void SetAmbiente(byte ambiente)
        {
        }

        public void SetCnpj(string cnpj)
        {
            this.Cnpj = cnpj;
        }

        public void SetDevolveXmlPdv(bool devolveXml)
        {
            DevolveXml = devolveXml;
        }

        public void SetEmail(string emailNovo)
        {
            Email = emailNovo;
        }

        public void SetIdProduto(TipoProduto tipoProduto)
        {
            // Keeps the enum's hash code as the id.
            IdProduto = tipoProduto.GetHashCode();
        }

        public bool ShouldGenerateDanfe()
        {
            // Either DANFE flag is enough; for example, GeraDanfe null and GeraDanfe56mm true
            // still returns true.
            if (GenerateDanfe())
                return true;

            if (DanfeParams.GeraDanfe56mm.GetValueOrDefault())
                return true;

            return false;
        }
    }
}
