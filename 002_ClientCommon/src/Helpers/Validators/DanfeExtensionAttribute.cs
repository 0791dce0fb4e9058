/*
 * Validation attribute that accepts only 0, 1 or 2 after converting the value to an int.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Client.Common.Helpers.Validators
{
    public class DanfeExtensionAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null value converts to 0 and passes. A non-numeric string throws FormatException
            // instead of returning a failed result.
            int extension = Convert.ToInt32(value);
            if (extension < 0 || extension > 2)
            {
                return new ValidationResult($"Valor do tipo de extensão da danfe inválido!");
            }
            return ValidationResult.Success;
        }
    }
}
