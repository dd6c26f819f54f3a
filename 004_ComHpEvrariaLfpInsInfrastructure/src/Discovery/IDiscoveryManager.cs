using System;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery
{
    /// <summary>
    /// Discovers the printers of the network.
    /// </summary>
    public interface IDiscoveryManager
    {
        /// <summary>
        /// Raised once for each printer found.
        /// </summary>
        event EventHandler<PrinterEventArgs> PrinterDetected;

        /// <summary>
        /// Starts looking for printers.
        /// </summary>
        HPDiscoveryError StartDiscovery();

        /// <summary>
        /// Stops looking for printers.
        /// </summary>
        HPDiscoveryError StopDiscovery();
    }
}
