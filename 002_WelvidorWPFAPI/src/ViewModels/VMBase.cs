using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Welvidor.WPFAPI.ViewModels
{
	/// <summary>
	/// Base of the view models: property values by name, change notification and validation
	/// </summary>
	public class VMBase : INotifyPropertyChanged, IDataErrorInfo
	{
		/// <summary>
		/// Every property value, keyed by member name. A missing key reads as default(T).
		/// </summary>
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public event PropertyChangedEventHandler PropertyChanged;

		public string Error => string.Empty;

		public string this[string propertyName] => OnValidate(propertyName);

		protected T PropertyValue<T>(Expression<Func<T>> property)
		{
			// Throws InvalidCastException if a different type was stored under the same name.
			return values.TryGetValue(NameOf(property), out var value) ? (T)value : default(T);
		}

		protected void SetPropertyValue<T>(Expression<Func<T>> property, T value)
		{
			SetPropertyValue(NameOf(property), value);
		}

		protected void SetPropertyValue(string propertyName, object value)
		{
			// PropertyChanged is raised on every write, even when the value is unchanged.
			values[propertyName] = value;
			NotifyPropertyChanged(propertyName);
		}

		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Validates a property
		/// </summary>
		/// <returns>The error, empty if the property is valid</returns>
		protected virtual string OnValidate(string propertyName)
		{
			return string.Empty;
		}

		private static string NameOf<T>(Expression<Func<T>> property)
		{
			// The lambda body must be a plain member access such as () => Name. Anything else
			// throws InvalidCastException.
			return ((MemberExpression)property.Body).Member.Name;
		}
	}
}
