// Stand-in for the maker's general library Rendazo.Utils (data conversions part), which cannot be had: parses
// and formats numbers in the German number format (1.234,56).
using System;
using System.Globalization;

namespace Rendazo.Utils.Classes.DataConversions
{
    public class NumericConversionParameter
    {
        public virtual byte NrDigits { get; set; }

        public string FormatString { get; set; }

        public IFormatProvider FormatProvider { get; set; }
    }

    public class StringToNumberConversionParameter : NumericConversionParameter
    {
        /// <summary>The error of the last conversion, or null.</summary>
        public Exception Exception { get; set; }

        public bool ThrowExceptionOnFail { get; set; }
    }

    public class StringConversions
    {
        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        /// <summary>A new parameter object on each call: German format, errors reported, not thrown.</summary>
        public StringToNumberConversionParameter DefaultStringToNumberConversionParameter =>
            new StringToNumberConversionParameter { FormatProvider = German, ThrowExceptionOnFail = false };

        /// <summary>Parses a number such as "1.234,56" or "-5"; on failure sets the parameter's Exception and
        /// returns 0, or throws when ThrowExceptionOnFail is set.</summary>
        public decimal StringToDecimal(string text, StringToNumberConversionParameter parameter)
        {
            var provider = parameter?.FormatProvider ?? German;
            if (decimal.TryParse(text, NumberStyles.Number, provider, out var result))
            {
                return result;
            }
            var exception = new FormatException("Keine gültige Zahl: " + text);
            if (parameter == null || parameter.ThrowExceptionOnFail)
            {
                throw exception;
            }
            parameter.Exception = exception;
            return 0;
        }

        public string FormatNumber(decimal value, NumericConversionParameter parameter)
        {
            var provider = parameter.FormatProvider ?? CultureInfo.CurrentCulture;
            var format = string.IsNullOrEmpty(parameter.FormatString) ? "N" + parameter.NrDigits : parameter.FormatString;
            return value.ToString(format, provider);
        }
    }
}
