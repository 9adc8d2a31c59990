/*
 * Turns a bound value into text with a fixed number of decimals chosen by a format kind, for use
 * as a WPF binding converter. The kind comes from the Format property unless the binding parameter
 * supplies one, either as the enum itself or as its name, matched case-insensitively. Converting
 * back returns the value unchanged.
 */
using System;
using System.Windows.Data;

namespace IxneVio
{
    [ValueConversion(typeof(object), typeof(string))]
    public class StringFormatConverter : IValueConverter
    {
        //Défini le type de formatage
        [Serializable]
        public enum FormatType
        { Tension, Puissance, Intensite, Temperature, Duree, Integer, Annee }

        public FormatType Format { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string format = "{0:F4}";
            FormatType formatType = Format;

            // A parameter of any other type, or a null one, is ignored and Format is kept.
            if (parameter is FormatType)
            {
                formatType = (FormatType)parameter;
            }
            else if (parameter is string)
            {
                try
                {
                    formatType = (FormatType)Enum.Parse(typeof(FormatType), parameter as string, true);
                }
                catch (Exception)
                {
                    // Enum.Parse also accepts numeric strings, so only text that is neither a
                    // member name nor a number ends up here.
                    throw new ArgumentException("Le formatage spécifié est inconnu.");
                }
            }

            // Example: 3.14159 gives "3.14" for Tension and "3" for Puissance; a kind without a
            // case keeps the F4 default, "3.1416", with the culture's decimal separator.
            switch (formatType)
            {
                case FormatType.Tension:
                    format = "{0:F2}";
                    break;
                case FormatType.Puissance:
                    format = "{0:F0}";
                    break;
                case FormatType.Intensite:
                    format = "{0:F6}";
                    break;
                case FormatType.Duree:
                    format = "{0:F1}";
                    break;
                case FormatType.Temperature:
                    format = "{0:F2}";
                    break;
                case FormatType.Integer:
                    format = "{0:F0}";
                    break;
                case FormatType.Annee:
                    format = "{0:F2}";
                    break;
            }

            if (format != null)
            {
                return string.Format(culture, format, value);
            }
            else
            {
                return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
