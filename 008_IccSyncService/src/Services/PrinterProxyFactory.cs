using DevicesManager.Contracts;
using IccSyncCommon.Models;
using System;

namespace DevicesManager.Services
{
    /// <summary>
    /// Maps the model named by the caller (Dune or Lion) to the printer kind it is synced as.
    /// </summary>
    public class PrinterProxyFactory : IPrinterProxyFactory
    {
        public PrinterProxy GetProxyPrinter(string name, string url, string model)
        {
            if (string.IsNullOrEmpty(url) || !Enum.TryParse(model, true, out DeviceModel deviceModel)
                || !Enum.IsDefined(typeof(DeviceModel), deviceModel))
            {
                return null;
            }
            return new PrinterProxy { DeviceModel = deviceModel, ProxyUri = new Uri(url), QueueName = name };
        }
    }
}
