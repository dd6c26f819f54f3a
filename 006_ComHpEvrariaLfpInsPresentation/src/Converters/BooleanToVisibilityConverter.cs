/*
 * Turns bound booleans into Visibility, either from one bool or from two or three bools combined
 * by a MultiBinding. A single value maps true to Visible and false to Collapsed; a non-bool source
 * or a target other than Visibility throws InvalidCastException. The multi-value path returns
 * UnsetValue while any binding has no value yet. It passes two-value bindings to ConvertTwoValues
 * and reads every other count as three flags.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool) && !(value is bool?))
            {
                throw new InvalidCastException("Conversion source type: bool");
            }

            if (targetType == typeof(Visibility))
            {
                // False gives Collapsed rather than Hidden, so the element also gives up its
                // layout space.
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }

            throw new InvalidCastException("Conversion target types is Visibility.");
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            // Any count other than two reads indexes 0 to 2, so a MultiBinding on this path needs
            // at least three values.
            if (values.Count() == 2)
            {
                return ConvertTwoValues(values, targetType, parameter, culture);
            }

            bool isMoreThanThreeComponent = (bool)values[0];
            bool isConvergedWarning = (bool)values[1];
            bool isConvergedError = (bool)values[2];
            bool result = false;

            foreach (object item in values)
            {
                if (!(item is bool) && !(item is bool?))
                {
                    throw new InvalidCastException("Conversion source type: bool");
                }
            }

            // Visible only when all three flags are false. For example, (false, false, false)
            // gives Visible and (false, true, false) gives Collapsed.
            result = !isMoreThanThreeComponent && !isConvergedWarning && !isConvergedError;

            if (targetType == typeof(Visibility))
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }

            throw new InvalidCastException("Conversion target types is Visibility.");
        }

        public object ConvertTwoValues(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            bool isMoreThanThreeComponent = (bool)values[0];
            bool isConvergedWarning = (bool)values[1];
            bool result = false;

            foreach (object item in values)
            {
                if (!(item is bool) && !(item is bool?))
                {
                    throw new InvalidCastException("Conversion source type: bool");
                }
            }

            // Visible only when the first flag is true and the second is false. For example,
            // (true, false) gives Visible and (true, true) gives Collapsed.
            result = (!isConvergedWarning && isMoreThanThreeComponent);

            if (targetType == typeof(Visibility))
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }

            throw new InvalidCastException("Conversion target types is Visibility.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Visibility))
            {
                throw new InvalidCastException("Conversion source type: Visibility");
            }

            if (targetType == typeof(bool))
            {
                // Only Visible maps back to true; Hidden and Collapsed both give false.
                return (Visibility)value == Visibility.Visible;
            }

            throw new InvalidCastException("Conversion target type is bool.");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
