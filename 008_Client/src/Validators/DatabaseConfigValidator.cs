/*
 * Validates database settings. The database type must be present and a defined enum value, and
 * only for SQL Server are user id, password and data source required.
 */
using Client.Common.Models.Configuracoes;
using Client.Resources;
using FluentValidation;

namespace Client.Validators;

/// <summary>
/// Regras de validação para o DatabaseConfig
/// </summary>
public class DatabaseConfigValidator : AbstractValidator<DatabaseConfig>
{
    /// <summary>
    /// Construtor da classe DatabaseConfigValidator
    /// </summary>
    public DatabaseConfigValidator()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        RuleFor(db => db.DataBaseType)
            .NotNull()
            .WithMessage(ConfigurationMessages.DataBaseTypeRequired)
            .IsInEnum()
            .WithMessage(ConfigurationMessages.DataBaseTypeEnum);

        // Other database types add no further rules. With class-level Stop, a failing type check
        // skips these rules, and the first missing SQL Server field stops the rest.
        When(db => db.DataBaseType == Tools.ApplicationSettings.Models.DataBaseType.SqlServer, ValidateSqlServerConfig);
    }

    private void ValidateSqlServerConfig()
    {
        RuleFor(db => db.UserId)
            .NotNull()
            .WithMessage(ConfigurationMessages.UserIdRequired);
        RuleFor(db => db.Password)
            .NotNull()
            .WithMessage(ConfigurationMessages.PasswordRequired);
        RuleFor(db => db.SqlServerDataSource)
            .NotNull()
            .WithMessage(ConfigurationMessages.SqlServerDataSourceRequired);
    }
}
