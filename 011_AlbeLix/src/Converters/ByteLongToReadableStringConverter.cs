/*
 * Formats a signed byte count as a value with one decimal place in the largest binary unit, up to
 * EB. It can also return just the number or just the unit.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AlbeLix.Converters
{
    [ValueConversion(typeof(long), typeof(string))]
    public sealed class ByteLongToReadableStringConverter : IValueConverter
    {
        private static readonly string[] _units = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var byteCount = (long) value;
            var (readableValue, unit) = GetValueAndUnit(byteCount);

            // Parameter "number" gives 1.5, "text" gives KB, and anything else gives "1.5 KB", all
            // formatted with the binding culture.
            switch (parameter?.ToString())
            {
                case "number":
                    return readableValue.ToString(culture);
                case "text":
                    return unit;
                default:
                    return string.Format(culture, "{0} {1}", readableValue, unit);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        private static (double, string) GetValueAndUnit(long byteCount)
        {
            // Math.Log(0) is negative infinity, so zero returns early as 0 with the MB unit.
            if (byteCount == 0L) return (0, "MB");

            var magnitude = Math.Abs(byteCount);
            // The exponent is the floor of log base 1024: 1536 gives about 1.06, so 1 and KB, and
            // 1536/1024 is 1.5. The sign survives only through the division.
            var exponent = System.Convert.ToInt32(Math.Floor(Math.Log(magnitude, 1024)));

            exponent = Math.Max(0, Math.Min(exponent, 6));

            var readableValue = Math.Round(byteCount / Math.Pow(1024, exponent), 1, MidpointRounding.AwayFromZero);

            return (readableValue, _units[exponent]);
        }
    }
}
