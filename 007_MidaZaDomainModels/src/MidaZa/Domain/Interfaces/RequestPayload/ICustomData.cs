using MidaZa.Domain.Models;

namespace MidaZa.Domain.Interfaces.RequestPayload
{
    /// <summary>
    /// What every document request tells the handlers: its key, issuer, number and series, and
    /// how the DANFE and the returned XML are wanted.
    /// </summary>
    public interface ICustomData
    {
        bool DevolveXmlPdv();

        string GetChave();

        string GetCnpj();

        string GetEmail();

        RenderReportFormat GetExtensaoDanfe();

        bool GetGeraDanfe56mm();

        int GetIdProduto();

        long GetNumeroNota();

        string GetScopedLog();

        string GetSerie();

        SefazEnvironment GetTipoAmbiente();

        TipoEmissao GetTipoEmissao();

        TipoEmissaoDanfe GetTpDanfe();

        void SetAmbiente(byte ambiente);

        void SetDevolveXmlPdv(bool devolveXml);

        bool ShouldGenerateDanfe();
    }
}
