/*
 * Turns a bound value into a WPF Visibility according to an Option chosen for each binding.
 * Convert takes the option from the binding's ConverterParameter when one is given, otherwise from
 * the Option property. It then dispatches to one public helper per rule family: booleans, counters
 * compared with a fixed number, null checks, empty or whitespace strings, and inverting an
 * existing Visibility. Each helper casts the value to the type its rule expects, so the option
 * must match the bound property's type. ConvertBack resolves the option the same way, also accepts
 * its name as a string, and maps a Visibility back to a bool for the boolean options.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace AlbeLix.Converters
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public sealed class VisibilityConverter : IValueConverter
    {
        /// <summary>
        /// This property is required when no parameter is supplied; with neither set, reading Value
        /// throws InvalidOperationException.
        /// </summary>
        public Option? Option { get; set; }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null parameter must be a boxed Option value, because this is an unboxing cast,
            // and it always takes precedence over the Option property.
            var option = parameter != null ? (Option)parameter : Option!.Value;

            switch (option)
            {
                #region to bool
                // Boolean options: true gives Visible and false gives the named hidden state; the
                // Inverse variants swap which boolean shows.
                case Converters.Option.ToBoolHidden:
                    return ConvertToBool(value, Visibility.Hidden);

                case Converters.Option.ToBoolCollapsed:
                    return ConvertToBool(value, Visibility.Collapsed);

                case Converters.Option.ToInverseBoolHidden:
                    return ConvertToInverseBool(value, Visibility.Hidden);

                case Converters.Option.ToInverseBoolCollapsed:
                    return ConvertToInverseBool(value, Visibility.Collapsed);
                    #endregion

                #region to counter
                // Counter options compare the value with 0. ToCounterToNullHidden maps 0 to Hidden
                // and any other count to Visible, while ToCounterToNullVisible maps 0 to Visible
                // and any other count to Collapsed.
                case Converters.Option.ToCounterToNullHidden:
                    return ConvertToCounterToNull(value, Visibility.Hidden, Visibility.Visible);

                case Converters.Option.ToCounterToNullCollapsed:
                    return ConvertToCounterToNull(value, Visibility.Collapsed, Visibility.Visible);

                case Converters.Option.ToCounterToNullVisible:
                    return ConvertToCounterToNull(value, Visibility.Visible, Visibility.Collapsed);
                #endregion

                #region to null
                // Null options hide a null value and show anything else, including an empty string
                // or 0.
                case Converters.Option.ToNullHidden:
                    return ConvertToNull(value, Visibility.Hidden);

                case Converters.Option.ToNullCollapsed:
                    return ConvertToNull(value, Visibility.Collapsed);

                // Reversed null check: a null value is Visible, and any non-null value becomes
                // Hidden, or Collapsed for the ElseCollapsed variant.
                case Converters.Option.ToNullVisible:
                    return ConvertToNullVisible(value, Visibility.Hidden);

                case Converters.Option.ToNullVisibleElseCollapsed:
                    return ConvertToNullVisible(value, Visibility.Collapsed);
                    #endregion

                #region to null or count
                // Only a string can count as non-empty; any other value reads as null through the
                // as cast and is hidden as if empty.
                case Converters.Option.ToNullOrEmptyHidden:
                    return ConvertToNullOrEmpty(value, Visibility.Hidden);

                case Converters.Option.ToNullOrEmptyCollapsed:
                    return ConvertToNullOrEmpty(value, Visibility.Collapsed);

                case Converters.Option.ToNullOrWhitespaceHidden:
                    return ConvertToNullOrWhiteSpace(value, Visibility.Hidden);

                case Converters.Option.ToNullOrWhitespaceCollapsed:
                    return ConvertToNullOrWhiteSpace(value, Visibility.Collapsed);

                // Composes two helpers: text "abc" gets Visible from the whitespace check, which
                // the inversion turns into Hidden; blank or null text gets Hidden, which is
                // inverted to Visible.
                case Converters.Option.ToInverseNullOrWhitespaceHidden:
                    return ConvertToInverseVisibility(ConvertToNullOrWhiteSpace(value, Visibility.Hidden), Visibility.Hidden);

                case Converters.Option.ToInverseNullOrWhitespaceCollapsed:
                    return ConvertToInverseVisibility(ConvertToNullOrWhiteSpace(value, Visibility.Collapsed), Visibility.Collapsed);

                #endregion

                // The value must already be a Visibility: Hidden or Collapsed become Visible, and
                // Visible becomes the chosen hidden state.
                case Converters.Option.ToInverseVisibilityHidden:
                    return ConvertToInverseVisibility(value, Visibility.Hidden);

                case Converters.Option.ToInverseVisibilityCollapsed:
                    return ConvertToInverseVisibility(value, Visibility.Collapsed);

                #region count or higher

                // Shows only at exactly 1: a count of 1 gives Visible, while 0 or 2 give
                // Collapsed.
                case Converters.Option.ToCounterToOne:
                    return ConvertToCounterToNull(value, Visibility.Visible, Visibility.Collapsed, 1);

                // Thresholds are inclusive: with a threshold of 2, a count of 2 or 3 is Visible
                // and a count of 1 is Collapsed.
                case Converters.Option.ToCounterToOneOrHigher:
                    return ConvertToNumberOrHigher(value, 1);

                case Converters.Option.ToCounterToTwoOrHigher:
                    return ConvertToNumberOrHigher(value, 2);
                #endregion

                default:
                    throw new NotImplementedException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack reads the parameter as an Option value or as a string name of an Option,
            // and falls back to the Option property.
            Option option;
            // A null or unparsable string parameter falls back to the Option property; if that is
            // also unset, an ArgumentException names the parameter's type.
            if (parameter is Converters.Option optionParameter) option = optionParameter;
            else if (!Enum.TryParse(parameter as string, out option))
            {
                if (!Option.HasValue) throw new ArgumentException(parameter?.GetType().ToString() + " is not a valid Option", nameof(parameter));
                option = Option.Value;
            }

            switch (option)
            {
                #region to bool
                // Visible maps back to true, and both Hidden and Collapsed map to false, so the
                // Hidden and Collapsed boolean options convert back identically.
                case Converters.Option.ToBoolHidden:
                    return ConvertBackToBool(value);

                case Converters.Option.ToBoolCollapsed:
                    return ConvertBackToBool(value);

                case Converters.Option.ToInverseBoolHidden:
                    return ConvertBackToInverseBool(value);

                case Converters.Option.ToInverseBoolCollapsed:
                    return ConvertBackToInverseBool(value);
                #endregion

                #region to counter
                case Converters.Option.ToCounterToNullHidden:
                    return ConvertBackToCounterToNull(value);

                case Converters.Option.ToCounterToNullCollapsed:
                    return ConvertBackToCounterToNull(value);

                case Converters.Option.ToCounterToNullVisible:
                    return ConvertBackToCounterToNull(value);
                #endregion

                #region to null
                case Converters.Option.ToNullHidden:
                    return ConvertBackToNull(value);

                case Converters.Option.ToNullCollapsed:
                    return ConvertBackToNull(value);
                #endregion

                #region count or higher

                case Converters.Option.ToCounterToOne:
                    return ConvertBackToCounterToNull(value);

                case Converters.Option.ToCounterToOneOrHigher:
                    return ConvertBackToNumberOrHigher(value);

                case Converters.Option.ToCounterToTwoOrHigher:
                    return ConvertBackToNumberOrHigher(value);
                #endregion

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns object so its result can be passed straight back in, as the inverse whitespace
        /// options do; the value must be a boxed Visibility or the cast throws.
        /// </summary>
        public object ConvertToInverseVisibility(object value, Visibility visibility)
        {
            var visibilityValue = (Visibility)value;

            if (visibilityValue == Visibility.Collapsed || visibilityValue == Visibility.Hidden)
                return Visibility.Visible;

            return visibility;
        }

        public object ConvertBackFromInverseVisibility(object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Null and the empty string both take the given visibility, but whitespace-only text such
        /// as "  " counts as content and is Visible.
        /// </summary>
        public object ConvertToNullOrEmpty(object value, Visibility visibility)
        {
            return string.IsNullOrEmpty(value as string) ? visibility : Visibility.Visible;
        }
        public object ConvertBackToNullOrEmpty(object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Whitespace-only text such as "  " takes the given visibility here, as do null, empty
        /// strings and non-string values.
        /// </summary>
        public object ConvertToNullOrWhiteSpace(object value, Visibility visibility)
        {
            return string.IsNullOrWhiteSpace(value as string) ? visibility : Visibility.Visible;
        }
        public object ConvertBackToNullOrWhiteSpace(object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The value must be a boxed bool; null or any other type makes the unboxing cast throw.
        /// </summary>
        public object ConvertToBool(object value, Visibility visibility)
        {
            return (bool)value ? Visibility.Visible : visibility;
        }
        /// <summary>
        /// The inverse of ConvertToBool, apart from the hidden state: only Visible counts as true.
        /// </summary>
        public object ConvertBackToBool(object value)
        {
            return (Visibility)value == Visibility.Visible;
        }

        public object ConvertToInverseBool(object value, Visibility visibility)
        {
            return (bool)value ? visibility : Visibility.Visible;
        }
        /// <summary>
        /// Anything other than Visible maps to true, mirroring ConvertToInverseBool.
        /// </summary>
        public object ConvertBackToInverseBool(object value)
        {
            return (Visibility)value != Visibility.Visible;
        }

        /// <summary>
        /// Tests for equality with number, which is 0 unless given. The value must be a boxed
        /// double or int, because other numeric types fail the int unboxing. With the defaults, 0
        /// yields ifNull and 5 yields visibility.
        /// </summary>
        public Visibility ConvertToCounterToNull(object value, Visibility ifNull, Visibility visibility, int number = 0)
        {
            if (value is double) // IntegerupDown returns a double
            {
                return ((double)value) == number ? ifNull : visibility;
            }
            return (int)value == number ? ifNull : visibility;
        }
        public object ConvertBackToCounterToNull(object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same boxing rule as ConvertToCounterToNull, returning Visible when the value is at least
        /// number: 1.0 with number 1 is Visible, and 0 is Collapsed.
        /// </summary>
        public Visibility ConvertToNumberOrHigher(object value, int number)
        {
            if (value is double) // IntegerupDown returns a double
            {
                return ((double)value) >= number ? Visibility.Visible : Visibility.Collapsed;
            }
            return (int)value >= number ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBackToNumberOrHigher(object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Any non-null value, including an empty string or 0, counts as present and is Visible.
        /// </summary>
        public object ConvertToNull(object value, Visibility visibility)
        {
            return value == null ? visibility : Visibility.Visible;
        }

        /// <summary>
        /// The reverse of ConvertToNull: only null is Visible, and everything else takes the given
        /// visibility.
        /// </summary>
        public object ConvertToNullVisible(object value, Visibility visibility)
        {
            return value != null ? visibility : Visibility.Visible;
        }

        public object ConvertBackToNull(object value)
        {
            throw new NotImplementedException();
        }
    }
}
