/*
 * Chains several IValueConverter instances so that one binding runs them in sequence, with each
 * converter's output becoming the next one's input. Every converter added through Converters,
 * which is also the XAML content property, must carry exactly one ValueConversionAttribute. The
 * collection-change handler caches that attribute per instance and checks that neighbouring source
 * and target types fit. Convert walks the list forwards and ConvertBack walks it backwards, using
 * the cached attributes to tell each converter which type to produce. The binding parameter
 * reaches only the converters whose positions are listed in PassParameterToIndices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using AlbeLix.Extensions.System.Collections.Generic;

namespace AlbeLix.Converters
{
    [ContentProperty("Converters")]
    public sealed class ValueConverterGroup : IValueConverter
    {
        public ValueConverterGroup()
        {
            // Subscribing in the constructor, before XAML adds any items, means every converter is
            // registered in _attributes before Convert or ConvertBack looks it up.
            _converters.CollectionChanged += OnConvertersChanged;
        }

        readonly ObservableCollection<IValueConverter> _converters = new ObservableCollection<IValueConverter>();
        /// <summary>
        /// Keyed by converter instance, so adding the same instance twice makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        readonly Dictionary<IValueConverter, ValueConversionAttribute> _attributes = new Dictionary<IValueConverter, ValueConversionAttribute>();
        int[] _passParameterToIndices = Array.Empty<int>();
        
        /// <summary>
        /// Takes comma-separated zero-based positions: "0,2" sends the parameter to the first and
        /// third converters and null to the rest. Null clears the list, and a piece that is not a
        /// number makes int.Parse throw.
        /// </summary>
        public string? PassParameterToIndices
        {
            get => string.Join(",", _passParameterToIndices.Select(i => i.ToString()));
            set
            {
                _passParameterToIndices = value?.Split(',').Select(s => int.Parse(s))?.ToArray() ?? Array.Empty<int>();
            }
        }
        
        public ObservableCollection<IValueConverter> Converters => _converters;

        object IValueConverter.Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // An empty group yields UnsetValue, which the binding treats as having no value.
            if (!_converters.Any()) return DependencyProperty.UnsetValue;

            object? result = value;

            int index = -1;
            foreach (IValueConverter converter in _converters)
            {
                index++;
                // Each converter is asked for the SourceType declared by the converter that
                // NextOrDefault returns, so it produces what that one accepts; when the lookup
                // yields null, the binding's own targetType is used.
                Type targetTypeOfConverter = GetTargetTypeOfConverter(_converters.NextOrDefault(converter, null), convert: true) ?? targetType;
                object? p = _passParameterToIndices.Length > 0 && _passParameterToIndices.Contains(index) ? parameter : null;
                result = converter.Convert(result, targetTypeOfConverter, p, culture);
                // Binding.DoNothing stops the chain and is returned as it is, so later converters
                // never see it.
                if (result == Binding.DoNothing)
                {
                    break;
                }
            }

            return result;
        }

        object IValueConverter.ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (!_converters.Any()) return DependencyProperty.UnsetValue;

            object? result = value;

            // Counting down from Count keeps indices equal to forward positions: with three
            // converters, the first one visited (the last in the list) is index 2.
            var index = this.Converters.Count;
            foreach (IValueConverter converter in _converters.Reverse())
            {
                index--;
                // Going backwards, the requested type is the TargetType of the converter that
                // PreviousOrDefault returns, falling back to the binding's targetType.
                Type? targetTypeOfConverter = GetTargetTypeOfConverter(_converters.PreviousOrDefault(converter, null), convert: false) ?? targetType;
                object? p = _passParameterToIndices.Length > 0 && _passParameterToIndices.Contains(index) ? parameter : null;
                result = converter.ConvertBack(result, targetTypeOfConverter, p, culture);
                if (result == Binding.DoNothing)
                {
                    break;
                }
            }
            return result;
        }

        private Type? GetTargetTypeOfConverter(IValueConverter converter, bool convert)
        {
            if (converter == null) return null;
            // Every converter in the collection has an entry here, added by OnConvertersChanged.
            ValueConversionAttribute attribute = _attributes[converter];
            return convert ? attribute.SourceType : attribute.TargetType;
        }

        private void OnConvertersChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            IList? newItems = null;

            // Replace drops the old instances' attributes before registering the new ones, Remove
            // only drops them, and Reset clears the cache and re-registers whatever the collection
            // now holds. Move changes nothing in the cache but still reaches validation, because
            // order matters.
            if (e.Action is NotifyCollectionChangedAction.Add or NotifyCollectionChangedAction.Replace)
            {
                if (e.Action == NotifyCollectionChangedAction.Replace)
                    foreach (var item in e.OldItems!)
                        _attributes.Remove((IValueConverter)item);
                newItems = e.NewItems;
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems!)
                    _attributes.Remove((IValueConverter)item);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _attributes.Clear();
                newItems = _converters;
            }

            if (newItems?.Cast<IValueConverter>().Any() ?? false)
            {
                foreach (IValueConverter converter in newItems)
                {
                    // SingleOrDefault itself throws when a converter carries more than one
                    // ValueConversionAttribute; a converter with none reaches the explicit
                    // InvalidOperationException.
                    ValueConversionAttribute attribute = TypeDescriptor.GetAttributes(converter)
                                                            .OfType<ValueConversionAttribute>()
                                                            .SingleOrDefault() 
                                                            ?? throw new InvalidOperationException("All converters added to a ValueConverterGroup must be decorated with exactly one ValueConversionAttribute.");

                    _attributes.Add(converter, attribute);
                }
            }

            if (_converters.Any()) ValidateConverters();
        }

        private void ValidateConverters()
        {
            ValueConversionAttribute? lastAttribute = null;

            // Checks that each converter's SourceType can accept the previous TargetType. The
            // order comes from the Converters collection.
            foreach (IValueConverter converter in _converters)
            {
                ValueConversionAttribute attribute = _attributes[converter];
                // Example: a bool-to-Visibility converter followed by one declaring SourceType
                // object passes, while one declaring SourceType string throws.
                if (lastAttribute != null && !attribute.SourceType.IsAssignableFrom(lastAttribute.TargetType))
                {
                    throw new InvalidOperationException("Consecutive converters' source and target types must match.");
                }

                lastAttribute = attribute;
            }
        }
    }
}
