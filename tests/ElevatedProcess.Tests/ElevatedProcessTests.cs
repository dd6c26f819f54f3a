/*
 * Runs the installer executable under Mono against a per-test print-system folder and registry
 * store, then checks what it leaves behind: driver packages in the driver store, queue folders
 * with their port and DACL files, registry values and a spooler marker file. The tests cover a
 * full install that moves a WSD queue to a TCP/IP port, a queue name that is kept, the USB IPP
 * preference with a spooler restart, and two failing runs that end with exit code 255.
 */
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace ElevatedProcess.Tests
{
    public class ElevatedProcessTests
    {
        /// <summary>
        /// The local-machine registry key under which the run records the installer and each
        /// installed queue.
        /// </summary>
        private const string Product = @"SOFTWARE\IXVEVO\IXVEVO Large Format Installer\Products\IXVEVO DesignJet and PageWide XL";
        private const string QueueName = "IXVEVO DesignJet T850 (Office)";

        [Fact]
        public void InstallsTheDriversCreatesTheQueueGrantsRenamesAndRecordsIt()
        {
            // Each ElevatedProgram has its own temporary folder, and disposing it deletes that
            // folder, so no test sees another's queues or registry.
            using (var program = new ElevatedProgram())
            {
                // A queue that Windows added through WSD for the address moves to a TCP/IP port.
                string wsd = Directory.CreateDirectory(Path.Combine(program.PrintSystem, "queues", "Plotter WSD")).FullName;
                // This queue exists before the run, and the run is expected to rewrite its port
                // file to IP_127.0.0.1.
                File.WriteAllText(Path.Combine(wsd, "port"), "WSD-1b2c");
                File.WriteAllText(Path.Combine(wsd, "location"), "http://127.0.0.1:80/WebServices/Device");

                // Exit code 0 is the success result.
                Assert.Equal(0, program.Run("-pathpsa", program.Inf("psa.inf"), "-pathservice", program.Inf("svc.inf"), "-ip", "127.0.0.1", "-dns", QueueName));

                Assert.True(File.Exists(Path.Combine(program.PrintSystem, "driverstore", "psa.inf")));
                Assert.True(File.Exists(Path.Combine(program.PrintSystem, "driverstore", "svc.inf")));
                Assert.Equal("IP_127.0.0.1", File.ReadAllText(Path.Combine(wsd, "port")));
                // The queue that Add-Printer created was granted, then renamed.
                string queue = Path.Combine(program.PrintSystem, "queues", QueueName);
                // Two folders remain: the WSD queue and the new queue under its final name. A
                // rename that left the old folder behind would make three.
                Assert.Equal(2, Directory.GetDirectories(Path.Combine(program.PrintSystem, "queues")).Length);
                Assert.Equal("http://127.0.0.1:631/ipp/print", File.ReadAllText(Path.Combine(queue, "port")));
                // The fields are AceType, AceFlags, AccessMask, SID and trustee name,
                // tab-separated, as the WMI stub writes them.
                Assert.Contains("0\t0\t983100\tS-1-5-32-544\tBUILTIN\\Administrators", File.ReadAllLines(Path.Combine(queue, "dacl")));

                string installed = Product + @"\Queues Installed\" + QueueName;
                Assert.Equal(QueueName, program.Registry(installed, "Installed Queue Name"));
                Assert.Equal("127.0.0.1", program.Registry(installed, "Installed Queue Address"));
                Assert.Equal(QueueName, program.Registry(installed, "Installed Queue Driver"));
                Assert.Equal("IXVEVO Driver and Software Installer for DesignJet and PageWide XL printers", program.Registry(Product, "Installer Name"));
                Assert.Equal("1.2022.221214.36", program.Registry(Product, "Installer Version"));
                // The recorded installer path must be the very executable that Run started.
                Assert.Equal(ElevatedProgram.Exe, program.Registry(Product, "Installer Path"));
                // No spooler file means this run did not restart the spooler.
                Assert.False(File.Exists(Path.Combine(program.PrintSystem, "spooler")));
            }
        }

        [Fact]
        public void KeepsTheQueueNameWhenTheNameIsNoSupportedSku()
        {
            using (var program = new ElevatedProgram())
            {
                Assert.Equal(0, program.Run("-pathpsa", program.Inf("psa.inf"), "-pathservice", program.Inf("svc.inf"), "-ip", "127.0.0.1", "-dns", "Other Printer"));

                // Add-Printer names the queue after the first label of the address's host name.
                string queue = Path.Combine(program.PrintSystem, "queues", Dns.GetHostEntry("127.0.0.1").HostName.Split('.')[0]);
                Assert.True(Directory.Exists(queue));
                // ReadAllText throws if the dacl file is missing, so this also requires that the
                // queue got a DACL file.
                Assert.DoesNotContain("983100", File.ReadAllText(Path.Combine(queue, "dacl")));
                Assert.Equal("127.0.0.1", program.Registry(Product + @"\Queues Installed\Other Printer", "Installed Queue Address"));
            }
        }

        [Fact]
        public void PrefersIppOverUsbAndRestartsTheSpooler()
        {
            using (var program = new ElevatedProgram())
            {
                // USB mode needs neither -ip nor -dns.
                Assert.Equal(0, program.Run("-pathpsa", program.Inf("psa.inf"), "-pathservice", program.Inf("svc.inf"), "-usb", "true"));

                Assert.Equal("1", program.Registry(@"System\CurrentControlSet\Control\Print\Monitors\USB Monitor", "PreferIPP"));
                // Exactly one restart line is expected.
                Assert.Equal("restarted\n", File.ReadAllText(Path.Combine(program.PrintSystem, "spooler")));
                // No queues folder means USB mode created no queue.
                Assert.False(Directory.Exists(Path.Combine(program.PrintSystem, "queues")));
            }
        }

        [Fact]
        public void EndsWithMinusOneAndChangesNothingWithoutThePsaPath()
        {
            using (var program = new ElevatedProgram())
            {
                // The program ends with -1, and a Unix exit status keeps only the low 8 bits, so
                // -1 is seen as 255.
                Assert.Equal(255, program.Run("-pathservice", program.Inf("svc.inf"), "-ip", "127.0.0.1", "-dns", QueueName, "-usb", "1"));

                // An empty print-system folder means no driver package was copied.
                Assert.Empty(Directory.GetFileSystemEntries(program.PrintSystem));
                // Mono creates the machine folder only on a registry write, so its absence proves
                // that nothing was written.
                Assert.False(Directory.Exists(Path.Combine(program.Folder, "machine")));
            }
        }

        [Fact]
        public void EndsWithMinusOneWhenADriverPackageIsMissing()
        {
            using (var program = new ElevatedProgram())
            {
                Assert.Equal(255, program.Run("-pathpsa", program.Inf("psa.inf"), "-pathservice", Path.Combine(program.Folder, "missing.inf"), "-ip", "127.0.0.1", "-dns", QueueName));

                // The first package was copied before the second one failed, and that copy stays
                // in place.
                Assert.Equal(new[] { "psa.inf" }, Directory.GetFiles(Path.Combine(program.PrintSystem, "driverstore")).Select(Path.GetFileName));
                Assert.False(Directory.Exists(Path.Combine(program.PrintSystem, "queues")));
                // No registry record is written for the failed install.
                Assert.Null(program.Registry(Product, "Installer Name"));
            }

            // A driver package path that is no absolute file path ends the run in the same way.
            using (var program = new ElevatedProgram())
            {
                // A relative path such as "psa.inf" is rejected before any queue is created.
                Assert.Equal(255, program.Run("-pathpsa", "psa.inf", "-pathservice", program.Inf("svc.inf"), "-ip", "127.0.0.1", "-dns", QueueName));

                Assert.False(Directory.Exists(Path.Combine(program.PrintSystem, "queues")));
            }
        }
    }
}
