/*
 * Static registry that maps a type name to one view model instance, so windows and views built
 * from XAML can find the view models the facade created. Views can subscribe per type and are
 * called back with Added whenever an instance for that type is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace PrinoTia
{
	public static class PrinoTiaVMContainer
	{
		/// <summary>
		/// Keyed by typeof(T).ToString() of the generic argument, not by the instance's runtime
		/// type. For example, Add&lt;IErrorViewModel&gt;(x) is found by
		/// Get&lt;IErrorViewModel&gt;() but not by Get with x's concrete class.
		/// </summary>
		private static readonly Dictionary<string, object> _viewModels = new Dictionary<string, object>();
		private static readonly Dictionary<string, List<Action<ViewModelEventEnum, object>>> _notificationReceiver = new Dictionary<string, List<Action<ViewModelEventEnum, object>>>();
		
		public static void Add<T>(T instance)
		{
			var identifier = typeof(T).ToString();

			_viewModels.Add(identifier, instance);

			if (_notificationReceiver.ContainsKey(identifier))
			{
				foreach (var callback in _notificationReceiver[identifier])
				{
					callback(ViewModelEventEnum.Added, instance);
				}
			}
		}

		public static T Get<T>() where T : class
		{
			if (!_viewModels.ContainsKey(typeof(T).ToString())) return null;
			return (T)_viewModels[typeof(T).ToString()];
		}

		public static void Remove<T>()
		{
			_viewModels.Remove(typeof(T).ToString());
		}


		public static void RegisterForChanges<T>(Action<ViewModelEventEnum, object> callback)
		{
			var identifier = typeof(T).ToString();
			var alreadyRegistered = _notificationReceiver.ContainsKey(identifier);

			if (!alreadyRegistered)
			{
				var list = new List<Action<ViewModelEventEnum, object>> {callback};
				_notificationReceiver.Add(identifier, list);
			}
			else
			{
				// Duplicates are detected by delegate equality (target and method), so each
				// instance of the same class gets its own callback registered.
				var found = _notificationReceiver[identifier]
					.Any(r => r.Equals(callback));

				if (!found)
					_notificationReceiver[identifier].Add(callback);
			}
		}

		/// <summary>
		/// Empties only the instances; registered callbacks stay, so views are notified again when
		/// new instances are added.
		/// </summary>
		public static void Clear()
        {
			_viewModels.Clear();
        }
	}
}
