/*
 * Gives each test a fresh temporary folder holding a print-system folder, a home folder and, once
 * the program writes the registry, Mono's registry store. It runs the built executable under Mono
 * with environment variables that point the print-system commands, the registry and HOME into that
 * folder. Run finds the solution root to put the Windows command stubs first on PATH, Registry
 * reads values back from Mono's XML files, and Dispose deletes the whole folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ElevatedProcess.Tests
{
    /// <summary>
    /// Runs the built HPPSAElevatedProcess.exe under Mono on its own stand-in print system
    /// (stubs/windows) and registry, both in a temporary folder.
    /// </summary>
    internal sealed class ElevatedProgram : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each instance gets its own folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "lfp-elevated-" + Guid.NewGuid().ToString("N"));

        public ElevatedProgram()
        {
            // The machine folder is deliberately not created here, so tests can tell whether the
            // program wrote the registry.
            Directory.CreateDirectory(PrintSystem);
            Directory.CreateDirectory(Path.Combine(Folder, "home"));
        }

        public string PrintSystem => Path.Combine(Folder, "print");

        public static string Exe => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HPPSAElevatedProcess.exe");

        /// <summary>Writes an INF file and gives its path.</summary>
        public string Inf(string name)
        {
            string path = Path.Combine(Folder, name);
            // A minimal INF containing only a Version section.
            File.WriteAllText(path, "[Version]\nSignature=\"$Windows NT$\"\n");
            return path;
        }

        public int Run(params string[] args)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with "/", and trimming that slash lets GetDirectoryName go up one
            // level per step: "/src/tests/bin/Debug/" gives "/src/tests/bin". If no ancestor holds
            // the solution file, the walk ends in an exception.
            while (!File.Exists(Path.Combine(root, "LfpInstaller.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // Quoting each argument keeps values with spaces, such as the queue name, as single
            // arguments.
            var start = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
            };
            // The stub folder comes first on the colon-separated PATH, so its commands shadow any
            // others of the same name.
            start.EnvironmentVariables["PATH"] = Path.Combine(root, "stubs", "windows") + ":" + Environment.GetEnvironmentVariable("PATH");
            // MONO_IOMAP=all makes Mono treat paths case-insensitively and map backslashes, as
            // Windows paths expect.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["LFP_PRINT_SYSTEM"] = PrintSystem;
            // Mono's Microsoft.Win32.Registry keeps its store under MONO_REGISTRY_PATH, which
            // Registry reads back.
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Folder, "machine");
            start.EnvironmentVariables["HOME"] = Path.Combine(Folder, "home");
            using (var process = Process.Start(start))
            {
                // The run gets 120000 ms, which is two minutes, before it is killed and the test
                // fails.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("HPPSAElevatedProcess.exe did not end");
                }
                return process.ExitCode;
            }
        }

        /// <summary>A value of the local machine registry, read from Mono's store (key names lower-cased).</summary>
        public string Registry(string keyPath, string name)
        {
            // Key names are lower-cased but value names are compared exactly, e.g. "SOFTWARE\A\B"
            // gives Folder/machine/LocalMachine/software/a/b/values.xml. A missing file or value
            // gives null.
            string file = Path.Combine(new[] { Folder, "machine", "LocalMachine" }.Concat(keyPath.ToLowerInvariant().Split('\\')).Append("values.xml").ToArray());
            return File.Exists(file) ? XDocument.Load(file).Root.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == name)?.Value : null;
        }

        public void Dispose()
        {
            // The folder is deleted recursively, including the print system, the home folder and
            // the registry store.
            Directory.Delete(Folder, true);
        }
    }
}
