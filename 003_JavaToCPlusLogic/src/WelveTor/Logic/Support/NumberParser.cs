using System.Globalization;

namespace WelveTor.Logic.Support
{
    /// <summary>
    /// Reads the argument numbers in the method manglers' argument templates ("A1", "A2", ...).
    /// </summary>
    internal static class NumberParser
    {
        /// <summary>
        /// True when text is a non-empty run of decimal digits that fits an int.
        /// </summary>
        public static bool IsInteger(string text)
        {
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int _);
        }

        public static int ParseInt(string text)
        {
            return int.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
        }
    }
}
