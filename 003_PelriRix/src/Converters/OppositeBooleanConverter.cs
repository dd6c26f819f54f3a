/*
 * Inverts a bool in both binding directions. A value that is not a bool, including null, comes
 * back as null, and the target type and parameter are ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PelriRix.Converters
{
	public class OppositeBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var inputValue = value as bool?;
			if (inputValue != null)
				inputValue = !inputValue;
			return inputValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var inputValue = value as bool?;
			if (inputValue != null)
				inputValue = !inputValue;
			return inputValue;
		}
	}
}
