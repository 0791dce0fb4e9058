/*
 * Holds one compiled, shared regex that finds identifier-like words: a letter or underscore, then
 * letters, digits or underscores. Plain numbers never match.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace TaxesCalculator.Models
{
    [ExcludeFromCodeCoverage]
    public static class RegexHelper
    {
        private static readonly Regex _identifiersRegex = new Regex(@"\b[a-zA-Z_][a-zA-Z0-9_]*\b", RegexOptions.Compiled);

        public static Regex IdentifiersRegex => _identifiersRegex;
    }
}
