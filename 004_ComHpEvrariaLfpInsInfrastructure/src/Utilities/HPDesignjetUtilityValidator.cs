using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities
{
    /// <summary>
    /// Classifies printer addresses and resolves them between IP and host name.
    /// </summary>
    public static class HPDesignjetUtilityValidator
    {
        /// <summary>
        /// Tells whether a value is an IPv4 address, an IPv6 address or a host name.
        /// </summary>
        /// <param name="address">the value to classify.</param>
        /// <returns>its address type, Undefined when it is none (a command-line flag such as -s is none).</returns>
        public static HPAddressTypeValidator ValidateAddress(string address)
        {
            switch (Uri.CheckHostName(address?.Trim()))
            {
                case UriHostNameType.IPv4:
                    return HPAddressTypeValidator.IPV4;
                case UriHostNameType.IPv6:
                    return HPAddressTypeValidator.IPV6;
                case UriHostNameType.Dns:
                    return HPAddressTypeValidator.HostName;
                default:
                    return HPAddressTypeValidator.Undefined;
            }
        }

        /// <summary>
        /// Resolves an IP address to its host name.
        /// </summary>
        /// <returns>the host name, or an empty string when the look-up fails.</returns>
        public static string GetHostNameFromIP(string ipAddress)
        {
            try
            {
                return Dns.GetHostEntry(ipAddress.Trim('[', ']')).HostName;
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("HPDesignjetUtilityValidator:GetHostNameFromIP() ---> " + ipAddress + ": " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves a host name to its IP address, IPv4 first.
        /// </summary>
        /// <returns>the address, or an empty string when the look-up fails.</returns>
        public static string GetIPFromHost(string hostName)
        {
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(hostName);
                IPAddress address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.First();
                return address.ToString();
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("HPDesignjetUtilityValidator:GetIPFromHost() ---> " + hostName + ": " + ex.Message);
                return string.Empty;
            }
        }
    }
}
