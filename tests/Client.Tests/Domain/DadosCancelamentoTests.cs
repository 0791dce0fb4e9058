/*
 * Checks that DadosCancelamento takes the issuer CNPJ, model, number, series and emission type
 * from the access key alone. It also checks that ChaveDataExtractorHelper turns the key's state
 * code into a UfCode.
 */
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;

namespace Client.Tests.Domain;

public class DadosCancelamentoTests
{
    [Fact]
    public void Issuer_number_series_and_emission_type_come_from_the_access_key()
    {
        // cUF 43, AAMM 2405, CNPJ, model 65, series 001, number 000000123, tpEmis 9, cNF, cDV
        const string chave = "43240512345678000195650010000001239123456780";
        var dados = new DadosCancelamento { ChNFe = chave };

        Assert.Equal("12345678000195", dados.GetCnpj());
        Assert.Equal("65", dados.GetModeloNf());
        // Leading zeros are dropped: series 001 gives "1" and number 000000123 gives 123. tpEmis 9
        // maps to contingencia_off_line.
        Assert.Equal(123, dados.GetNumeroNota());
        Assert.Equal("1", dados.GetSerie());
        Assert.Equal(TipoEmissao.contingencia_off_line, dados.GetTipoEmissao());
        Assert.Equal(UfCode.RS, ChaveDataExtractorHelper.GetUfCodeFromChave(chave));
    }
}
