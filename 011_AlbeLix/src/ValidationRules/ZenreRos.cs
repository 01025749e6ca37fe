/*
 * WPF validation rules sharing one base: Validate turns the subclass's IsValid answer into success
 * or a failure carrying ErrorMessage. The rules here accept anything, only a true bool, or only a
 * string with a non-whitespace character.
 */
using System.Globalization;
using System.Windows.Controls;

namespace AlbeLix.ValidationRules
{
    public abstract class ZenreRo : ValidationRule
    {
        public string ErrorMessage { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The culture is not passed on, so IsValid always receives null for it.
            return IsValid(value) ? Success : Error;
        }

        protected abstract bool IsValid(object value, CultureInfo cultureInfo = null);

        protected ValidationResult Error => new ValidationResult(false, ErrorMessage);

        protected ValidationResult Success => new ValidationResult(true, null);
    }

    public sealed class NoRule : ZenreRo
    {
        protected override bool IsValid(object value, CultureInfo cultureInfo = null)
        {
            return true;
        }
    }

    public sealed class IsNotTrueRule : ZenreRo
    {
        protected override bool IsValid(object value, CultureInfo cultureInfo = null)
        {
            return (bool)value;
        }
    }

    public sealed class NotNullOrWhitespaceRule : ZenreRo
    {
        protected override bool IsValid(object value, CultureInfo cultureInfo = null)
        {
            // Null and every non-string value fail.
            if (!(value is string str))
                return false;

            return !string.IsNullOrWhiteSpace(str);
        }
    }
}
