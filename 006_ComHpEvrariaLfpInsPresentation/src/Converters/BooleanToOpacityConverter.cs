/*
 * A binding converter that turns a bool into an opacity: true gives 1.0 and false gives 0.4. A
 * value that is not a bool, or a target type other than double, logs an error and returns full
 * opacity 1.0 instead of failing the binding. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Converters
{
    public class BooleanToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 1.0;

            // A null source also takes this branch, because a null bool? boxes to null and matches
            // neither type test.
            if (!(value is bool) && !(value is bool?))
            {
                result = 1.0;
                HPDIntegratedInstallerLogger.Logger.Error("BooleanToOpacityConverter: Failed conversion to a Boolean type.");
            }
            // Converter accepted values only when the target type is double with a value of 1.0 or 0.4.
            else if (targetType == typeof(Double))
            {
                // For example, false bound to an element's Opacity makes it 0.4.
                result = (bool)value ? 1 : 0.4;
            }
            else
            {
                result = 1.0;
                HPDIntegratedInstallerLogger.Logger.Error("BooleanToOpacityConverter: Failed conversion to Double target type.");
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
