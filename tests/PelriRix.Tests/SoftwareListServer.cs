using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace PelriRix.Tests
{
    /// <summary>
    /// Runs the software-list stand-in (stubs/swls/swls.py) on a folder of software files.
    /// It needs stubs/swls/setup.sh to have been run as root.
    /// </summary>
    internal sealed class SoftwareListServer : IDisposable
    {
        private readonly Process process;

        public SoftwareListServer(string folder)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "swls", "swls.py")))
                root = Path.GetDirectoryName(root.TrimEnd('/')) ?? throw new FileNotFoundException("stubs/swls/swls.py");
            process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", "swls", "swls.py")}\" \"{folder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            })!;
            // The stand-in waits up to a minute for the port, which another test run may hold.
            var ready = Task.Run(() => process.StandardOutput.ReadLine());
            if (!ready.Wait(TimeSpan.FromSeconds(75)) || ready.Result != "ready")
            {
                Dispose();
                throw new InvalidOperationException("The software-list stand-in did not start; was stubs/swls/setup.sh run?");
            }
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit(10000);
            process.Dispose();
        }
    }
}
