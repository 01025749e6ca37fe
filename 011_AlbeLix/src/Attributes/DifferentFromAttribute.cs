/*
 * A validation attribute that fails when the decorated property equals another property of the
 * same object, named by a string. It finds the other property by reflection on the validated
 * instance and compares the two with object.Equals.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AlbeLix.Attributes;
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class DifferentFromAttribute : ValidationAttribute
    {
        private readonly string _otherPropertyName;

        public DifferentFromAttribute(string otherPropertyName)
        {
            _otherPropertyName = otherPropertyName;
        }
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // An unknown property name throws instead of returning a validation failure.
            var otherPropertyInfo = validationContext.ObjectType.GetProperty(_otherPropertyName) ??
                throw new ArgumentException("Property " + _otherPropertyName + " not found");
            var otherValue = otherPropertyInfo.GetValue(validationContext.ObjectInstance);

            // Both member names go into the result, so bound UIs can flag both fields. Two nulls
            // count as equal and fail.
            return Equals(value, otherValue)
                ? new ValidationResult(ErrorMessage ?? "The value must be different from the value of " + _otherPropertyName,
                    [validationContext.MemberName!, _otherPropertyName])
                : ValidationResult.Success;
        }
    }
