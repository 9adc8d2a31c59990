/*
 * Shortens bound text for WPF display: a string longer than the limit is cut and ends with a
 * five-character marker, so the result is exactly the limit long. Shorter strings pass through
 * unchanged, and a non-string value shows as empty text.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace IxneVio
{
    [ValueConversion(typeof(object), typeof(string))]
    public class StringTroncatConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string input = value as string;
            string ligature = "(...)";
            int takeChars = 20;

            // parameter, number of chars to show
            if (parameter is string)
            {
                try
                {
                    // A parameter that is not an integer becomes an ArgumentException; for long
                    // input the limit must be at least five, or the Substring length turns
                    // negative and throws.
                    takeChars = int.Parse(parameter as string);
                }
                catch (Exception)
                {
                    throw new ArgumentException("Le formatage spécifié est inconnu.");
                }
            }
            if (input != null)
            {
                if (input.Length <= takeChars)
                {
                    return input;
                }
                else
                {
                    // Example: with the default of 20, a 30-character string keeps its first 15
                    // characters plus "(...)", 20 characters in all.
                    return input.Substring(0, takeChars - ligature.Length) + ligature;
                }

            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
