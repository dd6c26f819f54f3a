using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace HooksService.Tests
{
    /// <summary>
    /// The service with the stand-ins its endpoints reach: the printer (stubs/printer) on 127.0.0.57:80
    /// with one profile, and a software folder offering one Click version, which a test serves
    /// through the software-list stand-in (stubs/swls, which needs stubs/swls/setup.sh run as root).
    /// The ICC sync writes into temporary folders.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        public const string PrinterUrl = "ipps://127.0.0.57:631/ipp/print";
        /// <summary>
        /// This folder is separate from the ServiceRun's own Root; Dispose deletes both.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "HooksService.Tests." + Guid.NewGuid().ToString("N"));
        public readonly string PrinterFolder;
        public readonly string ColorFolder;
        public readonly ServiceRun Service;
        private readonly Process printer;

        public StandIns()
        {
            PrinterFolder = Directory.CreateDirectory(Path.Combine(Root, "printer")).FullName;
            ColorFolder = Directory.CreateDirectory(Path.Combine(Root, "color")).FullName;
            File.WriteAllText(Path.Combine(PrinterFolder, "Glossy.icc"), "glossy profile");
            string software = Directory.CreateDirectory(Path.Combine(Root, "software", "IXVEVO Click", "2.0.0.0")).FullName;
            File.WriteAllText(Path.Combine(software, "setup.exe"), "click setup");
            string settings = Path.Combine(Root, "IccSyncSettings.json");
            // The doubled closing brace escapes a literal '}' in the interpolated string; the
            // state files sit under Root/state, which is not created here.
            File.WriteAllText(settings, "{ \"PrinterLocalHost\": \"http://localhost/\", \"WebserviceTimeOut\": 10000, "
                + $"\"PersistanceFilePath\": \"{Root}/state/IccProfiles.xml\", \"PersistanceMediaListVersionFilePath\": \"{Root}/state/MediaListVersions.json\", "
                + $"\"IccPath\": \"{ColorFolder}\", \"IccProfileExtension\": \".icc\" }}");

            printer = StartPython("printer/printer.py", $"\"{PrinterFolder}\" 127.0.0.57 80");
            // Connecting throws while nothing listens, and WaitFor counts that as "not yet"; the
            // client is closed right after it connects.
            Assert.True(ServiceRun.WaitFor(() => { using (new TcpClient("127.0.0.57", 80)) return true; }, TimeSpan.FromSeconds(15)),
                "printer stand-in did not start");
            try
            {
                Service = new ServiceRun(settings);
            }
            catch
            {
                // If the service fails to start, the printer that is already running is ended
                // before the failure propagates.
                Stop(printer);
                throw;
            }
        }

        public static void Stop(Process standIn)
        {
            if (!standIn.HasExited)
            {
                standIn.Kill();
            }
            standIn.WaitForExit(10000);
        }

        private static Process StartPython(string script, string arguments)
        {
            return Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(ServiceRun.FindRepository(), "stubs", script)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
        }

        public void Dispose()
        {
            // The service is ended first, then the printer started alongside it, then the folder
            // both used.
            Service.Dispose();
            Stop(printer);
            Directory.Delete(Root, true);
        }
    }
}
