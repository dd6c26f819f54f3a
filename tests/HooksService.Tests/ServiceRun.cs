/*
 * Starts the service as a child mono-service process, with its environment redirected into a fresh
 * temporary folder, and gives tests ways to call it and end it. The constructor writes the config,
 * starts the process and polls the log until the listening message appears. Call opens a new TCP
 * connection for each request. Stop and Dispose end the process, and Dispose also deletes the
 * whole folder, including the log that Log reads. WaitFor and FindRepository are static helpers
 * that StandIns reuses.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace HooksService.Tests
{
    /// <summary>
    /// Runs HooksService.exe under mono-service the way the README starts it: TEMP (and so the config
    /// folder), Mono's registry, HOME and the PowerShell stand-in's state in a temporary folder,
    /// stubs/windows on PATH, MONO_IOMAP=all, and the config file with LogLevel Info. Endpoints are
    /// called through the hpincl stand-in's protocol.
    /// </summary>
    public sealed class ServiceRun : IDisposable
    {
        public const int Port = 45134;
        /// <summary>
        /// The folder name is unique for each instance, so runs never share config, log, registry
        /// or lock files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "HooksService.Tests." + Guid.NewGuid().ToString("N"));
        private readonly Process service;

        public ServiceRun(string iccSettings = null)
        {
            // LogFile reads from this same folder, so the service's log also ends up under Root.
            string configFolder = Directory.CreateDirectory(Path.Combine(Root, "IXVEVO Inc", "HPCLKDRV")).FullName;
            File.WriteAllText(Path.Combine(configFolder, "HPDrvExtSvc.cfg"), "<Config><LogLevel>Info</LogLevel></Config>");
            // --no-daemon keeps mono-service in the foreground, so the started Process is the one
            // that Stop signals and Dispose kills.
            var start = new ProcessStartInfo("mono-service",
                $"--no-daemon -l:\"{Path.Combine(Root, "service.lock")}\" -d:\"{Root}\" \"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HooksService.exe")}\"")
            {
                UseShellExecute = false,
            };
            start.EnvironmentVariables["TEMP"] = Root;
            start.EnvironmentVariables["HOME"] = Root;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["LFP_PRINT_SYSTEM"] = Directory.CreateDirectory(Path.Combine(Root, "print-system")).FullName;
            // The stubs folder comes first, joined with the Unix separator ':', so its commands
            // are found before any command of the same name on the inherited PATH; FindRepository
            // throws if no repository is found above the test binaries.
            start.EnvironmentVariables["PATH"] = Path.Combine(FindRepository(), "stubs", "windows") + ":" + Environment.GetEnvironmentVariable("PATH");
            if (iccSettings != null)
            {
                // The variable is set only when settings are given; otherwise the child keeps
                // whatever value the test process inherited, because EnvironmentVariables starts
                // as a copy of the current environment.
                start.EnvironmentVariables["ICC_SYNC_SETTINGS"] = iccSettings;
            }
            service = Process.Start(start);
            if (!WaitFor(() => Log.Contains("Service listening for requests"), TimeSpan.FromSeconds(30)))
            {
                // The log is read before Dispose, because Dispose deletes Root and the log with
                // it; Assert.Fail then throws, so the half-built object is never returned.
                string log = Log;
                Dispose();
                Assert.Fail("service did not start: " + log);
            }
        }

        /// <summary>
        /// The log is empty until the service creates its file, so polls made before start-up
        /// simply don't match.
        /// </summary>
        public string Log => File.Exists(LogFile) ? File.ReadAllText(LogFile) : string.Empty;

        private string LogFile => Path.Combine(Root, "IXVEVO Inc", "HPCLKDRV", "HPDrvExtSvc.log");

        /// <summary>
        /// Calls an endpoint by name; returns the answer line ("OK\t..." or "ERR\t...").
        /// </summary>
        public static string Call(string name, string param)
        {
            // Each call makes a new connection to the fixed Port, so calls share no state.
            using (var client = new TcpClient("127.0.0.1", Port))
            using (var stream = client.GetStream())
            {
                // If no line arrives within 60 s, ReadLine fails with an IOException instead of
                // blocking the test.
                client.ReceiveTimeout = 60000;
                // The request line ends with a bare LF whatever the platform's default newline is.
                var writer = new StreamWriter(stream) { NewLine = "\n" };
                writer.WriteLine(name + "\t" + param);
                writer.Flush();
                // ReadLine returns null if the server closes the connection without sending a
                // line.
                return new StreamReader(stream).ReadLine();
            }
        }

        /// <summary>
        /// Ends the service as the README does (SIGTERM to mono-service, which runs OnStop).
        /// </summary>
        public bool Stop()
        {
            if (!service.HasExited)
            {
                // SIGTERM is sent through the shell's kill and skipped once the process has gone,
                // so a second Stop, as Dispose does after a test's own Stop, only waits.
                Process.Start("/bin/sh", "-c \"kill -TERM " + service.Id + "\"").WaitForExit();
            }
            // Returns false when the process is still running after 30 s, and Dispose answers that
            // with Kill.
            return service.WaitForExit(30000);
        }

        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            // The do-while checks the condition at least once, even for a zero timeout; with 250
            // ms sleeps, a 30 s timeout allows about 120 checks.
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

        public static string FindRepository()
        {
            // Walks up from the test binaries' folder to the first ancestor that holds
            // stubs/hpincl, stopping at the file-system root.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "hpincl")))
                {
                    return dir.FullName;
                }
            }
            throw new DirectoryNotFoundException("stubs/hpincl");
        }

        public void Dispose()
        {
            if (!Stop())
            {
                service.Kill();
            }
            Directory.Delete(Root, true);
        }
    }
}
