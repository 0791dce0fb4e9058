/*
 * FluentValidation rule extensions attach a CodigosErro as custom state, stored as the string of
 * its GetHashCode, plus a fixed or per-object message.
 */
using Client.Common.Models;
using FluentValidation;

namespace Client.Extensions;

public static class ValidatorOptionsExtension
{
    private static IRuleBuilderOptions<T, TProperty> WithState<T, TProperty>(
        this IRuleBuilderOptions<T, TProperty> rule, string state)
    {
        return rule.WithState(_ => state);
    }

    public static IRuleBuilderOptions<T, TProperty> WithErrorByResponseMessage<T, TProperty>(
        this IRuleBuilderOptions<T, TProperty> rule, CodigosErro codigosErro, string mensagem = null)
    {
        rule.WithState(codigosErro.GetHashCode().ToString());
        // A null message becomes a single space, which replaces FluentValidation's default
        // message.
        rule.WithMessage(mensagem ?? " ");
        return rule;
    }

    public static IRuleBuilderOptions<T, TProperty> WithErrorByResponseMessage<T, TProperty>(
        this IRuleBuilderOptions<T, TProperty> rule, CodigosErro codigosErro, Func<T, string> messageBuilder)
    {
        return rule
            .WithState(_ => codigosErro.GetHashCode().ToString())
            .WithMessage((obj, _) => messageBuilder.Invoke(obj!));
    }
}
