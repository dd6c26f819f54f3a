using IccSyncService.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace IccSync.Tests
{
    /// <summary>
    /// Starts the printer stand-in (stubs/printer) on 127.0.0.2:80 over a temporary folder of
    /// profiles, and points the sync settings at temporary colour and state folders.
    /// </summary>
    public sealed class PrinterFixture : IDisposable
    {
        public const string PrinterUrl = "ipps://127.0.0.2:631/ipp/print";
        public readonly string PrinterFolder;
        public readonly string ColorFolder;
        public readonly string StateFile;
        public readonly string VersionFile;
        /// <summary>
        /// A new GUID for each fixture keeps the folders of separate runs apart.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "IccSync.Tests." + Guid.NewGuid().ToString("N"));
        private readonly Process m_printer;

        public PrinterFixture()
        {
            PrinterFolder = Directory.CreateDirectory(Path.Combine(m_root, "printer")).FullName;
            ColorFolder = Directory.CreateDirectory(Path.Combine(m_root, "color")).FullName;
            // Only the paths are set here; the state folder is not created.
            StateFile = Path.Combine(m_root, "state", "IccProfiles.xml");
            VersionFile = Path.Combine(m_root, "state", "MediaListVersions.json");
            File.WriteAllText(Path.Combine(PrinterFolder, "Glossy.icc"), "glossy profile");
            File.WriteAllText(Path.Combine(PrinterFolder, "Matte Paper.icc"), "matte profile");

            string settings = Path.Combine(m_root, "IccSyncSettings.json");
            // The doubled brace closes the JSON object inside the interpolated string.
            File.WriteAllText(settings, "{ \"PrinterLocalHost\": \"http://localhost/\", \"WebserviceTimeOut\": 10000, "
                + $"\"PersistanceFilePath\": \"{StateFile}\", \"PersistanceMediaListVersionFilePath\": \"{VersionFile}\", "
                + $"\"IccPath\": \"{ColorFolder}\", \"IccProfileExtension\": \".icc\" }}");
            // The variable is set for the whole test process, so every IccService call in these
            // tests reads this settings file.
            Environment.SetEnvironmentVariable(IccService.SettingsVariable, settings);

            m_printer = Process.Start(new ProcessStartInfo("python3", $"\"{FindStandIn()}\" \"{PrinterFolder}\" 127.0.0.2 80")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The stand-in prints one line once it listens, and none when the address is taken.
            Task<string> listening = m_printer.StandardOutput.ReadLineAsync();
            // A timeout, or a null line because the output closed, counts as a failed start;
            // Dispose runs first so the process and folder don't outlive the failure.
            if (!listening.Wait(TimeSpan.FromSeconds(15)) || listening.Result == null)
            {
                Dispose();
                Assert.Fail("printer stand-in did not start");
            }
        }

        /// <summary>
        /// Polls the condition until it holds or the time is up; an exception counts as not yet.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            // The do-while checks at least once; with 250 ms sleeps, the tests' 120 s timeout
            // allows about 480 checks.
            DateTime end = DateTime.UtcNow + timeout;
            do
            {
                try
                {
                    if (condition())
                    {
                        return true;
                    }
                }
                catch (Exception) { }
                Thread.Sleep(250);
            } while (DateTime.UtcNow < end);
            return false;
        }

        private static string FindStandIn()
        {
            // Walks from the test binaries' folder up to the file-system root and returns the
            // first stubs/printer/printer.py it finds.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "stubs", "printer", "printer.py");
                if (File.Exists(path))
                {
                    return path;
                }
            }
            throw new FileNotFoundException("stubs/printer/printer.py");
        }

        public void Dispose()
        {
            if (!m_printer.HasExited)
            {
                m_printer.Kill();
                // Gives the killed process up to 5 s to exit before its folder is deleted.
                m_printer.WaitForExit(5000);
            }
            Directory.Delete(m_root, true);
        }
    }
}
