/*
 * Base for view models that raises property-change notifications and keeps per-property error
 * lists for WPF's INotifyDataErrorInfo. SetProperty stores and notifies only on a real change.
 * Validate checks one property's candidate value, while ValidateAll rebuilds the table for every
 * public property; both combine data-annotation results, translated through application resources,
 * with messages from OnValidation handlers and then raise ErrorsChanged. A static event carries
 * notifications not tied to any instance.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;


namespace AlbeLix.ViewModels
{
    /// <summary>
    /// Based on: https://msdn.microsoft.com/en-us/library/system.componentmodel.inotifypropertychanged(v=vs.110).aspx article
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Public properties of the runtime type keyed by name, gathered once in the constructor so
        /// ValidateAll need not reflect on every run.
        /// </summary>
        private Dictionary<string, PropertyInfo> _membersForValidation;

        [SuppressMessage("Microsoft.MSDN", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpper")]
        [Conditional("DEBUG"), DebuggerStepThrough]
        [ExcludeFromCodeCoverage]
        public void VerifyPropertyName(string propertyName)
        {
            //// Verify that the property name matches a real,  
            //// public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // The Conditional attribute removes calls outside DEBUG builds; a subclass
                // overriding ThrowOnInvalidPropertyName to false makes a bad name pass silently.
                if (ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [ExcludeFromCodeCoverage]
        protected virtual bool ThrowOnInvalidPropertyName { get; set; } = true;

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <typeparam name="T">Type of Property</typeparam>
        /// <param name="storage">Field</param>
        /// <param name="value">New value</param>
        /// <param name="propertyName">Property name from caller (set automaticaly)</param>
        protected bool SetProperty<T>(ref T storage, T value,
            [CallerMemberName] string propertyName = null)
        {
            // Equal values return false and raise nothing, e.g. assigning 5 over 5, so bindings
            // are not refreshed needlessly.
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;

            storage = value;
            // Notification follows the write, so handlers reading the property see the new value.
            InvokePropertyChanged(propertyName);
            return true;
        }

        protected void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Validation

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// Receives a property name and value and returns extra messages; with several handlers
        /// attached, only the last one's returned list is used.
        /// </summary>
        protected event OnValidation OnValidation;
        /// <summary>
        /// Property name to its messages; the methods here add a key only when a property has at
        /// least one error, so HasErrors means some property is failing.
        /// </summary>
        protected readonly Dictionary<string, List<string>> PropErrors = new Dictionary<string, List<string>>();

        public BaseViewModel()
        {
            _membersForValidation = GetType().GetProperties().ToDictionary(p => p.Name, p => p);
        }

        protected void InvokeErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Static and raised with a null sender, so listeners cannot tell which instance or type
        /// raised it.
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChangedStatic;

        public static void InvokePropertyChangedStatic(string propertyName)
        {
            PropertyChangedStatic?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        public IEnumerable GetErrors(string propertyName)
        {
            if (PropErrors == null || !PropErrors.Any()) return Enumerable.Empty<object>();

            // An empty or null name returns every message of all properties flattened together; a
            // listed name returns its list, and an unlisted name an empty sequence.
            return !string.IsNullOrEmpty(propertyName) ? PropErrors.ContainsKey(propertyName) ? PropErrors[propertyName] : Enumerable.Empty<object>() : (from err in PropErrors from kv in err.Value select kv).Cast<object>();
        }

        public bool HasErrors => PropErrors?.Any() == true;

        public virtual void ValidateAll()
        {
            // Starting from an empty table drops errors of properties that have since become
            // valid.
            PropErrors.Clear();
            var totalValidationResults = new List<ValidationResult>();
            var vc = new ValidationContext(this);
            // The final true also evaluates attributes other than Required; each result names its
            // members, which the loop uses to split results per property.
            Validator.TryValidateObject(this, vc, totalValidationResults, true);

            foreach (var member in _membersForValidation.Keys)
            {
                var results = totalValidationResults.Where(r => r.MemberNames.Contains(member))
                    .Select(r => r.ErrorMessage)
                    .ToList();

                var errors = new List<string>();
                foreach (var result in results)
                {
                    // Each message is tried as a resource key, so an attribute may carry a key for
                    // a localized string; if no string is found the message is kept as written.
                    var c = Application.Current?.TryFindResource(result) as string;
                    if (!string.IsNullOrEmpty(c))
                        errors.Add(c);
                    else
                        errors.Add(result);
                }


                var reports =
                    OnValidation?.Invoke(member, _membersForValidation[member]?.GetValue(this));

                if (reports != null) errors.AddRange(reports);

                if (errors.Count > 0)
                {
                    if (PropErrors.ContainsKey(member))
                    {
                        if (PropErrors[member] == null)
                        {
                            PropErrors[member] = errors;
                        }
                        else
                        {
                            PropErrors[member].AddRange(errors);
                        }
                    }
                    else
                    {
                        PropErrors.Add(member, errors);
                    }
                }

                // Raised for every property, including error-free ones, so views clear any display
                // left from the previous run.
                InvokeErrorsChanged(member);
            }
        }

        protected virtual bool Validate(object value, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName)) throw new ArgumentNullException(nameof(propertyName));

            bool isCorrect = true;
            // Earlier messages are dropped first; if this run finds none the key stays absent.
            if (PropErrors.ContainsKey(propertyName))
                PropErrors.Remove(propertyName);
            var errors = new List<string>();
            var results = new List<ValidationResult>();
            var context = new ValidationContext(this, null, null) { MemberName = propertyName };

            if (!Validator.TryValidateProperty(value, context, results))
            {
                foreach (var result in results)
                {
                    var c = Application.Current?.TryFindResource(result.ErrorMessage) as string;
                    if (!string.IsNullOrEmpty(c))
                        errors.Add(c);
                    else
                        errors.Add(result.ErrorMessage);
                }
            }

            var reports = OnValidation?.Invoke(propertyName, value);
            if (reports != null)
            {
                if (reports.Count > 0)
                {
                    errors.AddRange(reports);
                }
            }

            if (errors.Count > 0)
            {
                isCorrect = false;
                PropErrors.Add(propertyName, errors);
            }

            // Raised even when valid so the view clears an earlier error display.
            InvokeErrorsChanged(propertyName);

            return isCorrect;
        }

        #endregion
    }
}
