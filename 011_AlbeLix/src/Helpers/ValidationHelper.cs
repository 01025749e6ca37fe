/*
 * Checks every binding validation rule under a container without waiting for user input. It can
 * also push failing bindings to their source so they show their errors.
 */
using System.Globalization;
using System.Linq;
using DependencyProperty = System.Windows.DependencyProperty;
using FrameworkElement = System.Windows.FrameworkElement;
using ValidationRule = System.Windows.Controls.ValidationRule;
using Binding = System.Windows.Data.Binding;
using BindingOperations = System.Windows.Data.BindingOperations;

namespace AlbeLix.Helpers
{
    public static class ValidationHelper
    {
        public static bool AreAllRulesInUiElementValid(FrameworkElement container, bool updateBinding = true)
        {
            var result = true;

            foreach (var child in container.GetAllUiElements())
            {
                foreach (var dp in child.GetDependencyProperties())
                {
                    // Only a plain Binding is returned here; a MultiBinding is skipped.
                    var binding = BindingOperations.GetBinding(child, dp);
                    if (binding == null) continue;

                    // Each rule gets the current target value, and a binding with no rules passes.
                    if (binding.ValidationRules.All(rule => rule.Validate(child.GetValue(dp), CultureInfo.CurrentCulture).IsValid))
                        continue;

                    // Without updating, the first failure ends the walk; with updating, every
                    // failing binding is updated before false is returned.
                    if (!updateBinding)
                        return false;

                    result = false;

                    var bindingExpression = child.GetBindingExpression(dp);
                    bindingExpression?.UpdateSource();
                }
            }

            return result;
        }
    }
}
