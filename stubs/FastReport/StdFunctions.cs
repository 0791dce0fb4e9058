// Plain stand-in for the FastReport report engine, which is not served: the standard functions
// that a layout's generated code wraps. The number-to-words and letter conversions of the real
// engine are not rebuilt: they give the value as digits.
using System;
using System.Globalization;

namespace FastReport.Functions
{
    public static class StdFunctions
    {
        private static CultureInfo Culture => CultureInfo.CurrentCulture;

        public static T Maximum<T>(T val1, T val2) where T : IComparable<T> => val1.CompareTo(val2) >= 0 ? val1 : val2;

        public static T Minimum<T>(T val1, T val2) where T : IComparable<T> => val1.CompareTo(val2) <= 0 ? val1 : val2;

        public static int Asc(char c) => c;

        public static char Chr(int i) => (char)i;

        public static bool Contains(string s, string value) => s.Contains(value);

        public static string Insert(string s, int startIndex, string value) => s.Insert(startIndex, value);

        public static int Length(string s) => s.Length;

        public static string LowerCase(string s) => s.ToLower();

        public static string UpperCase(string s) => s.ToUpper();

        public static string TitleCase(string s) => Culture.TextInfo.ToTitleCase(s);

        public static string Trim(string s) => s.Trim();

        public static string PadLeft(string s, int totalWidth, char paddingChar = ' ') => s.PadLeft(totalWidth, paddingChar);

        public static string PadRight(string s, int totalWidth, char paddingChar = ' ') => s.PadRight(totalWidth, paddingChar);

        public static string Remove(string s, int startIndex) => s.Remove(startIndex);

        public static string Remove(string s, int startIndex, int count) => s.Remove(startIndex, count);

        public static string Replace(string s, string oldValue, string newValue) => s.Replace(oldValue, newValue);

        public static string Substring(string s, int startIndex) => s.Substring(startIndex);

        public static string Substring(string s, int startIndex, int length) => s.Substring(startIndex, length);

        public static DateTime AddDays(DateTime date, double value) => date.AddDays(value);

        public static DateTime AddHours(DateTime date, double value) => date.AddHours(value);

        public static DateTime AddMinutes(DateTime date, double value) => date.AddMinutes(value);

        public static DateTime AddSeconds(DateTime date, double value) => date.AddSeconds(value);

        public static DateTime AddMonths(DateTime date, int value) => date.AddMonths(value);

        public static DateTime AddYears(DateTime date, int value) => date.AddYears(value);

        public static TimeSpan DateDiff(DateTime date1, DateTime date2) => date1 - date2;

        public static DateTime DateSerial(int year, int month, int day) => new(year, month, day);

        public static int Day(DateTime date) => date.Day;

        public static string DayOfWeek(DateTime date) => Culture.DateTimeFormat.GetDayName(date.DayOfWeek);

        public static int DayOfYear(DateTime date) => date.DayOfYear;

        public static int DaysInMonth(int year, int month) => DateTime.DaysInMonth(year, month);

        public static int Hour(DateTime date) => date.Hour;

        public static int Minute(DateTime date) => date.Minute;

        public static int Month(DateTime date) => date.Month;

        public static string MonthName(int month) => Culture.DateTimeFormat.GetMonthName(month);

        public static int Second(DateTime date) => date.Second;

        public static int WeekOfYear(DateTime date) =>
            Culture.Calendar.GetWeekOfYear(date, Culture.DateTimeFormat.CalendarWeekRule, Culture.DateTimeFormat.FirstDayOfWeek);

        public static int Year(DateTime date) => date.Year;

        public static string Format(string format, params object[] args) => string.Format(format, args);

        public static string FormatCurrency(object value, int decimalDigits = 2) => string.Format(Culture, "{0:C" + decimalDigits + "}", value);

        public static string FormatNumber(object value, int decimalDigits = 2) => string.Format(Culture, "{0:N" + decimalDigits + "}", value);

        public static string FormatPercent(object value, int decimalDigits = 2) => string.Format(Culture, "{0:P" + decimalDigits + "}", value);

        public static string FormatDateTime(DateTime value, string format = "G") => value.ToString(format, Culture);

        /// <summary>
        /// FastReport's ToRoman writes the value as Roman numerals, but this stub gives the plain
        /// digits, as it does for the word conversions.
        /// </summary>
        public static string ToRoman(object value) => Digits(value);

        public static string ToWords(object value, params object[] options) => Digits(value);

        public static string ToWordsIn(object value, params object[] options) => Digits(value);

        public static string ToWordsDe(object value, params object[] options) => Digits(value);

        public static string ToWordsEnGb(object value, params object[] options) => Digits(value);

        public static string ToWordsEs(object value, params object[] options) => Digits(value);

        public static string ToWordsFr(object value, params object[] options) => Digits(value);

        public static string ToWordsNl(object value, params object[] options) => Digits(value);

        public static string ToWordsRu(object value, params object[] options) => Digits(value);

        public static string ToWordsUkr(object value, params object[] options) => Digits(value);

        public static string ToWordsSp(object value, params object[] options) => Digits(value);

        public static string ToWordsPersian(object value, params object[] options) => Digits(value);

        public static string ToWordsPl(object value, params object[] options) => Digits(value);

        public static string ToLetters(object value, bool isUpper = true) => Digits(value);

        public static string ToLettersRu(object value, bool isUpper = true) => Digits(value);

        private static string Digits(object value) => Convert.ToString(value, Culture);

        public static object Choose(double index, params object[] choice) =>
            index >= 1 && index <= choice.Length ? choice[(int)index - 1] : null;

        public static object IIf(bool expression, object truePart, object falsePart) => expression ? truePart : falsePart;

        public static object Switch(params object[] expressions)
        {
            for (var i = 0; i + 1 < expressions.Length; i += 2)
            {
                if (expressions[i] is true)
                {
                    return expressions[i + 1];
                }
            }

            return null;
        }

        public static bool IsNull(Report report, string name) => report.GetColumnValue(name) is null;

        public static object IfNull(object expression, object defaultValue) =>
            expression is null || expression is DBNull ? defaultValue : expression;
    }
}
