/*
 * Checks a database validation context through chains of dependent rules, where each later rule
 * runs only after the one before it passes. The main chain needs a communication URL, then
 * credentials with a user name and password, then issuer data, then a false invalid-credentials
 * flag. When the constructor asks for it, a second chain needs the issuer to be active and the
 * product given by id to exist and be active. A separate rule can also require the CFe flag to be
 * true. Both cascade modes are Stop, so validation ends at the first failing check.
 */
using Client.VALNENEX;
using Client.Common.Models;
using Client.Extensions;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Extensions;

namespace Client.Validators;

public class DataBaseValidator : AbstractValidator<DataBaseValidationContext>
{
    private readonly int _idProduto;

    private void BuildAutenticacaoValidator()
    {
        // Rule-level Stop keeps the Must lambda from running when Autenticacao is null, so it
        // never reads a null value. An empty user name or password fails with the same code.
        RuleFor(data => data.Autenticacao)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.DataBase_Erro_DefinicaoDataBase)
            .Must(autenticacao =>
            {
                if (string.IsNullOrEmpty(autenticacao.UserName)) return false;
                if (string.IsNullOrEmpty(autenticacao.Password)) return false;
                return true;
            })
            .WithErrorByResponseMessage(CodigosErro.DataBase_Erro_DefinicaoDataBase)
            .DependentRules(BuildEmissorValidator);
    }

    private void BuildCfeValidator()
    {
        RuleFor(data => data.UtilizaCfe)
            .Must(utilizaCfe => utilizaCfe!.Value)
            .WithErrorByResponseMessage(CodigosErro.DataBase_Erro_SatNaoConfigurado,
                "Não existe SAT configurado para esta estação");
    }

    private void BuildComunicacaoValidator()
    {
        RuleFor(data => data.UrlComunicao)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.DataBase_Erro_URL)
            .DependentRules(BuildAutenticacaoValidator);
    }

    private void BuildEmissorInactiveValidator()
    {
        // Inativo must equal the integer value of SituacaoEmissor.Ativo. Only then are the product
        // rules built and run.
        RuleFor(data => data.DadosEmissor!.Inativo)
            .Must(inativo => inativo == SituacaoEmissor.Ativo.ToIntValue())
            .WithErrorByResponseMessage(CodigosErro.Emissor_Erro_Inativo)
            .DependentRules(BuildProdutoExistsValidator);
    }

    private void BuildEmissorValidator()
    {
        RuleFor(data => data.DadosEmit)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.DataBase_Erro_EmitNaoCadastrado)
            .DependentRules(BuildUserInvalidValidator);
    }

    private void BuildProdutoActiveValidator()
    {
        RuleFor(data => data.DadosEmissor!.Emissor_Situacao_ProdutosList.AsEnumerable())
            .Must(produtos =>
            {
                // This runs only as a dependent rule of the exists check, so an entry for
                // _idProduto is present here. If several entries match, the first one decides.
                var produtoSituacao = produtos.FirstOrDefault(o => o.Produto == _idProduto);
                return produtoSituacao!.Ativo == 1;
            })
            .WithErrorByResponseMessage(CodigosErro.Emissor_Erro_Produto_Inativo);
    }

    private void BuildProdutoExistsValidator()
    {
        RuleFor(data => data.DadosEmissor!.Emissor_Situacao_ProdutosList.AsEnumerable())
            .Must(produtos =>
            {
                var produtoSituacao = produtos.FirstOrDefault(o => o.Produto == _idProduto);
                return produtoSituacao is not null;
            })
            .WithErrorByResponseMessage(CodigosErro.Emissor_Erro_Produto_NaoEncontrado)
            .DependentRules(BuildProdutoActiveValidator);
    }

    private void BuildUserInvalidValidator()
    {
        RuleFor(data => data.UsuarioSenhaInvalidos)
            .Must(usuariosenha => !usuariosenha)
            .WithErrorByResponseMessage(CodigosErro.DataBase_Erro_UsuarioSenhaInvalida);
    }

    public DataBaseValidator(bool? utilizaCfe, bool checkEmissorProduto, int idProduto)
    {
        _idProduto = idProduto;
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        BuildComunicacaoValidator();

        if (checkEmissorProduto) BuildEmissorInactiveValidator();

        // The utilizaCfe argument only decides whether the CFe rule is added. The rule itself
        // reads UtilizaCfe from the validated context.
        if (!utilizaCfe.HasValue) return;

        BuildCfeValidator();
    }
}
