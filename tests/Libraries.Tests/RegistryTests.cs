/*
 * Exercises the registry helpers against Mono's file-backed registry in the RegistrySandbox
 * folder. One test builds a key tree under Products, then writes, reads, counts, searches and
 * deletes it. The other stores a version string under the Uninstall key and checks how
 * HPDesignjetVersion reads and compares it. The constructor touches RegistrySandbox before each
 * test, so the environment variables are set before the first registry access.
 */
using System.IO;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Microsoft.Win32;
using Xunit;

namespace Libraries.Tests
{
    public class RegistryTests
    {
        private const string Products = @"SOFTWARE\IXVEVO\IXVEVO Large Format Installer\Products";

        public RegistryTests()
        {
            RegistrySandbox.Use();
        }

        [Fact]
        public void CreatesKeysWithTheirParentsWritesReadsSearchesAndDeletes()
        {
            var hklm = HPDesignjetTypeOfRegistryBase.HKeyLocalMachine;
            // Creating Plotter also creates its missing parents, Test Product and Queues
            // Installed.
            Assert.True(HPDesignjetModifyRegistry.CreateKeyRegister("Plotter", Products + @"\Test Product\Queues Installed", hklm));
            // The trailing backslash is accepted, and the value lands on Test Product.
            Assert.True(HPDesignjetModifyRegistry.CreateRegisterEntry("Installer Name", "Test", Products + @"\Test Product\", hklm, RegistryValueKind.Unknown));
            // Writing under a key that does not exist fails rather than creating the key.
            Assert.False(HPDesignjetModifyRegistry.CreateRegisterEntry("Installer Name", "Test", Products + @"\Missing", hklm, RegistryValueKind.Unknown));

            Assert.Equal("Test", HPDesignjetModifyRegistry.ReadRegisterEntry("Installer Name", Products + @"\Test Product", hklm, RegistryView.Default));
            Assert.True(HPDesignjetModifyRegistry.ExistRegisterEntry("Installer Name", Products + @"\Test Product", hklm));
            // A value name that was never written gives false.
            Assert.False(HPDesignjetModifyRegistry.ExistRegisterEntry("Other", Products + @"\Test Product", hklm, RegistryView.Registry32));
            // The key made through HKeyLocalMachine is found when it is looked up in the 64-bit
            // view.
            Assert.True(HPDesignjetModifyRegistry.ExistKeyRegister(Products + @"\Test Product\Queues Installed\Plotter", RegistryView.Registry64, hklm));
            // Only the direct child Plotter counts. A missing key gives 0 rather than throwing.
            Assert.Equal(1, HPDesignjetModifyRegistry.CountRegistrySonKeys(Products + @"\Test Product\Queues Installed", hklm));
            Assert.Equal(0, HPDesignjetModifyRegistry.CountRegistrySonKeys(Products + @"\Missing", hklm));
            Assert.Null(HPDesignjetModifyRegistry.GetKeyRegister(Products + @"\Missing", hklm));

            // Walks the subkeys of Products for Installer Name equal to Test and returns the full
            // path of the match, compared without regard to case. The out value gives the base
            // where the match was found.
            Assert.Equal(Products + @"\Test Product", HPDesignjetModifyRegistry.SearchRegistryEntryInAllSubkeys("Installer Name", "Test", Products, RegistryView.Registry32, out var foundIn), ignoreCase: true);
            Assert.Equal(hklm, foundIn);
            // No match gives an empty string, not null.
            Assert.Equal(string.Empty, HPDesignjetModifyRegistry.SearchRegistryEntryInAllSubkeys("Installer Name", "Other", Products, RegistryView.Registry32, out _));

            // Deletes Test Product with all its children. A second delete finds nothing and
            // reports false.
            Assert.True(HPDesignjetModifyRegistry.DeleteKeyTreeRegister("Test Product", Products, hklm));
            Assert.False(HPDesignjetModifyRegistry.DeleteKeyTreeRegister("Test Product", Products, hklm));
            Assert.False(HPDesignjetModifyRegistry.ExistKeyRegister(Products + @"\Test Product", RegistryView.Default, hklm));
            // The machine folder existing shows that the writes went to the sandbox, not to the
            // user's registry.
            Assert.True(Directory.Exists(Path.Combine(RegistrySandbox.Folder, "machine")));
        }

        [Fact]
        public void ReadsAVersionFromTheRegistryAndComparesVersions()
        {
            var hklm64 = HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64;
            string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\VersionTest";
            HPDesignjetModifyRegistry.CreateKeyRegister("VersionTest", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", hklm64);
            HPDesignjetModifyRegistry.CreateRegisterEntry("DisplayVersion", "1.2.3", keyPath, hklm64, RegistryValueKind.Unknown);

            string installed = HPDesignjetVersion.GetVersionFromRegistry("DisplayVersion", keyPath, hklm64, RegistryView.Registry64);
            Assert.Equal("1.2.3", installed);
            // A missing value gives an empty string.
            Assert.Equal(string.Empty, HPDesignjetVersion.GetVersionFromRegistry("Missing", keyPath, hklm64, RegistryView.Registry64));

            // Versions compare part by part as numbers: 10 is greater than 3, so 1.2.10 is newer
            // than 1.2.3 even though "10" sorts before "3" as text.
            Assert.True(HPDesignjetVersion.IsNewVersionAvailable(installed, "1.2.10"));
            Assert.False(HPDesignjetVersion.IsNewVersionAvailable(installed, "1.2.3"));
            // A part that is not a number, or an empty installed version, gives false rather than
            // throwing.
            Assert.False(HPDesignjetVersion.IsNewVersionAvailable(installed, "1.2.x"));
            Assert.False(HPDesignjetVersion.IsNewVersionAvailable(string.Empty, "1.2.10"));
        }
    }
}
