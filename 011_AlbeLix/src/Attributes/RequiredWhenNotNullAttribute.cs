/*
 * A validation attribute that requires the decorated property to be non-null whenever a named
 * sibling property, read by reflection, is non-null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AlbeLix.Attributes;
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public sealed class RequiredWhenNotNullAttribute : ValidationAttribute
{
    private readonly string _propertyName;

    public RequiredWhenNotNullAttribute(string propertyName)
    {
        _propertyName = propertyName;
    }

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        var otherPropertyInfo = validationContext.ObjectType.GetProperty(_propertyName) ??
            throw new ArgumentException("Property " + _propertyName + " not found");
        var otherValue = otherPropertyInfo.GetValue(validationContext.ObjectInstance);

        // Fails only when the sibling has a value and this one is null. Example: sibling "x" with
        // this value null fails; sibling null always passes.
        return otherValue != null && value == null
             ? new ValidationResult(ErrorMessage ?? $"Value cannot be null when {_propertyName} is not.", [validationContext.MemberName!])
             : ValidationResult.Success;
    }

}
