/*
 * Drives one printer-driver component through install, uninstall and upgrade, and reports progress
 * through ProcessStatus and LaunchInstallationProcessEvent from the base class. Each public Run
 * method follows the same steps: set In progress, raise an event, wait, call its private worker,
 * turn the worker's HPDIIProcessError into a final status, then raise another event. Installation
 * resolves FilePath and ExtensionFilePath against the parent of the entry assembly's folder,
 * installs the package, and then starts an elevated helper. Uninstall and upgrade both scan the
 * HKLM print-queue keys and act only on queues whose driver maps to this component's Id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Application;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Model;
using Com.Hp.Evraria.Lfp.Ins.Model.development;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Helpers;
using Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels;
using Microsoft.Win32;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
  /// <summary>
  /// Marked for XML serialization with the type name Driver and no namespace.
  /// </summary>
  [Serializable]
  [System.Xml.Serialization.XmlType(TypeName = "Driver", Namespace = "")]
  public class InstallDriverConfigurationVM : InstallConfigurationBase
  {
    // Retry time
    private const int RetryTimeDriverInstallingStatus = 4;
    /// <summary>
    /// Wait passed to WaitForSpecifiedTime around uninstall steps. Install and upgrade use the
    /// value above.
    /// </summary>
    private const int RetryTimeDriverUninstallingStatus = 2;

    public InstallDriverConfigurationVM()
    {
      // Marks every instance as a driver component through the inherited IsDriver.
      IsDriver = true;
    }

    /// <summary>
    /// A cancelled step does no work and returns Error, but it still raises one event so the screen
    /// shows it as cancelled.
    /// </summary>
    public override HPDIIProcessError RunInstall(bool isUsbPrinter)
    {
      HPDIIProcessError result = HPDIIProcessError.Error;

      if (IsCancelled)
      {
        ProcessStatus = HPDIICheckProcessStatus.ProcessCancelled;
      }
      else
      {
        // The first event and wait show In progress before the blocking install work starts.
        ProcessStatus = HPDIICheckProcessStatus.ProcessInProgress;
        LaunchInstallationProcessEvent();
        WaitForSpecifiedTime(RetryTimeDriverInstallingStatus);

        result = StartDriversInstallation(isUsbPrinter);

        // A downgrade gets its own status so the screen can tell it apart from other failures.
        // Every other result that is not Success becomes ProcessFailedCompleted.
        if (result == HPDIIProcessError.DowngradeError)
        {
          ProcessStatus = HPDIICheckProcessStatus.ProcessFailedDowngrade;
        }
        else
        {
          ProcessStatus = result == HPDIIProcessError.Success ? 
            HPDIICheckProcessStatus.ProcessReadyCompleted : HPDIICheckProcessStatus.ProcessFailedCompleted;
        }

        WaitForSpecifiedTime(RetryTimeDriverInstallingStatus);
      }

      // Both branches reach this event, so whichever final status was set above is passed to
      // listeners.
      LaunchInstallationProcessEvent();

      return result;
    }

    /// <summary>
    /// Same steps as RunInstall, but with the shorter wait. There is no downgrade status here, so
    /// any result other than Success is shown as ProcessFailedCompleted.
    /// </summary>
    public override HPDIIProcessError RunUninstall()
    {
      HPDIIProcessError result = HPDIIProcessError.Error;

      if (IsCancelled)
      {
        ProcessStatus = HPDIICheckProcessStatus.ProcessCancelled;
      }
      else
      {
        ProcessStatus = HPDIICheckProcessStatus.ProcessInProgress;
        LaunchInstallationProcessEvent();
        WaitForSpecifiedTime(RetryTimeDriverUninstallingStatus);

        result = StartDriversUninstallation();
        ProcessStatus = result == HPDIIProcessError.Success ? 
          HPDIICheckProcessStatus.ProcessReadyCompleted : HPDIICheckProcessStatus.ProcessFailedCompleted;

        WaitForSpecifiedTime(RetryTimeDriverUninstallingStatus);
      }

      LaunchInstallationProcessEvent();

      return result;
    }

    /// <summary>
    /// Unlike install and uninstall, this does not check IsCancelled. It also raises its final
    /// event before the closing wait, not after it.
    /// </summary>
    public override HPDIIProcessError RunUpgrade()
    {
      HPDIIProcessError result = HPDIIProcessError.Error;

      ProcessStatus = HPDIICheckProcessStatus.ProcessInProgress;
      LaunchInstallationProcessEvent();
      WaitForSpecifiedTime(RetryTimeDriverInstallingStatus);

      result = StartDriversUpgrade();
      ProcessStatus = result == HPDIIProcessError.Success ? 
        HPDIICheckProcessStatus.ProcessReadyCompleted : HPDIICheckProcessStatus.ProcessFailedCompleted;

      LaunchInstallationProcessEvent();
      WaitForSpecifiedTime(RetryTimeDriverInstallingStatus);

      return result;
    }

    /// <summary>
    /// Deletes the queue's subkey tree from the installer's per-product Queues Installed record
    /// under HKLM. The product part of the path comes from the loaded configuration. A failure is
    /// only logged, so the uninstall loop continues.
    /// </summary>
    private static void UnRegisterQueueUnInstalled(string queueName)
    {
      string keypath = $"SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\{Com.Hp.Evraria.Lfp.Ins.Model.AppSettings.ConfigManager.ConfigData.Product}\\Queues Installed";

      if (HPDesignjetModifyRegistry.DeleteKeyTreeRegister(queueName, keypath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
      {
        HPDIntegratedInstallerLogger.Logger.Info($"InstallDriverConfigurationVM:UnRegisterQueueUnInstalled() ---> Key: {queueName} deleted in key Path: {keypath} --> Sucessfully");
      }
      else
      {
        HPDIntegratedInstallerLogger.Logger.Error($"InstallDriverConfigurationVM:UnRegisterQueueUnInstalled()  ---> ERROR Deleting Key {queueName} in key Path: {keypath}");
      }
    }

    /// <summary>
    /// Runs in two stages. First InstallPSAPackage, then the elevated helper, which only runs if
    /// the first stage succeeded. Any exception, a missing file or an empty FilePath all map to
    /// InstallingError.
    /// </summary>
    private HPDIIProcessError StartDriversInstallation(bool isUsbPrinter)
    {
      HPDIIProcessError result = HPDIIProcessError.Error;

      HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversInstallation() ---> Start install drivers process.");
      var queueManager = new PrinterQueueManager();
      if (queueManager != null)
      {
        // With an empty FilePath, no file work is done and the result is InstallingError at once.
        if (!string.IsNullOrEmpty(FilePath))
        {
          // Paths are resolved from the parent of the entry assembly's folder. For example, with
          // the app in <root>\bin and FilePath Drivers\x.pkg, fileToInstall is
          // <root>\Drivers\x.pkg. If FilePath is absolute, Path.Combine returns it unchanged.
          var packagePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
          var parentFolder = Directory.GetParent(packagePath);
          string fileToInstall = Path.Combine(parentFolder.FullName, FilePath);                                         
          string pathService = Path.Combine(parentFolder.FullName, ExtensionFilePath);                                         

          HPDIntegratedInstallerLogger.Logger.Info($"InstallDriverConfigurationVM:StartDriversInstallation() ---> Start install driver at path{fileToInstall}");

          try
          {
            if (File.Exists(fileToInstall))
            {
              // Any result from InstallPSAPackage other than Success is returned as is. For
              // example, a DowngradeError reaches RunInstall, which gives it its own status.
              result = PsaInstallationHelper.InstallPSAPackage(pathService, fileToInstall);
              if (result == HPDIIProcessError.Success)
              {
                bool executedOk = true;
                // A USB printer gets "-usb true". A network printer gets -ip Address and -dns with
                // DisplayName in quotes, and any inner quote is escaped as \". For example, the
                // name Lab "A" becomes -dns "Lab \"A\"", and a null DisplayName gives -dns "".
                var processStartInfo = new ProcessStartInfo()
                {
                  FileName = "HPPSAElevatedProcess.exe",
                  UseShellExecute = true,
                  Verb = "runas",
                  WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                  WindowStyle = ProcessWindowStyle.Hidden,
                  Arguments = $"-pathservice \"{pathService}\" -pathpsa \"{fileToInstall}\"" +
                  (isUsbPrinter ? " -usb true" : $@" -ip {Address} " + "-dns" + " \"" + DisplayName?.Replace("\"", "\\\"") + "\"")
                };

                using (var process = new Process { StartInfo = processStartInfo })
                {
                  // Start goes through the shell with the runas verb, which asks for elevation. If
                  // the launch throws, the catch below turns it into InstallingError.
                  process.Start();
                  HPDIntegratedInstallerLogger.Logger.Info($"InstallDriverInstallationConfiguration:StartDriversInstallation() ---> Run HPPSAElevatedProcess command : {processStartInfo.Arguments}");
                  // Blocks the calling thread until the elevated helper exits. A nonzero exit code
                  // turns the overall result into InstallingError.
                  process.WaitForExit();
                  if (process.ExitCode != 0)
                  {
                    executedOk = false;
                  }
                  HPDIntegratedInstallerLogger.Logger.Info($"InstallDriverInstallationConfiguration:StartDriversInstallation() ---> HPPSAElevatedProcess exit code : {process.ExitCode.ToString()}");
                }

                result = executedOk ? HPDIIProcessError.Success : HPDIIProcessError.InstallingError;
                      
              }
            }
            else
            {
              HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversInstallation() ---> The file to install the driver is not found.");

              result = HPDIIProcessError.InstallingError;
            }
          }
          catch (Exception exc)
          {
            // This covers the package step, the helper launch and the wait. The exception message
            // is logged on its own line after the summary line.
            result = HPDIIProcessError.InstallingError;

            HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversInstallation() ---> Error installing drivers.");
            HPDIntegratedInstallerLogger.Logger.Error(exc.Message);
          }
        }
        else
        {
          result = HPDIIProcessError.InstallingError;

          HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversInstallation() ---> The path is null or empty.");
        }
      }

      return result;
    }

    /// <summary>
    /// Walks every print queue in HKLM. A queue is handled only when its "Printer Driver" value
    /// maps, through GetInfoRequired, to this component's Id, compared case-insensitively. The
    /// result reflects the last matching queue that set it. If nothing matches, the result stays
    /// Error.
    /// </summary>
    private HPDIIProcessError StartDriversUninstallation()
    {
      HPDIIProcessError result = HPDIIProcessError.Error;

      HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUninstallation() ---> Start uninstall drivers process.");
      var queueManager = new PrinterQueueManager();
      string keyPath = "SYSTEM\\CurrentControlSet\\Control\\Print\\Printers";
      RegistryKey keyOfPrinters = null;

      try
      {
        if (!string.IsNullOrEmpty(keyPath))
        {
          // The handle stays open for the second pass below and is closed in finally.
          keyOfPrinters = HPDesignjetModifyRegistry.GetKeyRegister(keyPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine);

          foreach (var subKey in keyOfPrinters.GetSubKeyNames())
          {
            string printerPath = keyPath + "\\" + subKey;
            string queueName = subKey;
            // The driver name is read from the 32-bit registry view. A queue without a Printer
            // Driver value gets an empty name and is skipped by the check below.
            string driverInUse = HPDesignjetModifyRegistry.ExistRegisterEntry("Printer Driver", printerPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine) ? HPDesignjetModifyRegistry.ReadRegisterEntry("Printer Driver", printerPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryView.Registry32).ToString() : string.Empty;
            // GetInfoRequired maps the driver name to the value compared with Id. An empty result
            // also skips the queue.
            string driverInUseDevice = InstallationManager.GetInfoRequired(driverInUse, HPDIIMaintenanceComponentsToInstall.Drivers);

            if (!string.IsNullOrEmpty(queueName) && !string.IsNullOrEmpty(driverInUse) && !string.IsNullOrEmpty(driverInUseDevice))
            {
              // If this driver is using by other printer, we don't remove the driver. Only remove the queue.
              if (driverInUseDevice.Equals(Id.ToString(), StringComparison.OrdinalIgnoreCase))
              {
                HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUninstallation()  ---> Deleting Queue");
                // The queue is removed before any driver check. Thread.Sleep then pauses 3000 ms
                // before ExistDriver and IsDriverInUse run.
                queueManager.DeleteQueuePrinter(queueName);

                System.Threading.Thread.Sleep(3000);

                // The driver could be already removed
                if (!queueManager.ExistDriver(driverInUse))
                {
                  HPDIntegratedInstallerLogger.Logger.Warn("InstallDriverConfigurationVM:StartDriversUninstallation()  ---> Driver: does not exist. Maybe it was removed manually.");
                  result = HPDIIProcessError.Success;
                }
                else if (queueManager.IsDriverInUse(driverInUse))
                {
                  HPDIntegratedInstallerLogger.Logger.Info($"InstallDriverConfigurationVM:StartDriversUninstallation()  ---> Driver: {queueName} IN USE");
                }
                else
                {
                  HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUninstallation()  ---> Deleting driver");

                  // A normal delete is tried first. If it fails, a second attempt is made that
                  // stops the spooler. The result is Error only when both attempts fail.
                  if (queueManager.DeletePrinterDriver(driverInUse))
                  {
                    result = HPDIIProcessError.Success;
                    HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUninstallation()  ---> Driver uninstalled");
                  }
                  else
                  {
                    if (queueManager.DeletePrinterDriverStoppingSpooler(driverInUse))
                    {
                      result = HPDIIProcessError.Success;
                      HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUninstallation()  ---> Driver: Uninstalled in the second attempt");
                    }
                    else
                    {
                      result = HPDIIProcessError.Error;
                      HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUninstallation()  --->ERROR  Deleting driver");
                    }
                  }
                }
                
                // The installer's own queue record is removed whether or not the driver was
                // deleted.
                UnRegisterQueueUnInstalled(queueName);
              }
            }
          }

          // Second pass: if queue subkeys remain but GetPrintersDriversInstalled reports none,
          // every remaining queue subkey is deleted, not only those of this component.
          // GetSubKeyNames is read again because the first pass has already deleted queues.
          if (HPDesignjetModifyRegistry.CountRegistrySonKeys(keyPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine) > 0 && CurrentInstallationManager.GetPrintersDriversInstalled().Count == 0)
          {
            if (keyOfPrinters != null)
            {
              var listPrinters = keyOfPrinters.GetSubKeyNames();

              foreach(var printer in listPrinters)
              {
                HPDIntegratedInstallerLogger.Logger.Info($"InstallDriverConfigurationVM:UnRegisterQueueUnInstalled() ---> Key: {printer} will be deleted because it is not supported by this version of installer.");
                if (HPDesignjetModifyRegistry.DeleteKeyTreeRegister(printer,
                     keyPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
                {
                  HPDIntegratedInstallerLogger.Logger.Info($"InstallDriverConfigurationVM:UnRegisterQueueUnInstalled() ---> Key: {printer} deleted in key Path: {keyPath} --> Sucessfully");
                }
                else
                {
                  HPDIntegratedInstallerLogger.Logger.Error($"InstallDriverConfigurationVM:UnRegisterQueueUnInstalled()  ---> ERROR Deleting Key {printer} in key Path: {keyPath}");
                }
              }
            }
          }

          HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUninstallation()  ---> END");
        }
        else
        {
          result = HPDIIProcessError.Error;

          HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUninstallation() ---> The key path is null or empty.");
        }
      }
      catch (System.InvalidOperationException invEx)
      {
        result = HPDIIProcessError.Error;

        HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUninstallation() ---> Error in the software uninstallation process.");
        HPDIntegratedInstallerLogger.Logger.Error(invEx.Message);
      }
      catch (Exception exc)
      {
        result = HPDIIProcessError.Error;

        HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUninstallation() ---> Error in the software uninstallation process.");
        HPDIntegratedInstallerLogger.Logger.Error(exc.Message);
      }
      finally
      {
        // Closes the HKLM handle on every path. It is still null if the exception came before
        // GetKeyRegister returned.
        keyOfPrinters?.Close();
      }

      return result;
    }

    /// <summary>
    /// The result comes from the last matching queue that was tried. If no queue matches, it stays
    /// Error.
    /// </summary>
    private HPDIIProcessError StartDriversUpgrade()
    {
      HPDIIProcessError result = HPDIIProcessError.Error;

      HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUpgrade() ---> Start uninstall drivers process.");
      var queueManager = new PrinterQueueManager();
      string keyPath = "SYSTEM\\CurrentControlSet\\Control\\Print\\Printers";
      RegistryKey keyOfPrinters = null;

      try
      {
        if (!string.IsNullOrEmpty(keyPath))
        {
          keyOfPrinters = HPDesignjetModifyRegistry.GetKeyRegister(keyPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine);

          // Holds the driver names already updated, so a driver shared by several queues is
          // updated only once. For example, queues P1 and P2 on driver D call UpdateDriver only
          // for P1.
          var driversUpgraded = new List<string>();
          foreach (var subKey in keyOfPrinters.GetSubKeyNames())
          {
            // The package path is rebuilt from the same inputs for each queue, so its value is the
            // same on every pass.
            var packagePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var parentFolder = Directory.GetParent(packagePath);
            string driverPackage = Path.Combine(parentFolder.FullName, FilePath);

            string printerPath = keyPath + "\\" + subKey;
            string driverInUse = HPDesignjetModifyRegistry.ExistRegisterEntry("Printer Driver", printerPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine) ? HPDesignjetModifyRegistry.ReadRegisterEntry("Printer Driver", printerPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryView.Registry32).ToString() : string.Empty;
            string driverInUseDevice = InstallationManager.GetInfoRequired(driverInUse, HPDIIMaintenanceComponentsToInstall.Drivers);

            if (!string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(driverInUse) &&!string.IsNullOrEmpty(driverInUseDevice) && !string.IsNullOrEmpty(driverPackage))
            {
              // A failed update does not add the name to the list. A later queue on the same
              // driver then tries again, and its outcome replaces the earlier one.
              if (driverInUseDevice.Equals(Id.ToString(), StringComparison.OrdinalIgnoreCase) && !driversUpgraded.Contains(driverInUse))
              {
                // If the package is missing, every matching queue logs the error and sets Error in
                // turn.
                if (File.Exists(driverPackage))
                {
                  HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUpgrade()  ---> Upgrading driver");

                  if (queueManager.UpdateDriver(driverInUse, driverPackage))
                  {
                    driversUpgraded.Add(driverInUse);
                    result = HPDIIProcessError.Success;
                    HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUpgrade()  ---> Driver upgraded");
                  }
                  else
                  {
                    result = HPDIIProcessError.Error;
                    HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUpgrade()  --->ERROR  Upgrading driver");
                  }
                }
                else
                {
                  result = HPDIIProcessError.Error;
                  HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUpgrade() ---> The Driver file is not found.");
                }
              }
            }
          }
          driversUpgraded.Clear();

          HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:StartDriversUpgrade()  ---> END");
        }
        else
        {
          result = HPDIIProcessError.Error;

          HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUpgrade() ---> The key path is null or empty.");
        }
      }
      catch (System.InvalidOperationException invEx)
      {
        result = HPDIIProcessError.Error;

        HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUpgrade() ---> Error in the software upgrade process.");
        HPDIntegratedInstallerLogger.Logger.Error(invEx.Message);
      }
      catch (Exception exc)
      {
        result = HPDIIProcessError.Error;

        HPDIntegratedInstallerLogger.Logger.Error("InstallDriverConfigurationVM:StartDriversUpgrade() ---> Error in the software upgrade process.");
        HPDIntegratedInstallerLogger.Logger.Error(exc.Message);
      }
      finally
      {
        keyOfPrinters?.Close();
      }

      return result;
    }

    /// <summary>
    /// Opens the HKLM key for writing and stores the flag as the string "1". If the key is absent,
    /// it only logs. Any exception is caught and ignored, so the caller never sees a failure.
    /// </summary>
    private void ActivateDeveloperMode()
    {
      string keyPath = "Software\\Microsoft\\Windows\\CurrentVersion\\AppModelUnlock";
      string flag = "AllowDevelopmentWithoutDevLicense";
      string expectedValue = "1";

      try
      {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, true))
        {
          if (key != null)
          {
            key.SetValue(flag, expectedValue);

            HPDIntegratedInstallerLogger.Logger.Info($"InstallDriverConfigurationVM:ActivateDeveloperMode() ---> Updated {flag} to {expectedValue}");
          }
          else
          {
            HPDIntegratedInstallerLogger.Logger.Info("InstallDriverConfigurationVM:ActivateDeveloperMode() ---> Registry key not found.");
          }
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
