using System;
using System.Collections.Generic;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities
{
    /// <summary>
    /// Checks the values that the elevated process receives on its command line.
    /// </summary>
    public static class ValidatorHelper
    {
        /// <summary>
        /// Trims the value and drops control characters. PowerShell reads the typographic single
        /// quotes as quotes too, so they become plain ones, which the command builders double.
        /// </summary>
        /// <param name="input">the command line value.</param>
        /// <returns>the value to use.</returns>
        public static string SanitizeInput(string input)
        {
            if (input == null)
                return string.Empty;
            var kept = input.Where(c => !char.IsControl(c)).Select(c => "\u2018\u2019\u201A\u201B".IndexOf(c) >= 0 ? '\'' : c);
            return new string(kept.ToArray()).Trim();
        }

        /// <summary>
        /// True for an absolute URI or path of a local file; a network path is refused, as only
        /// its AbsolutePath (without the host) is used afterwards.
        /// </summary>
        /// <param name="uriString">the URI or path of the INF file.</param>
        /// <returns>true if it can be used.</returns>
        public static bool ValidateUri(string uriString)
        {
            return Uri.TryCreate(uriString, UriKind.Absolute, out var uri) && uri.IsFile && !uri.IsUnc;
        }

        /// <summary>
        /// True for an IPv4 or IPv6 address or a host name.
        /// </summary>
        /// <param name="input">the address given.</param>
        /// <param name="address">the address for the later steps: IPv6 in brackets, as URLs take it.</param>
        /// <returns>true if it is an address or a host name.</returns>
        public static bool ValidateIPOrHostName(string input, out string address)
        {
            address = string.Empty;
            string value = (input ?? string.Empty).Trim();
            switch (HPDesignjetUtilityValidator.ValidateAddress(value))
            {
                case HPAddressTypeValidator.IPV4:
                case HPAddressTypeValidator.HostName:
                    address = value;
                    return true;
                case HPAddressTypeValidator.IPV6:
                    address = "[" + value.Trim('[', ']') + "]";
                    return true;
                default:
                    HPDIntegratedInstallerLogger.Logger.Error("ValidatorHelper:ValidateIPOrHostName() ---> Not an address: " + value);
                    return false;
            }
        }

        /// <summary>
        /// True when one of the supported SKUs is contained in the name, ignoring case.
        /// </summary>
        /// <param name="dnsName">the queue name.</param>
        /// <param name="skus">the supported SKUs of the configuration.</param>
        /// <returns>true if the name is a supported printer's.</returns>
        public static bool ValidateDnsName(string dnsName, List<string> skus)
        {
            if (!skus.Any(sku => dnsName.ToUpperInvariant().Contains(sku.ToUpperInvariant())))
                return false;
            HPDIntegratedInstallerLogger.Logger.Info("ValidatorHelper:ValidateDnsName() ---> DNS Name correct.");
            return true;
        }
    }
}
