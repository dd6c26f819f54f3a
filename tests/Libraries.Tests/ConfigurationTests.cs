/*
 * Checks the static ConfigManager against the shipped installer configuration, found relative to
 * the working directory, and also checks the disk space helper. ConfigManager keeps its result in
 * the static ConfigData, so each test first loads a valid file and then asserts what a later load
 * leaves behind.
 */
using System.IO;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Model.AppSettings;
using Xunit;

namespace Libraries.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ReadsTheShippedConfigurationWhoseReferencesResolve()
        {
            ConfigManager.Deserialize<ConfigData>(Path.Combine("config", "InstallerConfiguration.xml"));
            ConfigData data = ConfigManager.ConfigData;

            Assert.NotNull(data);
            Assert.Equal("IXVEVO DesignJet and PageWide XL", data.Product);
            // Each SKU must be listed as supported, and the driver and app references in its
            // Win8/10 entry must point at entries that exist; Single fails if there are zero or
            // several Win8/10 entries.
            foreach (SKUConfigurationData sku in data.SKUConfigurationList)
            {
                Assert.Contains(sku.SkuName, data.SupportedSKUsList);
                SkuOS os = sku.SkuOSList.Single(x => x.OS_Name == "Win8/10");
                Assert.All(os.RefSupportedDriverList, d => Assert.Contains(data.DriverList, x => x.Id == d.IdRefSupportedDriver));
                Assert.All(os.RefSupportedAppList, a => Assert.Contains(data.AppList, x => x.Id == a.IdRefSupportedApp));
            }

            Assert.Equal("24.1.9.0", data.DriverList.Single().OSList.Single().VersionNumber);

            // A file that may only be read (here: held open by a reader that shares it for reading
            // only) is read as well.
            using (new FileStream(Path.Combine("config", "InstallerConfiguration.xml"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ConfigManager.Deserialize<ConfigData>(Path.Combine("config", "InstallerConfiguration.xml"));
            }

            Assert.NotNull(ConfigManager.ConfigData);
        }

        [Fact]
        public void AMissingOrMalformedFileLeavesNoConfiguration()
        {
            string malformed = Path.GetTempFileName();
            File.WriteAllText(malformed, "<OtherRoot />");

            ConfigManager.Deserialize<ConfigData>(Path.Combine("config", "InstallerConfiguration.xml"));
            ConfigManager.Deserialize<ConfigData>(Path.Combine("config", "Missing.xml"));
            // A missing file clears the earlier valid load instead of leaving it in place.
            Assert.Null(ConfigManager.ConfigData);

            ConfigManager.Deserialize<ConfigData>(Path.Combine("config", "InstallerConfiguration.xml"));
            // '<OtherRoot />' doesn't match ConfigData's root element, so deserializing it fails
            // and again leaves no data.
            ConfigManager.Deserialize<ConfigData>(malformed);
            Assert.Null(ConfigManager.ConfigData);
            File.Delete(malformed);
        }

        [Fact]
        public void MeasuresTheDiskOfAFolderInEachUnit()
        {
            var disk = new HPDesignjetDiskSpace(Path.GetTempPath());

            double freeBytes = disk.GetFreeSpace();
            // Free space in bytes must lie between 1 and the total size.
            Assert.InRange(freeBytes, 1, disk.GetTotalSize());
            // The GB figure is bytes / 1024³, compared to six decimal places.
            Assert.Equal(disk.GetTotalSize() / 1024d / 1024d / 1024d, disk.GetTotalSize(HPDesignjetDiskUnit.GB), 6);
            // The MB and GB figures must differ by a factor of 1024.
            Assert.Equal(disk.GetFreeSpace(HPDesignjetDiskUnit.MB) / 1024d, disk.GetFreeSpace(HPDesignjetDiskUnit.GB), 6);
        }
    }
}
