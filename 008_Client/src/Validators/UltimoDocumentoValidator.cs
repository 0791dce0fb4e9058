/*
 * Validates the series of a last-document request: it must be present, non-empty and digits only,
 * and then, read as an integer, lie between 0 and 999. Every failure reports the same error code
 * and label, and the stop cascades end validation at the first one.
 */
using Client.Models.RequestPayload;
using Client.Models.Validation;
using Client.Common.Models;
using Client.Common.Extensions;
using Client.Extensions;
using FluentValidation;

namespace Client.Validators;

public class UltimoDocumentoValidator : AbstractValidator<ContextValidation<UltimaNotaNf>>
{
    private void BuildSerieIntegerValidator()
    {
        RuleFor(data => int.Parse(data.Payload.Serie))
            .GreaterThanOrEqualTo(0)
            .WithErrorByResponseMessage(CodigosErro.ErroCSTLivrosFiscais, "Série da Nota")
            .LessThanOrEqualTo(999)
            .WithErrorByResponseMessage(CodigosErro.ErroCSTLivrosFiscais, "Série da Nota");
    }

    private void BuildSerieValidator()
    {
        RuleFor(data => data.Payload.Serie)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.ErroCSTLivrosFiscais, "Série da Nota")
            .NotEmpty()
            .WithErrorByResponseMessage(CodigosErro.ErroCSTLivrosFiscais, "Série da Nota")
            .Must(serie => serie.All(char.IsDigit))
            .WithErrorByResponseMessage(CodigosErro.ErroCSTLivrosFiscais, "Série da Nota")
            .DependentRules(() =>
            {
                // The integer rule runs only as a dependent of the text checks, so int.Parse sees
                // only digit strings; "007" parses to 7 and passes, while "1000" fails the 999
                // limit.
                BuildSerieIntegerValidator();
            });
    }

    public UltimoDocumentoValidator()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;
        BuildSerieValidator();
    }
}
