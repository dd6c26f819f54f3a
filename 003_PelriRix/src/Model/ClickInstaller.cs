using PelriRix.Model.Interfaces;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace PelriRix.Model
{
	/// <summary>
	/// Handles all installer calls.
	/// </summary>
    public sealed class ClickInstaller : IClickInstaller
    {
	    public ClickInstallerStatus Status => CurrentStatus;
		private ClickInstallerStatus CurrentStatus;
		private int internalResult;
		/// <summary>
		/// Ten minutes in milliseconds (600000). This is the longest wait for the installer process
		/// to exit.
		/// </summary>
		private const int ProcessTimeout = 10 * 60 * 1000;

		private readonly string HPCLICKAPPDATAFOLDER = "hpclick";
		private readonly string PREVIEWINFOFILE = "previewinfo.json";

		public ClickInstaller()
		{
			CurrentStatus = ClickInstallerStatus.NotStarted;
		}

		/// <summary>
		/// Entry point to install Click.
		/// </summary>
		/// <param name="pathFile">The full path to the Click installer.</param>
		/// <returns>Returns true if the installation succeeds.</returns>
		public bool InstallClick(string pathFile)
        {
			// Stays false unless the installer file exists and the awaited process finishes
			// without an exception.
			var status = false;
			Process? installerProcess = null;

			var processName = Path.GetFileNameWithoutExtension(pathFile);
			try
			{
				if (File.Exists(pathFile))
				{
					// Running copies are killed first so the by-name lookup below does not pick up
					// a stale process.
					var running = Process.GetProcessesByName(processName);
					var isOpen = running.FirstOrDefault() != null;
					if (isOpen)
					{
						foreach (var process in running)
						{
							using (process) process.Kill();
						}
					}

					// Attempt to install silently
					using (installerProcess = new ())
					{
						installerProcess.StartInfo.FileName = pathFile;
						installerProcess.StartInfo.Arguments = "--silent";
						installerProcess.StartInfo.UseShellExecute = true;
						installerProcess.StartInfo.CreateNoWindow = true;
						installerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						installerProcess.StartInfo.RedirectStandardOutput = false;
						installerProcess.Start();
						CurrentStatus = ClickInstallerStatus.Installing;

						// Wait a bit for the click processes to appear.
						int waits = 0;
						// Looked up by name rather than through installerProcess, so any process
						// sharing the installer's file name counts.
						Process[] processes = null;
						do
						{
							Thread.Sleep(3000);
							processes = Process.GetProcessesByName(processName);
							if(processes.Length == 0)
							{
								waits++;
							}
						} while (processes.Length == 0 && waits < 10);
						// 10 tries of sleeping for 3 seconds results in a 30 second max.

						if (processes.Length != 0)
						{
							// We found a process (should be the only one)
							// Attach an event when the exiting, and wait for process to finish.
							var process = processes[0];
							process.EnableRaisingEvents = true;
							process.Exited += ProcessFinished;
							// Success needs both an exit within ProcessTimeout and a zero exit
							// code, which ProcessFinished records.
							status = process.WaitForExit(ProcessTimeout) && internalResult == 0;
						}
						else
						{
							// Assume that the setup finished.
							internalResult = 0;
							status = true;
						}
						// Every Process returned by the lookup is disposed here, including the one
						// that was awaited.
						Array.ForEach(processes, p => p.Dispose());
					}
				}
				else
				{
					status = false;
				}
			}
			catch (InvalidOperationException)
			{
				status = false;
			}
			catch (Exception)
			{
				status = false;
			}

			// Runs whatever the install outcome, including a missing file or a caught exception.
			DoPreviewStatusCheck();
			bool launchProtocol = WaitForCustomProtocol();

            if (launchProtocol)
            {
		        LaunchCustomProtocol();
            }
			
			// A failed or still running installer is kept: a running one cannot be deleted.
			if (status && File.Exists(pathFile))
			{
				File.Delete(pathFile);
				CurrentStatus = ClickInstallerStatus.Installed;
			}

			return status;
		}

		/// <summary>
		/// Polls up to 5 times and sleeps 2 seconds after each miss, so it waits about 10 seconds
		/// at most.
		/// </summary>
		private bool WaitForCustomProtocol()
		{
            var timeout = 5;
			for (int i = 0; i < timeout; ++i)
			{
				if (TestCustomProtocol())
				{
					return true;
				}
                // Not found, so sleep
                Thread.Sleep(2000);
			}
			return false;

		}

        /// <summary>
        /// Checks whether the custom protocol is registered.
        /// </summary>
		private bool TestCustomProtocol()
		{
			string? value = null;
			using (RegistryKey? key = Registry.ClassesRoot.OpenSubKey("hppreview", false))
			{
				value = key?.GetValue("URL Protocol", null)?.ToString();
			}
            // Counts as registered only when "URL Protocol" exists and is empty. A missing key, a
            // missing value or a non-empty value means not registered.
            return value != null && value.Equals(string.Empty);
		}
        
        private void LaunchCustomProtocol()
        {
            try
            {
                // Started through the shell so Windows resolves the hppreview scheme to its
                // registered handler.
                var previewUrl = $"hppreview://--eula";
                var info = new ProcessStartInfo(previewUrl)
                {
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Normal
                };
                using var p = new Process();
                p.StartInfo = info;
                p.EnableRaisingEvents = true;
                p.Start();
            }
            catch(Exception)
            {
                // do nothing, just continue the program on to the next step
            }
        }

        /// <summary>
        /// Writes a default status only when the file is absent. An existing file is never
        /// overwritten.
        /// </summary>
        private void DoPreviewStatusCheck()
        {
            var appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var filename = Path.Combine(appdata, HPCLICKAPPDATAFOLDER, PREVIEWINFOFILE);
            if (!File.Exists(filename))
            {
                // Needed because File.WriteAllText fails when the folder does not exist.
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                File.WriteAllText(filename, @"{""PreviewStatus"": true}");
            }
        }

        /// <summary>
        /// Handles Exited and stores the exit code for InstallClick to test.
        /// </summary>
        private void ProcessFinished(object sender, EventArgs e)
		{
			var process = sender as Process;
			if (process is not null)
			{
				internalResult = process.ExitCode;
			}
		}
	}
}
