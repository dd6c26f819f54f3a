/*
 * Runs an application component's installer, upgrade or uninstaller as an external Windows process
 * and turns its exit code into a Success or Error result. RunInstall and RunUpgrade both start the
 * file at FilePath with InstallerArgs through LaunchAppProcess. RunUninstall instead rewrites
 * UninstallString into a silent command and runs it elevated through cmd.exe. Each Run method sets
 * ProcessStatus and raises the inherited installation event around the work, pausing between steps
 * so the status can be seen. The XML type name "App" marks these components in the saved component
 * list.
 */
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    [Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "", TypeName = "App")]
    public class InstallAppConfigurationVM : InstallConfigurationBase
    {
        /// <summary>
        /// Passed to the inherited WaitForSpecifiedTime before and after each operation, so every
        /// run that is not cancelled takes two such pauses on top of the process itself.
        /// </summary>
        private const int RetryTimeAppInstallingStatus = 2;

        /// <summary>
        /// With the 3000 ms sleep per poll in LaunchAppProcess, the search for the installer
        /// process by name lasts at most 10 polls, about 30 seconds.
        /// </summary>
        private const int MaxRetriesAppInstalling = 10;

        /// <summary>
        /// Used as the wait limit in both launch branches; in the polling branch, a process still
        /// running when it elapses yields InternalError.
        /// </summary>
        private const int ProcessTimeout = 1200000; // 20 minutes

        /// <summary>
        /// Carries the exit code from the process wait to the switch in LaunchAppProcess; it starts
        /// as InternalError and is overwritten by each launch that gets as far as starting the
        /// process.
        /// </summary>
        private CommandResultCode internalResult = CommandResultCode.InternalError;

        public InstallAppConfigurationVM()
        {
            this.IsApp = true;
        }

        /// <summary>
        /// Status goes InProgress, then ReadyCompleted or FailedCompleted, and the event fires both
        /// before and after the work; a cancelled component only reports Cancelled and returns
        /// Error.
        /// </summary>
        public override HPDIIProcessError RunInstall(bool isUSB)
        {
            HPDIIProcessError resultProcess = HPDIIProcessError.Error;

            // A component cancelled before its turn skips both pauses and never starts a process.
            if (this.IsCancelled)
            {
                this.ProcessStatus = HPDIICheckProcessStatus.ProcessCancelled;
            }
            else
            {
                this.ProcessStatus = HPDIICheckProcessStatus.ProcessInProgress;

                this.LaunchInstallationProcessEvent();

                // Waiting 2 seconds to ensure that the popover messages has been seen, before starting the process for installing the app
                this.WaitForSpecifiedTime(RetryTimeAppInstallingStatus);

                // Needs FilePath set beforehand, for example by a download step; an empty path
                // returns Error without starting anything.
                resultProcess = this.StartAppInstallation();

                this.ProcessStatus = resultProcess == HPDIIProcessError.Success ? HPDIICheckProcessStatus.ProcessReadyCompleted : HPDIICheckProcessStatus.ProcessFailedCompleted;

                // Waiting 2 seconds to see the icon of the component
                this.WaitForSpecifiedTime(RetryTimeAppInstallingStatus);
            }

            this.LaunchInstallationProcessEvent();

            return resultProcess;
        }

        /// <summary>
        /// Follows the same status, event and pause sequence as RunInstall, but runs
        /// StartAppUninstallation, which reads UninstallString rather than FilePath.
        /// </summary>
        public override HPDIIProcessError RunUninstall()
        {
            HPDIIProcessError resultProcess = HPDIIProcessError.Error;

            if (this.IsCancelled)
            {
                this.ProcessStatus = HPDIICheckProcessStatus.ProcessCancelled;
            }
            else
            {
                this.ProcessStatus = HPDIICheckProcessStatus.ProcessInProgress;

                this.LaunchInstallationProcessEvent();

                // Waiting 2 seconds to ensure that the popover messages has been seen, before starting the process for Uninstalling the app
                this.WaitForSpecifiedTime(RetryTimeAppInstallingStatus);

                resultProcess = this.StartAppUninstallation();

                this.ProcessStatus = resultProcess == HPDIIProcessError.Success ? HPDIICheckProcessStatus.ProcessReadyCompleted : HPDIICheckProcessStatus.ProcessFailedCompleted;

                // Waiting 2 seconds to see the icon of the component
                this.WaitForSpecifiedTime(RetryTimeAppInstallingStatus);
            }

            this.LaunchInstallationProcessEvent();

            return resultProcess;
        }

        /// <summary>
        /// Unlike install and uninstall, this ignores IsCancelled, and it raises the final event
        /// before the closing pause rather than after it.
        /// </summary>
        public override HPDIIProcessError RunUpgrade()
        {
            HPDIIProcessError resultProcess = HPDIIProcessError.Error;

            this.ProcessStatus = HPDIICheckProcessStatus.ProcessInProgress;

            this.LaunchInstallationProcessEvent();

            // Waiting 2 seconds to ensure that the popover messages has been seen, before starting the process for upgrading the app
            this.WaitForSpecifiedTime(RetryTimeAppInstallingStatus);

            resultProcess = this.StartAppUpgrade();

            this.ProcessStatus = resultProcess == HPDIIProcessError.Success ? HPDIICheckProcessStatus.ProcessReadyCompleted : HPDIICheckProcessStatus.ProcessFailedCompleted;

            this.LaunchInstallationProcessEvent();

            // Waiting 2 seconds to see the icon of the component
            this.WaitForSpecifiedTime(RetryTimeAppInstallingStatus);

            return resultProcess;
        }

        private HPDIIProcessError StartAppInstallation()
        {
            HPDIIProcessError resultProcess = HPDIIProcessError.Error;

            HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:StartAppInstallation() ---> Start install App process.");

            // Only emptiness is checked here; whether the file exists is checked inside
            // LaunchAppProcess.
            if (!string.IsNullOrEmpty(this.FilePath))
            {
                HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:StartAppInstallation() ---> Running.-->" + this.FilePath);
                resultProcess = this.LaunchAppProcess();
            }
            else
            {
                resultProcess = HPDIIProcessError.Error;
                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:StartAppInstallation() ---> The path is null or empty.");
            }

            HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:StartAppInstallation() ---> End install App process.");

            return resultProcess;
        }

        private HPDIIProcessError StartAppUninstallation()
        {
            // Used unchanged when the string neither starts with MsiExec.exe nor splits into
            // exactly two parts around ".exe".
            string silenceUninstallString = this.UninstallString;
            var resultProcess = HPDIIProcessError.Error;

            HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:StartAppUninstallation() ---> Start uninstall App process.");

            try
            {
                // When UninstallString is null or empty no rewriting happens, and cmd.exe is still
                // started with /C followed by that value.
                if (!string.IsNullOrEmpty(this.UninstallString))
                {
                    // The match ignores case, so "msiexec.exe ..." takes this branch too; a string
                    // with a folder before MsiExec.exe does not.
                    if (this.UninstallString.StartsWith("MsiExec.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        // Splitting on single spaces keeps only the first two tokens: "MsiExec.exe
                        // /X{product-code}" becomes "MsiExec.exe /qn /norestart /X{product-code}"
                        // and anything after the second token is dropped; a string with no space
                        // throws IndexOutOfRangeException into the general catch and returns
                        // Error.
                        var args = this.UninstallString.Split(' ');
                        silenceUninstallString = args[0] + " /qn /norestart " + args[1];
                    }
                    else
                    {
                        // The string is split after its ".exe", in any case; the quoting fix applies
                        // only when exactly one ".exe" splits the string into two parts.
                        var paths = Regex.Split(this.UninstallString, @"(?<=\.exe)", RegexOptions.IgnoreCase);

                        //  cover the case of UninstallString in case of .exe has path with spaces.  EX: "C:\Program Files\HP\HP Large Format Software\MyScan\Uninst.exe"" /u
                        if (paths.Length == 2)
                        {
                            // Traced: "C:\Program Files\App\Uninst.exe /u" splits into "C:\Program
                            // Files\App\Uninst.exe" and " /u" and becomes "\"C:\Program
                            // Files\App\Uninst.exe\" /u". A string that already starts with a
                            // quote is rejoined unchanged. A bare path ending in ".exe" gets an
                            // empty second part and is simply wrapped in quotes.
                            silenceUninstallString = paths[0].StartsWith("\"", StringComparison.OrdinalIgnoreCase) ? paths[0] + paths[1] : "\"" + paths[0] + "\"" + paths[1];
                        }
                    }
                }

                // The uninstaller runs to its end before the method reports its exit code, where a
                // restart required or initiated counts as success, as for an installer.
                CommandResultCode exitCode;
                using (Process uninstall = new Process())
                {
                    uninstall.StartInfo.FileName = "cmd.exe";
                    // With /C, cmd.exe runs the command and exits with that command's exit code,
                    // which is what ExitCode reads below.
                    uninstall.StartInfo.Arguments = "/C " + silenceUninstallString;
                    uninstall.StartInfo.UseShellExecute = true;
                    uninstall.StartInfo.CreateNoWindow = true;
                    uninstall.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    uninstall.StartInfo.RedirectStandardOutput = false;
                    // The runas verb asks the shell for elevation and takes effect only because
                    // UseShellExecute is true; declining the prompt makes Start throw, and the
                    // general catch turns that into Error.
                    uninstall.StartInfo.Verb = "runas";
                    uninstall.Start();
                    // Waits with no time limit, unlike LaunchAppProcess, which bounds its waits
                    // with ProcessTimeout.
                    uninstall.WaitForExit();
                    exitCode = (CommandResultCode)uninstall.ExitCode;
                }

                Thread.Sleep(3000);

                resultProcess = exitCode == CommandResultCode.Success || exitCode == CommandResultCode.RestartRequired || exitCode == CommandResultCode.RestartInitiated ? HPDIIProcessError.Success : HPDIIProcessError.Error;

                HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:StartAppUninstallation() ---> End uninstall App process.");
            }
            catch (InvalidOperationException exOpe)
            {
                resultProcess = HPDIIProcessError.Error;
                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:StartAppUninstallation() ---> Error in the software Uninstallation process.");
                HPDIntegratedInstallerLogger.Logger.Error(exOpe.Message);
            }
            catch (Exception ex)
            {
                resultProcess = HPDIIProcessError.Error;
                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:StartAppUninstallation() ---> Error in the software Uninstallation process.");
                HPDIntegratedInstallerLogger.Logger.Error(ex.Message);
            }

            return resultProcess;
        }

        private HPDIIProcessError StartAppUpgrade()
        {
            HPDIIProcessError resultProcess = HPDIIProcessError.Error;

            HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:StartAppUpgrade() ---> Start upgrade apps process.");

            if (!string.IsNullOrEmpty(this.FilePath))
            {
                resultProcess = this.LaunchAppProcess();
            }
            else
            {
                resultProcess = HPDIIProcessError.Error;
                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:StartAppUpgrade() ---> The path is null or empty.");
            }

            return resultProcess;
        }

        private HPDIIProcessError LaunchAppProcess()
        {
            HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:LaunchAppProcess() ---> BEGIN");
            HPDIIProcessError resultProcess = HPDIIProcessError.Error;
            Process installer = null;
            string[] pathParts = this.FilePath.Split('\\');

            string name = pathParts[pathParts.Length - 1]; // .exe is required
            // Traced: "...\Temp\Setup.exe" gives name "Setup.exe" and processName "Setup"; the
            // last four characters are dropped whatever they are. These lines run before the try
            // block, so a null FilePath or a name shorter than four characters throws out of the
            // method instead of returning Error.
            string processName = name.Substring(0, name.Length - 4);

            try
            {
                // A missing file returns Error without starting anything.
                if (File.Exists(this.FilePath))
                {
                    HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:LaunchAppProcess() ---> AppPath Exist");

                    using (installer = new Process())
                    {
                        installer.StartInfo.FileName = this.FilePath;
                        installer.StartInfo.Arguments = this.InstallerArgs;
                        installer.StartInfo.UseShellExecute = true;
                        installer.StartInfo.CreateNoWindow = true;
                        installer.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        installer.StartInfo.RedirectStandardOutput = false;
                        // The started process is disposed at the end of this using block, after
                        // internalResult has been read from it or from the process found by name.
                        installer.Start();

                        HPDIntegratedInstallerLogger.Logger.Debug($"InstallAppConfigurationVM:LaunchAppProcess() ---> Starting process {processName}");

                        //----------------------------------------------
                        //ExitCode: Get the return code from the process
                        //----------------------------------------------

                        if (!WaitForExit)
                        {
                            // In the case that the application doesn't stop, it will only continue after 20 minutes.
                            installer.WaitForExit(ProcessTimeout);
                            // If the wait ends with the installer still running, reading ExitCode
                            // throws InvalidOperationException, which the first catch turns into
                            // Error.
                            internalResult = (CommandResultCode)installer.ExitCode;
                        }
                        else
                        {
                            // In this branch the method does not wait on the process it started.
                            // It polls every 3 s for any process named processName and waits on
                            // the first match; the started process also matches while it is still
                            // running. retry counts only polls that found nothing, so a match on
                            // the first poll reports retry 0.
                            int retry = 0;
                            Process[] processList = null;
                            do
                            {
                                Thread.Sleep(3000);
                                // GetProcessesByName takes the executable name without its
                                // extension, which is why processName drops the last four
                                // characters.
                                processList = Process.GetProcessesByName(processName);
                                if (processList.Length == 0)
                                {
                                    HPDIntegratedInstallerLogger.Logger.Debug($"InstallAppConfigurationVM:LaunchAppProcess() ---> Process {processName} not found. Retry {retry}");
                                    retry++;
                                }
                            } while ((processList.Length == 0) && (retry < MaxRetriesAppInstalling));

                            if (processList.Length != 0)
                            {
                                using (Process process = processList[0])
                                {
                                    HPDIntegratedInstallerLogger.Logger.Debug($"InstallAppConfigurationVM:LaunchAppProcess() ---> Process {process.ProcessName} found in retry {retry} (ID = {process.Id})");

                                    // Raising events keeps the process handle, so the exit code can
                                    // still be read once the found process has exited; a process
                                    // that outlives the timeout is an error.
                                    process.EnableRaisingEvents = true;
                                    this.internalResult = process.WaitForExit(ProcessTimeout) ? (CommandResultCode)process.ExitCode : CommandResultCode.InternalError;
                                }
                            }
                            else
                            {
                                HPDIntegratedInstallerLogger.Logger.Debug($"InstallAppConfigurationVM:LaunchAppProcess() ---> Process {processName} not found. Maximum number of retries reached.");
                                // Reached after 10 empty polls, about 30 seconds, without waiting
                                // any further.
                                this.internalResult = CommandResultCode.InternalError;
                            }
                        }
                    }


                    // Success, RestartInitiated and RestartRequired all map to Success; every
                    // listed failure code maps to Error.
                    switch (this.internalResult)
                    {
                        case CommandResultCode.Success:
                            {
                                resultProcess = HPDIIProcessError.Success;
                                HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:LaunchAppProcess() ---> The process has finished correctly (" + ((int)CommandResultCode.Success).ToString() + ").");
                                break;
                            }
                        case CommandResultCode.RestartInitiated:
                            {
                                resultProcess = HPDIIProcessError.Success;
                                HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:LaunchAppProcess() ---> The process has finished correctly, but the computer has initiated a reboot to complete the process (" + ((int)CommandResultCode.RestartInitiated).ToString() + ").");
                                break;
                            }
                        case CommandResultCode.RestartRequired:
                            {
                                resultProcess = HPDIIProcessError.Success;
                                HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:LaunchAppProcess() ---> The process has finished correctly, but the computer requires to be restarted to complete the process (" + ((int)CommandResultCode.RestartRequired).ToString() + ").");
                                break;
                            }
                        case CommandResultCode.Error:
                            {
                                resultProcess = HPDIIProcessError.Error;
                                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:LaunchAppProcess() ---> The process has not finished correctly or has been interrupted (" + ((int)CommandResultCode.Error).ToString() + ").");
                                break;
                            }
                        case CommandResultCode.InternalError:
                            {
                                resultProcess = HPDIIProcessError.Error;
                                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:LaunchAppProcess() ---> The process has not finished correctly (" + ((int)CommandResultCode.InternalError).ToString() + ").");
                                break;
                            }
                        case CommandResultCode.InvalidParameters:
                            {
                                resultProcess = HPDIIProcessError.Error;
                                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:LaunchAppProcess() ---> The parameters are not valid (" + ((int)CommandResultCode.InvalidParameters).ToString() + ").");
                                break;
                            }
                        case CommandResultCode.FileNotFound:
                            {
                                resultProcess = HPDIIProcessError.Error;
                                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:LaunchAppProcess() ---> The file has not been found (" + ((int)CommandResultCode.FileNotFound).ToString() + ").");
                                break;
                            }
                        default:
                            {
                                // An unlisted code is only logged, and resultProcess keeps its
                                // initial Error.
                                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:LaunchAppProcess() ---> UNKNOWN RESULT -->" + internalResult.ToString());
                                break;
                            }
                    }
                }
                else
                {
                    resultProcess = HPDIIProcessError.Error;
                    HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:LaunchAppProcess() ---> The file is not found.");
                }
            }
            catch (InvalidOperationException exOpe)
            {
                // Both catches return Error and differ only in the logged text.
                resultProcess = HPDIIProcessError.Error;
                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:LaunchAppProcess() ---> Error in the software installation or upgrade process: invalid operation.");
                HPDIntegratedInstallerLogger.Logger.Error(exOpe.Message);
            }
            catch (Exception ex)
            {
                resultProcess = HPDIIProcessError.Error;
                HPDIntegratedInstallerLogger.Logger.Error("InstallAppConfigurationVM:LaunchAppProcess() ---> Error in the software installation or upgrade process.");
                HPDIntegratedInstallerLogger.Logger.Error(ex.Message);
            }

            HPDIntegratedInstallerLogger.Logger.Info("InstallAppConfigurationVM:LaunchAppProcess() ---> END");

            return resultProcess;
        }
    }

}
