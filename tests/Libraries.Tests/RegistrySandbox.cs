using System;
using System.IO;

namespace Libraries.Tests
{
    /// <summary>
    /// Points Mono's registry emulation at a temporary folder before the first registry access.
    /// </summary>
    internal static class RegistrySandbox
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "lfp-registry-" + Guid.NewGuid().ToString("N"));

        static RegistrySandbox()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "machine"));
            Environment.SetEnvironmentVariable("HOME", Folder);
        }

        public static void Use()
        {
        }
    }
}
