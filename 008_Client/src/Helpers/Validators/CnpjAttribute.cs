/*
 * Data-annotation attribute that accepts a string of fourteen '1' characters or any value
 * ValidatorHelper.ValidateCnpj accepts, and rejects everything else with "CNPJ inválido!".
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Client.Helpers.Validators
{
    [AttributeUsage(AttributeTargets.All)]
    public class CnpjAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // ValidateCnpj would reject this value because all its characters are equal, so it has
            // to be accepted before the helper is called. Non-string values reach the helper as
            // null and fail.
            var desenvolvimento = (value is string str && str == "11111111111111");
            if (desenvolvimento) return ValidationResult.Success;
            if (ValidatorHelper.ValidateCnpj(value as string))
            {
                return ValidationResult.Success;

            }
            return new ValidationResult("CNPJ inválido!");
        }
    }
}
