/*
 * Checks PrinterQueueManager against a print system kept in a temporary folder named by
 * LFP_PRINT_SYSTEM, with the repository's stubs/windows folder searched first on PATH. The test
 * writes an INF that names one model, then takes that driver through install, use by a queue,
 * queue removal and driver removal, asserting each boolean in turn.
 */
using System;
using System.IO;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Application;
using Xunit;

namespace Libraries.Tests
{
    public class PrinterQueueManagerTests
    {
        private const string Driver = "DesignJet T850 PSA";

        [Fact]
        public void RemovesAQueueAndThenTheDriverItNoLongerUses()
        {
            // Touching RegistrySandbox runs its static constructor, which must redirect the
            // registry before the manager's first registry access.
            RegistrySandbox.Use();
            string printSystem = Path.Combine(Path.GetTempPath(), "lfp-print-" + Guid.NewGuid().ToString("N"));
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the output folder to the folder holding LfpInstaller.sln. Trimming the
            // trailing slash makes GetDirectoryName give the parent rather than the same folder.
            while (!File.Exists(Path.Combine(root, "LfpInstaller.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }

            Environment.SetEnvironmentVariable("LFP_PRINT_SYSTEM", printSystem);
            // The colon is the Unix PATH separator, and stubs/windows goes first so its programs
            // are found before any others.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs", "windows") + ":" + Environment.GetEnvironmentVariable("PATH"));
            string inf = Path.Combine(Directory.CreateDirectory(printSystem).FullName, "psa.inf");
            // The INF lists only Driver, so an update for any other model name fails.
            File.WriteAllText(inf, "[Version]\nSignature=\"$Windows NT$\"\n[Models]\n\"" + Driver + "\" = PSA\n");
            var manager = new PrinterQueueManager();

            Assert.False(manager.ExistDriver(Driver));
            Assert.True(manager.UpdateDriver(Driver, inf));
            Assert.False(manager.UpdateDriver("Other Driver", inf));
            Assert.True(manager.ExistDriver(Driver));

            // A queue is a folder under queues whose driver file names its driver, and this makes
            // the driver count as in use.
            string queue = Directory.CreateDirectory(Path.Combine(printSystem, "queues", "Plotter")).FullName;
            File.WriteAllText(Path.Combine(queue, "driver"), Driver);
            Assert.True(manager.IsDriverInUse(Driver));
            // A driver still used by a queue is not deleted.
            Assert.False(manager.DeletePrinterDriver(Driver));

            Assert.True(manager.DeleteQueuePrinter("Plotter"));
            // The queue is already gone, so a second delete reports false.
            Assert.False(manager.DeleteQueuePrinter("Plotter"));
            Assert.False(manager.IsDriverInUse(Driver));
            // With no queue left, removal succeeds, and afterwards a plain delete finds nothing to
            // remove.
            Assert.True(manager.DeletePrinterDriverStoppingSpooler(Driver));
            Assert.False(manager.ExistDriver(Driver));
            Assert.False(manager.DeletePrinterDriver(Driver));
            Directory.Delete(printSystem, true);
        }
    }
}
