/*
 * Pins down the Erros catalogue: the cStat code each CodigosErro member gives, how extra arguments
 * fill a message's placeholders, and how two member names share one code and text. xUnit builds a
 * new test-class instance for each test, so every test reads from its own Erros.
 */
using Client.Common;
using Client.Common.Helpers;
using Client.Common.Models;

namespace Client.Tests.Common;

/// <summary>
/// The error catalogue: the status code and message each CodigosErro gives the caller.
/// </summary>
public class ErrosTests
{
    private readonly Erros _erros = new();

    [Fact]
    public void Codes_follow_the_value_and_lettered_codes_keep_their_name()
    {
        // Some members give codes unlike their names (M0020, MC005, 225). Members named like a
        // code, such as X001 and Z022, give that name back.
        Assert.Equal("M0020", _erros.RetornaCodErro(CodigosErro.CodStatusProcessoIncompleto));
        Assert.Equal("MC005", _erros.RetornaCodErro(CodigosErro.ErroComunicacaoMid));
        Assert.Equal("225", _erros.RetornaCodErro(CodigosErro.CodStatusFalhaSchema));
        Assert.Equal("X001", _erros.RetornaCodErro(CodigosErro.X001));
        Assert.Equal("Z022", _erros.RetornaCodErro(CodigosErro.Z022));

        // Invalid credentials answer Y003 under either name.
        var retorno = _erros.RetornaErro(CodigosErro.USUARIOSENHAINVALIDO);
        Assert.Equal("Y003", retorno.cStat);
        Assert.Equal("Usuário ou senha incorretos.", retorno.xMotivo);
    }

    [Fact]
    public void Parameters_fill_the_placeholders_and_a_missing_one_is_dropped()
    {
        // X003 takes one argument, the CNPJ. Retorno5 gets no argument and still comes out whole.
        // The payment-validation text takes two values in order, so 7 fills the first slot and 9
        // the second.
        Assert.Equal("Emissor 12345678000195 não está cadastrado no Client.",
            _erros.RetornaErro(CodigosErro.X003, "12345678000195").xMotivo);
        Assert.Equal("O serviço de emissão do Cupom Fiscal Eletrônico está indisponível.",
            _erros.RetornaErro(CodigosErro.Retorno5).xMotivo);
        Assert.Equal("Já foi gerado uma validação de pagamento para o ID 7. O registro gerado é o ID 9.",
            _erros.RetornaErro(CodigosErro.ValidacaoPagamentoJaGeradoParaEnviarPagamento, "7", "9").xMotivo);
    }

    [Fact]
    public void Another_name_of_a_code_gives_that_code_and_message()
    {
        // The alias is checked through GenerateRetornoPadraoHelper.DefaultResponse instead of
        // Erros, and must give M0002 with the catalogue's inactive text.
        var inativo = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.InativoAuto);

        Assert.Equal("M0002", inativo.cStat);
        Assert.Equal("O CNPJ está inativo para emissão", inativo.xMotivo);
        // UrlComunicacaoNaoExiste and SemUrlAutenticacao are two names for one entry, so their
        // descriptions must match.
        Assert.Equal(_erros.RetornaDescErro(CodigosErro.UrlComunicacaoNaoExiste), _erros.RetornaDescErro(CodigosErro.SemUrlAutenticacao));
    }

    [Fact]
    public void The_missing_credentials_error_is_recognised_by_its_reason()
    {
        // The first SEFAZ status load waits, instead of failing, when this reason is in the error.
        var semToken = _erros.RetornaErro(CodigosErro.ERRO_NUVEM_SEM_TOKEN).xMotivo;

        // The test only checks that one text appears inside the other: the XMOTIVO_NAO_ENCONTRADO
        // text must occur inside the ERRO_NUVEM_SEM_TOKEN text. Rewording either text breaks this
        // check.
        Assert.Contains(_erros.RetornaErro(CodigosErro.XMOTIVO_NAO_ENCONTRADO).xMotivo, semToken);
    }
}
