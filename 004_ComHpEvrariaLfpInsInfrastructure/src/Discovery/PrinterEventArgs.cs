using System;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery
{
    /// <summary>
    /// Printer information sent when a printer is detected.
    /// </summary>
    public class PrinterEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the printer's IPv4 address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the printer's host name.
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets the printer's make and model.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets how the printer is reached.
        /// </summary>
        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Gets or sets the printer's status.
        /// </summary>
        public ConnectionStatus ConnectionStatus { get; set; }
    }
}
