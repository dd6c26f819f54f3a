using IccSyncCommon.Models;
using IccSyncService.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Xml.Serialization;
using Xunit;

namespace IccSync.Tests
{
    /// <summary>
    /// Sync passes started the way 005's IccSync endpoint starts them, against the printer stand-in.
    /// </summary>
    public class IccServiceTests : IClassFixture<PrinterFixture>
    {
        private static readonly TimeSpan PassTimeout = TimeSpan.FromSeconds(120);
        private readonly PrinterFixture m_printer;

        public IccServiceTests(PrinterFixture printer)
        {
            m_printer = printer;
        }

        [Fact]
        public void DunePassWritesProfilesStateAndListVersion()
        {
            // The parameter has three fields split by '||||': a queue name, the printer URL and a
            // third value passed as given.
            IccService.StartScheduler("DuneQ||||" + PrinterFixture.PrinterUrl + "||||Dune");

            Assert.True(PrinterFixture.WaitFor(() => SyncedFiles("DuneQ").SetEquals(PrinterProfiles("DuneQ")), PassTimeout));
            AssertSameBytes("DuneQ");
            string version = new WebClient().DownloadString("http://127.0.0.2/icc/version");
            PrinterProxy[] saved = JsonSerializer.Deserialize<PrinterProxy[]>(File.ReadAllText(m_printer.VersionFile));
            PrinterProxy dune = Assert.Single(saved);
            Assert.Equal(("DuneQ", "http://127.0.0.2/", version), (dune.QueueName, dune.ProxyUri.AbsoluteUri, dune.MediaListVersion));
        }

        [Fact]
        public void LionPassWritesProfilesAndTheNextPassFetchesOnlyAnAddedProfile()
        {
            string param = "LionQ||||" + PrinterFixture.PrinterUrl + "||||Lion";
            IccService.StartScheduler(param);
            Assert.True(PrinterFixture.WaitFor(() => SyncedFiles("LionQ").SetEquals(PrinterProfiles("LionQ")), PassTimeout));
            AssertSameBytes("LionQ");
            // Records the write times of the first pass's copies, keyed by local file name.
            Dictionary<string, DateTime> firstWrites = PrinterProfiles("LionQ")
                .ToDictionary(file => file, file => File.GetLastWriteTimeUtc(Path.Combine(m_printer.ColorFolder, file)));

            // A new profile appears on the printer between the two passes.
            File.WriteAllText(Path.Combine(m_printer.PrinterFolder, "Satin.icc"), "satin profile");
            IccService.StartScheduler(param);

            // Waits only for the new entry; the loop below then shows that the earlier copies were
            // not written again.
            Assert.True(PrinterFixture.WaitFor(() => SyncedFiles("LionQ").Contains("LionQ_Satin.icc"), PassTimeout));
            AssertSameBytes("LionQ");
            foreach (KeyValuePair<string, DateTime> write in firstWrites)
            {
                Assert.Equal(write.Value, File.GetLastWriteTimeUtc(Path.Combine(m_printer.ColorFolder, write.Key)));
            }
        }

        private HashSet<string> PrinterProfiles(string queue)
        {
            // Local names are the queue name + '_' + the printer's file name; for example, 'Matte
            // Paper.icc' for DuneQ becomes 'DuneQ_Matte Paper.icc'.
            return new HashSet<string>(Directory.GetFiles(m_printer.PrinterFolder, "*.icc").Select(path => queue + "_" + Path.GetFileName(path)));
        }

        /// <summary>
        /// The local files of the queue that the saved state lists.
        /// </summary>
        private HashSet<string> SyncedFiles(string queue)
        {
            // This throws until the first pass has saved the file, and WaitFor treats that as "not
            // yet".
            using (FileStream stream = File.OpenRead(m_printer.StateFile))
            {
                List<Icc> state = (List<Icc>)new XmlSerializer(typeof(List<Icc>)).Deserialize(stream);
                return new HashSet<string>(state.Where(icc => icc.QueueName == queue).Select(icc => icc.FileName));
            }
        }

        private void AssertSameBytes(string queue)
        {
            foreach (string printerFile in Directory.GetFiles(m_printer.PrinterFolder, "*.icc"))
            {
                // Every profile in the printer folder must exist locally with identical bytes; a
                // missing copy fails the read.
                Assert.Equal(File.ReadAllBytes(printerFile), File.ReadAllBytes(Path.Combine(m_printer.ColorFolder, queue + "_" + Path.GetFileName(printerFile))));
            }
        }
    }
}
