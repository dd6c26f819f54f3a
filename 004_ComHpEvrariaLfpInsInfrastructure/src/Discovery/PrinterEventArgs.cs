using System;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery
{
    /// <summary>
    /// Printer information sent when a printer is detected.
    /// </summary>
    public class PrinterEventArgs : EventArgs
    {
    }
}
