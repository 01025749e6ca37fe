/*
 * Markup extension that supplies a view model for a view, either for an explicit Type or for a
 * type named after the view's own type, and gets the instance from a shared resolver. InitResolver
 * must run before any view using it is built; until then the default resolver throws, except in
 * the designer, where it yields null.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace MinoDor.View.Extensions
{
    [MarkupExtensionReturnType(typeof(object))]
    public class ViewModelLocatorExtension : MarkupExtension
    {
        private static readonly bool _isDesignTime = DesignerProperties.GetIsInDesignMode(new DependencyObject());

        /// <summary>
        /// Static and shared by every use of the extension; InitResolver replaces it.
        /// </summary>
        private static Func<Type, object> _getInstance = t =>
        {
            if (_isDesignTime) return null;

            throw new InvalidOperationException("IoC not initialized!");
        };

        public ViewModelLocatorExtension()
        {
        }

        public ViewModelLocatorExtension(Type type)
        {
            Type = type;
        }

        [ConstructorArgument("type")]
        public Type Type { get; set; } = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var viewModelType = Type ?? ResolveViewModelTypeFromView(serviceProvider);
            var listViewModel = viewModelType != null ? _getInstance(viewModelType) : null;

            return listViewModel;
        }

        public static void InitResolver(Func<Type, object> resolver)
        {
            _getInstance = resolver;
        }

        private static Type ResolveViewModelTypeFromView(IServiceProvider serviceProvider)
        {
            if (serviceProvider.GetService(typeof(IProvideValueTarget)) is IProvideValueTarget service)
            {
                var view = (service.TargetObject as FrameworkElement) ?? throw new InvalidOperationException("Target must inherit from FrameworkElement");

                return GetViewModelType(view);
            }

            return null;
        }

        private static Type GetViewModelType(FrameworkElement view)
        {
            // Every "View" in the assembly-qualified name becomes "ViewModel", so
            // MinoDor.View.Controls.FooView maps to MinoDor.ViewModel.Controls.FooViewModel;
            // Type.GetType returns null when no such type exists.
            var viewModelString = view.GetType().AssemblyQualifiedName?.Replace("View", "ViewModel"); //-V3155

            return viewModelString != null ? Type.GetType(viewModelString) : null;
        }
    }
}
