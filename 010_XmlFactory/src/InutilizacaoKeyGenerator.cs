/*
 * Builds the number-range voiding identifier by concatenating the state code, two-digit year,
 * CNPJ, model, series, and first and last document numbers. Each field is padded to a fixed width.
 * No check digit is added, so GetVerificationCode throws.
 */
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using System;

namespace XmlFactory
{
    public class InutilizacaoKeyGenerator
        : IKeyGenerator<DadosInutilizacao>
    {
        public string GenerateKeyNF(DadosInutilizacao payload, DataEmissor dataEmissor)
        {
            try
            {
                // The model is always the NFC-e constant here, whatever the payload holds.
                string modNF = CommonConsts.ModeloNFCe;
                int Uf = (int)Enum.Parse(typeof(UfCode), dataEmissor.Pessoa.Endereco.UF);

                // Pads to four digits before taking the last two, so Ano 2024 gives "24" and Ano 7
                // becomes "0007", giving "07".
                string anoAbreviado = payload.Ano.ToString().PadLeft(4, '0').Substring(2, 2);
                string cnpj = payload.Cnpj.PadLeft(14, '0');
                string serie = payload.Serie.ToString().PadLeft(3, '0');
                string nfIni = payload.NNfIni.ToString().PadLeft(9, '0');
                string nfFin = payload.NNfFin.ToString().PadLeft(9, '0');

                return $"{Uf}{anoAbreviado}{cnpj}{modNF}{serie}{nfIni}{nfFin}";
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unexpected failure when trying to generate inutilizacao key", ex);
            }
        }

        public int GetVerificationCode(string partialKey)
        {
            throw new NotSupportedException("Verification code is not used for inutilizacao key");
        }
    }
}
