/*
 * Combines several bound commands into one RelayCommand that runs all of them and can execute only
 * when each of them can.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using System.Windows.Data;
using System.Collections.Generic;

using Welvidor.WPFAPI.Utils;
namespace Welvidor.WPFAPI.Converters
{
	[ValueConversion(typeof(ICommand[]), typeof(ICommand))]
	public class MultiCommandConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// OfType drops nulls and non-command values such as UnsetValue. With no commands left,
			// the result does nothing and reports that it can execute.
			var commands = values.OfType<ICommand>().ToList();
			return new RelayCommand(CompoundExecute(commands), CompoundCanExecute(commands));
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private Action<object> CompoundExecute(IEnumerable<ICommand> commands)
		{
			return parameter =>
			{
				// Commands run in binding order, each receiving the same parameter.
				foreach (var command in commands)
				{
					if (command != null)
						command.Execute(parameter);
				}
			};
		}

		private Predicate<object> CompoundCanExecute(IEnumerable<ICommand> commands)
		{
			return parameter =>
			{
				var result = true;
				foreach (var item in commands)
				{
					if (item != null)
						result &= item.CanExecute(parameter);
				}
				return result;
			};
		}
	}
}
