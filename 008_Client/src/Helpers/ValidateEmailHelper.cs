/*
 * Filters a separated list of email addresses down to those matching a simple pattern.
 * ValidateEmailList splits the input on ConstsCommon.EmailSeparator. Each entry has its accents
 * stripped and is trimmed, then tested with a source-generated regex, and the passing entries are
 * rejoined with ';'.
 */
using Client.Common.Models;
using MidaZa.Domain.Extensions;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Client.Helpers
{
    public static partial class ValidateEmailHelper
    {
        private static bool EmailIsValid(string email)
        {
            // Blank entries, such as the empty piece left by a trailing separator, fail here and
            // mark the list as containing invalids.
            if (string.IsNullOrWhiteSpace(email)) return false;
            var regex = RegexForValidationEmail();
            return regex.IsMatch(email);
        }

        [GeneratedRegex("^[A-Za-z0-9]([A-Za-z0-9._-]*[A-Za-z0-9])?@[A-Za-z0-9]([A-Za-z0-9.-]*[A-Za-z0-9])?\\.[A-Za-z]{2,}$")]
        private static partial Regex RegexForValidationEmail();

        /// <summary>
        /// Returns the valid addresses joined by ';' and a flag, containsInvalids, that is true
        /// when any entry was invalid.
        /// </summary>
        public static ( string emails , bool containsInvalids ) ValidateEmailList(string email )
        {
            // Null or blank input comes back unchanged, with containsInvalids set to false.
            if (string.IsNullOrWhiteSpace(email)) return (email, false);
            var emailsValid = new StringBuilder();
            var emails = email.Split(ConstsCommon.EmailSeparator);
            var containsInvalids = false;
            foreach ( var item in emails )
            {
                // Accents are removed before the test, and the accent-free, trimmed form is what
                // goes into the output.
                var emailNoAccents = item.RemoveAccents();
                var isvalid = EmailIsValid(emailNoAccents.Trim());
                if (!isvalid)
                {
                    containsInvalids = true;
                }
                else
                {
                    // A ';' is added only once something has been written, so the output never
                    // starts with one. The output separator is always ';', whatever EmailSeparator
                    // is.
                    if (emailsValid.ToString().Length > 0) emailsValid.Append(';');
                    emailsValid.Append(emailNoAccents.Trim());
                }
            }
            // When every entry is invalid, the result is an empty string with containsInvalids set
            // to true.
            return (emailsValid.ToString(), containsInvalids);
        }
            

    }
}
