using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Com.Hp.Evraria.Lfp.Ins.Model.AppSettings;

namespace Wizard.Tests
{
    /// <summary>
    /// Points Mono's registry, the home folder and the stand-in print system (stubs/windows) at a
    /// temporary folder, puts the stand-in PowerShell and HPPSAElevatedProcess.exe on the PATH of
    /// the programs the wizard starts, and loads the shipped configuration.
    /// </summary>
    internal static class Sandbox
    {
        /// <summary>
        /// One folder for the process, shared by the test's application domains.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "lfp-wizard-" + Process.GetCurrentProcess().Id);

        static Sandbox()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "LfpInstaller.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }

            Directory.CreateDirectory(PrintSystem);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "machine"));
            Environment.SetEnvironmentVariable("HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, ".config"));
            Environment.SetEnvironmentVariable("LFP_PRINT_SYSTEM", PrintSystem);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs", "windows") + ":" + AppDomain.CurrentDomain.BaseDirectory + ":" + Environment.GetEnvironmentVariable("PATH"));
            ConfigManager.Deserialize<ConfigData>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "config", "InstallerConfiguration.xml"));
        }

        public static string PrintSystem => Path.Combine(Folder, "print");

        public static void Use()
        {
        }

        /// <summary>
        /// Writes an executable shell script that runs the given commands, and gives its path.
        /// </summary>
        public static string Script(string path, string commands)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\n" + commands + "\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        /// <summary>
        /// Writes an INF file, naming the given driver models, where the wizard looks for a
        /// component's FilePath: in the parent of the program's folder.
        /// </summary>
        public static void Inf(string relativePath, string models = "")
        {
            string path = Path.Combine(Directory.GetParent(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)).FullName, relativePath.Replace('\\', '/'));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "[Version]\nSignature=\"$Windows NT$\"\nDriverVer=01/15/2024,24.1.9.0\n" + models);
        }
    }
}
