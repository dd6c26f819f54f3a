/*
 * Maps a bool to Visible or Collapsed in reverse and back, for WPF bindings. It throws
 * InvalidCastException when the source value or target type does not match.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PelriRix.Converters
{
	public class OppositeBooleanToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is not bool)
			{
				throw new InvalidCastException("Conversion source type: bool");
			}

			if (targetType == typeof(Visibility))
			{
				// true collapses the element and false shows it.
				return (bool)value ? Visibility.Collapsed : Visibility.Visible;
			}
			else
				throw new InvalidCastException("Conversion target types is Visibility.");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is not Visibility)
			{
				throw new InvalidCastException("Conversion source type: Visibility");
			}

			if (targetType == typeof(bool))
			{
				// Only Visible gives false, so Collapsed and Hidden both give true.
				return ((Visibility)value == Visibility.Visible) ? false : true;
			}
			else
				throw new InvalidCastException("Conversion target type is bool.");
		}
	}
}
