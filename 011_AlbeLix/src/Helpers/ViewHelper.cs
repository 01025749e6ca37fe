/*
 * Walks the logical tree and reflects over dependency properties, which ValidationHelper uses. It
 * also looks up string resources and keeps obsolete wrappers that pass work to the GUI thread
 * through DispatcherHelper. When no Application exists, those wrappers run the action directly on
 * the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AlbeLix.Extensions.System.Windows;

namespace AlbeLix.Helpers
{
    public static class ViewHelper
    {
        [Obsolete("Use DependencyObjectExtensions.FindFirstVisualChild<T> instead")]
        public static FrameworkElement FindFrameworkElementByName(string name, DependencyObject startObject)
            => startObject.FindFirstVisualChild<FrameworkElement>(name);

        public static List<FrameworkElement> GetAllUiElements(this FrameworkElement parent)
        {
            var result = new List<FrameworkElement>();
            // Children that are not FrameworkElements, such as strings or content elements, arrive
            // here as null from the cast, and their branch ends.
            if (parent == null) return result;

            // Pre-order, depth first: each parent comes before its descendants.
            result.Add(parent);
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
               result.AddRange(GetAllUiElements(child as FrameworkElement));
            }
            return result;
        }

        /// <summary>
        /// Collects the public static DependencyProperty fields of the type and its base types. The
        /// fields are static, so GetValue ignores the instance, and fields of type
        /// DependencyPropertyKey are left out.
        /// </summary>
        public static List<DependencyProperty> GetDependencyProperties(this DependencyObject dependencyObject)
            => dependencyObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(f => f.FieldType == typeof(DependencyProperty))
                .Select(info => info.GetValue(dependencyObject)).OfType<DependencyProperty>().ToList();

        [Obsolete("Please use AlbeLix.DispatcherHelper instead")]
        public static void ExecuteOnGuiThread(Action action)
        {
            if (Application.Current == null)
            {
                action();
            }
            else
            {
                DispatcherHelper.InvokeIfRequired(Application.Current.Dispatcher, action);
            }
        }

        [Obsolete("Please use AlbeLix.DispatcherHelper instead")]
        public static async Task AwaitExecuteOnGuiThread(Action action)
        {
            if (Application.Current == null)
            {
                action();
            }
            else
            {
               await DispatcherHelper.InvokeAsyncIfRequired(Application.Current.Dispatcher, action);
            }
        }

        /// <summary>
        /// Returns null when there is no Application, no such resource, or a resource that is not a
        /// string.
        /// </summary>
        public static string GetLanguageResourceString(string resource)
            => Application.Current?.TryFindResource(resource) as string;

        /// <summary>
        /// Makes WPF re-query CanExecute for all commands, on the GUI thread.
        /// </summary>
        [Obsolete("Please use AlbeLix.DispatcherHelper instead")]
        public static void InvalidateCommands()
            => ExecuteOnGuiThread(CommandManager.InvalidateRequerySuggested);
    }
}
