using System;

namespace TaxesCalculator.Models
{
    public static class NumericValueHelper
    {
        public static decimal ToDecimal(object value = null, int decimalPlaces = 2, decimal defaultValue = 0)
        {
            if (value is null)
                return Math.Round(defaultValue, decimalPlaces);

            // A conversion exception, such as one from a non-numeric string, is swallowed, and the
            // default is returned rounded to whole units.
            try
            {
                // Math.Round uses banker's rounding here, so ToDecimal(2.345m) gives 2.34 and
                // ToDecimal(2.355m) gives 2.36.
                return Math.Round(Convert.ToDecimal(value), decimalPlaces);
            }
            catch
            {
                return Math.Round(defaultValue, 0);
            }
        }

        public static double ToDouble(object value = null, int decimalPlaces = 2, double defaultValue = 0)
        {
            if (value is null)
                return Math.Round(defaultValue, decimalPlaces);

            try
            {
                return Math.Round(Convert.ToDouble(value), decimalPlaces);
            }
            catch
            {
                return Math.Round(defaultValue, 0);
            }
        }

        public static float ToFloat(object value = null, int decimalPlaces = 2, float defaultValue = 0)
        {
            if (value is null)
                return (float)Math.Round(defaultValue, decimalPlaces);

            try
            {
                // The float from Convert.ToSingle is rounded as a double and cast back, so the
                // result may not hold exactly two decimals.
                return (float)Math.Round(Convert.ToSingle(value), decimalPlaces);
            }
            catch
            {
                return (float)Math.Round(defaultValue, 0);
            }
        }
    }
}
