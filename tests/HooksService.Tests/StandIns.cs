using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace HooksService.Tests
{
    /// <summary>
    /// The service with the stand-ins its endpoints reach: the printer (stubs/printer) on 127.0.0.57:80
    /// with one profile, and on demand the software-list server (stubs/swls, which needs
    /// stubs/swls/setup.sh run as root) offering one Click version. The ICC sync writes into
    /// temporary folders.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        public const string PrinterUrl = "ipps://127.0.0.57:631/ipp/print";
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
            File.WriteAllText(settings, "{ \"PrinterLocalHost\": \"http://localhost/\", \"WebserviceTimeOut\": 10000, "
                + $"\"PersistanceFilePath\": \"{Root}/state/IccProfiles.xml\", \"PersistanceMediaListVersionFilePath\": \"{Root}/state/MediaListVersions.json\", "
                + $"\"IccPath\": \"{ColorFolder}\", \"IccProfileExtension\": \".icc\" }}");

            printer = StartPython("printer/printer.py", $"\"{PrinterFolder}\" 127.0.0.57 80");
            Assert.True(ServiceRun.WaitFor(() => { using (new TcpClient("127.0.0.57", 80)) return true; }, TimeSpan.FromSeconds(15)),
                "printer stand-in did not start");
            try
            {
                Service = new ServiceRun(settings);
            }
            catch
            {
                Stop(printer);
                throw;
            }
        }

        /// <summary>
        /// Starts the software-list stand-in, to be held only while a test needs it: other test
        /// projects use its address too, and it waits up to a minute for its port.
        /// </summary>
        public Process StartSoftwareList()
        {
            Process softwareList = StartPython("swls/swls.py", $"\"{Path.Combine(Root, "software")}\"");
            Task<string> ready = Task.Run(() => softwareList.StandardOutput.ReadLine());
            if (!ready.Wait(TimeSpan.FromSeconds(75)) || ready.Result != "ready")
            {
                Stop(softwareList);
                Assert.Fail("software-list stand-in did not start; was stubs/swls/setup.sh run?");
            }
            return softwareList;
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
            Service.Dispose();
            Stop(printer);
            Directory.Delete(Root, true);
        }
    }
}
