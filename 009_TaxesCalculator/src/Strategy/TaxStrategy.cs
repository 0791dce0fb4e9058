/*
 * Base for the tax strategies. ProcessTaxAsync normalizes the context's formula and binds each
 * identifier in it to the context property of the same name. It then evaluates the formula with
 * NCalc into Expression.BcValue and lets CalculateTaxValue turn that base into item fields.
 * Subclasses override CalculateTaxValue and GetTaxValue, or replace ProcessTaxAsync for quantity
 * modes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NCalc;
using TaxesCalculator.Core.Context;
using TaxesCalculator.Interfaces;
using TaxesCalculator.Models;
using System;

namespace TaxesCalculator.Strategy
{
    public abstract class TaxStrategy : ITaxStrategy
    {
        private static string SanitizeExpression(string expr)
        {
            expr = Regex.Replace(expr, @"[−–—]", "-");
            // The x rule runs before whitespace is stripped, because once spaces are gone '2 x 3'
            // would read '2x3' and no longer match. An identifier named x on its own is also
            // turned into an operator.
            expr = Regex.Replace(expr, @"\b[xX]\b|[×✕✖]", "*");
            expr = Regex.Replace(expr, @"[÷]", "/");
            expr = Regex.Replace(expr, @"\s+", "");

            return expr;
        }

        /// <summary>
        /// Base times rate percent, rounded to two places: 1234.56 at 18 gives 222.22.
        /// </summary>
        protected static double? CalculateTax(double vBc, double aliquota) =>
            Math.Round(vBc * (aliquota / Consts.Hundred), Consts.DigitsRound);

        /// <summary>
        /// A null Expression or a blank formula throws ArgumentException before anything is
        /// evaluated.
        /// </summary>
        protected static async Task CalculateTaxBaseAsync(PaymentContext context)
        {
            var expr = context.Expression?.Expression;
            if (string.IsNullOrWhiteSpace(expr))
                throw new ArgumentException("Invalid expression!");

            expr = SanitizeExpression(expr);
            // The sanitized form is written back, so later readers of the context see the
            // normalized formula.
            context.Expression.Expression = expr;

            var tokens = TokenizedExpression(expr);
            var expression = new Expression(expr);

            foreach (var prop in tokens)
            {
                try
                {
                    // Every identifier, function names included, must match a public instance
                    // property of the context, ignoring case. Otherwise InvalidOperationException
                    // is thrown. The parameter keeps the spelling used in the formula.
                    var parameter = context.GetType().GetProperty(prop, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)
                                    ?? throw new InvalidOperationException($"The property '{prop}' does not exist in the context.");

                    var parameterValue = parameter.GetValue(context);
                    expression.Parameters[prop] = parameterValue;
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"Error processing parameter '{prop}': {ex.Message}", ex);
                }
            }

            // The NCalc result is converted to double and rounded to two places before it is
            // stored as the base.
            var value = Math.Round(Convert.ToDouble(await expression.EvaluateAsync()), Consts.DigitsRound);
            context.Expression.SetBcValue(value);
        }

        /// <summary>
        /// Distinct keeps a repeated identifier to a single property lookup.
        /// </summary>
        public static IEnumerable<string> TokenizedExpression(string expression) =>
            RegexHelper.IdentifiersRegex.Matches(expression).Cast<Match>().Select(m => m.Value).Distinct();

        public virtual void CalculateTaxValue(PaymentContext context)
        {
        }

        /// <summary>
        /// Zero unless a subclass reads its stored item field.
        /// </summary>
        public virtual double GetTaxValue(PaymentContext context) => 0;

        /// <summary>
        /// A null context or item is skipped silently; the base must be set before
        /// CalculateTaxValue, which reads it.
        /// </summary>
        public virtual async Task ProcessTaxAsync(PaymentContext context)
        {
            if (context?.Item != null)
            {
                await CalculateTaxBaseAsync(context);
                CalculateTaxValue(context);
            }
        }
    }
}
