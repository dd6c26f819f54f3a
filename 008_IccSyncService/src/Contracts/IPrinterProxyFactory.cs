using IccSyncCommon.Models;

namespace DevicesManager.Contracts
{
    /// <summary>
    /// Describes a printer queue for the sync; null when its model is not supported.
    /// </summary>
    public interface IPrinterProxyFactory
    {
        PrinterProxy GetProxyPrinter(string name, string url, string model);
    }
}
