using System;
using System.Linq;
using System.Printing;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Application
{
    /// <summary>
    /// Creates, finds and changes print queues through PowerShell and System.Printing. Creating
    /// it touches nothing.
    /// </summary>
    public class PrinterQueueManager
    {
        /// <summary>
        /// A queue that Windows added through WSD for this address (its location names the
        /// address) is moved to a standard TCP/IP port for the address.
        /// </summary>
        /// <param name="address">the printer's address.</param>
        public void checkWSDPortAndModifyToTCP(string address)
        {
            try
            {
                using (var server = new LocalPrintServer())
                {
                    foreach (PrintQueue queue in server.GetPrintQueues())
                    {
                        if (!queue.QueuePort.Name.StartsWith("WSD", StringComparison.OrdinalIgnoreCase) || !queue.Location.Contains(address))
                            continue;
                        HPDIntegratedInstallerLogger.Logger.Info("PrinterQueueManager:checkWSDPortAndModifyToTCP() ---> WSD queue " + queue.Name + " moves to a TCP/IP port.");
                        string port = Quote("IP_" + address);
                        PowershellHelper.RunPowerShell("Add-PrinterPort -Name " + port + " -PrinterHostAddress " + Quote(address), false);
                        PowershellHelper.RunPowerShell("Set-Printer -Name " + Quote(queue.Name) + " -PortName " + port, false);
                    }
                }
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("PrinterQueueManager:checkWSDPortAndModifyToTCP() ---> " + ex.Message);
            }
        }

        /// <summary>
        /// Adds an IPP printer for the address.
        /// </summary>
        /// <param name="address">the printer's address.</param>
        /// <returns>true if the printer was added.</returns>
        public bool AddIPPPort(string address)
        {
            return PowershellHelper.RunPowerShell(Constants.commandAddIPPPrinter + Quote("http://" + address + ":631/ipp/print"), false) == "Success";
        }

        /// <summary>
        /// Tells whether a queue of the print server prints to the address.
        /// </summary>
        /// <param name="address">the printer's address.</param>
        /// <param name="printServer">the print server.</param>
        /// <returns>true if a queue's port names the address.</returns>
        public bool getIfPrinterIsInstalledWithIp(string address, LocalPrintServer printServer)
        {
            foreach (PrintQueue queue in printServer.GetPrintQueues())
            {
                if (queue.QueuePort.Name.IndexOf(address, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    HPDIntegratedInstallerLogger.Logger.Info("PrinterQueueManager:getIfPrinterIsInstalledWithIp() ---> Queue " + queue.Name + " prints to " + address);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renames a queue.
        /// </summary>
        /// <param name="oldName">the queue's name.</param>
        /// <param name="newName">its new name.</param>
        /// <returns>true if it was renamed.</returns>
        public bool RenamePrinterQueue(string oldName, string newName)
        {
            return PowershellHelper.RunPowerShell(Constants.commandRenamePrinter + Quote(oldName) + Constants.commandRenamePrinterNewName + Quote(newName), false) == "Success";
        }

        /// <summary>
        /// Restarts the print spooler.
        /// </summary>
        /// <returns>true if it was restarted.</returns>
        public bool RestartSpooler()
        {
            return PowershellHelper.RunPowerShell("Restart-Service -Name Spooler -Force", false) == "Success";
        }

        /// <summary>
        /// Deletes a queue.
        /// </summary>
        /// <param name="queueName">the queue's name.</param>
        /// <returns>true if it was deleted.</returns>
        public bool DeleteQueuePrinter(string queueName)
        {
            return PowershellHelper.RunPowerShell("Remove-Printer -Name " + Quote(queueName), false) == "Success";
        }

        /// <summary>
        /// Tells whether a printer driver is installed.
        /// </summary>
        /// <param name="driverName">the driver's name.</param>
        /// <returns>true if it is installed.</returns>
        public bool ExistDriver(string driverName)
        {
            return PowershellHelper.RunPowerShell("Get-PrinterDriver -Name " + Quote(driverName), false) == "Success";
        }

        /// <summary>
        /// Tells whether a queue of the local print server uses a printer driver.
        /// </summary>
        /// <param name="driverName">the driver's name.</param>
        /// <returns>true if a queue uses it.</returns>
        public bool IsDriverInUse(string driverName)
        {
            using (var server = new LocalPrintServer())
            {
                return server.GetPrintQueues().Any(queue => string.Equals(queue.QueueDriver.Name, driverName, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Removes a printer driver.
        /// </summary>
        /// <param name="driverName">the driver's name.</param>
        /// <returns>true if it was removed.</returns>
        public bool DeletePrinterDriver(string driverName)
        {
            return PowershellHelper.RunPowerShell("Remove-PrinterDriver -Name " + Quote(driverName), false) == "Success";
        }

        /// <summary>
        /// Restarts the print spooler, so that it frees the driver's files, and then removes the driver.
        /// </summary>
        /// <param name="driverName">the driver's name.</param>
        /// <returns>true if it was removed.</returns>
        public bool DeletePrinterDriverStoppingSpooler(string driverName)
        {
            return PowershellHelper.RunPowerShell("Stop-Service -Name Spooler -Force; Start-Service -Name Spooler; Remove-PrinterDriver -Name " + Quote(driverName), false) == "Success";
        }

        /// <summary>
        /// Updates a printer driver from a driver package: the package is added to the driver store and the driver installed from it.
        /// </summary>
        /// <param name="driverName">the driver's name.</param>
        /// <param name="infPath">the path of the package's INF file.</param>
        /// <returns>true if the driver was updated.</returns>
        public bool UpdateDriver(string driverName, string infPath)
        {
            return PowershellHelper.RunPowerShell(Constants.PnpUtilsAddDriverSys32 + " " + Quote(infPath) + " " + Constants.PnpInstallCommand, true) == "Success"
                && PowershellHelper.RunPowerShell("Add-PrinterDriver -Name " + Quote(driverName), false) == "Success";
        }

        private static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
