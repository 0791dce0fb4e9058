/*
 * Builds the XML pieces of a CF-e cancellation from a single DadosCfeCancelamento payload. Most
 * Generate methods fill a model and serialize it through the injected transform with
 * SerializeEntityCfe. The exception is infCFe, which is built directly with a chCanc attribute.
 */
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System.Xml.Linq;
using XmlFactory.Models.Autorizacao;

namespace XmlFactory.Handlers
{
    public class XmlCfeCancelamentoElementFactory
    {
        private readonly DadosCfeCancelamento _payload;
        private readonly IMideTransform _transform;

        public XmlCfeCancelamentoElementFactory(DadosCfeCancelamento payload, IMideTransform transform)
        {
            this._payload = payload;
            this._transform = transform;
        }

        public XElement GenerateDestTag()
        {
            DestCfe destBuilder = new()
            {
                Cnpj = null,
                Cpf = null
            };

            // A blank recipient document yields a dest tag with neither CNPJ nor CPF set.
            if (string.IsNullOrWhiteSpace(_payload.CNPJDest))
                return _transform.SerializeEntityCfe(destBuilder);

            // ajusta tamanho
            _payload.CNPJDest = _payload.CNPJDest.Trim();
            // The trim is written back to the payload. After it, a value longer than 11 characters
            // (such as a 14-digit number) is treated as a CNPJ, and 11 or fewer as a CPF.
            if (_payload.CNPJDest.Length > 11)
                destBuilder.Cnpj = _payload.CNPJDest;
            else
                destBuilder.Cpf = _payload.CNPJDest;

            return _transform.SerializeEntityCfe(destBuilder);
        }

        public XElement GenerateEmitTag()
        {
            EmitCfe emitBuilder = new()
            {
            };
            return _transform.SerializeEntityCfe(emitBuilder);
        }

        public XElement GenerateIdeTag()
        {
            // NumeroCaixa is left-padded to three digits, so 7 becomes "007".
            IdeCfe ideBuilder = new()
            {
                Cnpj = _payload.CNPJ_Software_House,
                SignAC = _payload.SignAC,
                NumeroCaixa = _payload.NumeroCaixa.ToString().PadLeft(3, '0')
            };
            return _transform.SerializeEntityCfe(ideBuilder);
        }

        public XElement GenerateInfCFeTag()
        {
            var infCFe = new XElement("infCFe");
            // chCanc is "CFe" followed by the payload's ChNFe, so a key "123" yields "CFe123".
            infCFe.Add(new XAttribute("chCanc", "CFe" + _payload.ChNFe));

            return infCFe;
        }

        public XElement GenerateTotalTag()
        {
            TotalCfe totalBuilder = new()
            {
            };
            return _transform.SerializeEntityCfe(totalBuilder);
        }
    }
}
