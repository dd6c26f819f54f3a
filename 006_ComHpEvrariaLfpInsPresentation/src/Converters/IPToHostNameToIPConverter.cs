/*
 * A binding converter that shows an address in the form named by the converter parameter, using
 * HPDesignjetUtilityValidator. "HostName" resolves an IPv4 or IPv6 address to a host name, and
 * "IP" resolves a host name to an address. Input already in the requested form, or any other
 * parameter text, passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Converters
{
    public class IPToHostNameToIPConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string))
            {
                throw new InvalidCastException("Conversion source type: string");
            }

            // A null parameter leads to the InvalidCastException below, just as a non-string
            // target type does.
            if (targetType == typeof(string) && parameter != null)
            {
                HPAddressTypeValidator addressType = HPDesignjetUtilityValidator.ValidateAddress(value.ToString());
                string result = value.ToString();

                if
                (
                    (addressType == HPAddressTypeValidator.IPV4 || addressType == HPAddressTypeValidator.IPV6)
                    && parameter.ToString() == "HostName"
                )
                {
                    result = HPDesignjetUtilityValidator.GetHostNameFromIP(value.ToString());
                }
                else if (addressType == HPAddressTypeValidator.HostName && parameter.ToString() == "IP")
                {
                    result = HPDesignjetUtilityValidator.GetIPFromHost(value.ToString());
                }

                // A null or empty string, whether passed through or returned by a lookup, is
                // displayed as "-".
                if (String.IsNullOrEmpty(result))
                {
                    result = "-";
                }

                return result;
            }

            throw new InvalidCastException("Conversion target types is string.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
