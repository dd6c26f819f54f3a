/*
 * Checks DiscoveryManager over real multicast DNS. Two responders advertise an _ipp printer and an
 * _ipps printer on loopback addresses, and each of five searches must raise PrinterDetected
 * exactly once per printer. The handler adds to a shared list under a lock, since events may
 * arrive on other threads.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Wrappers;
using Makaretu.Dns;
using Xunit;

namespace Libraries.Tests
{
    public class MulticastDnsTests
    {
        [Fact]
        public void DiscoversEachIppPrinterThatAnswersTheQueryOnce()
        {
            // Two printers answer the discovery's query at once and announce nothing themselves.
            var found = new List<PrinterEventArgs>();
            var plotter1 = new ServiceProfile("plotter1", "_ipp._tcp", 631, new[] { IPAddress.Parse("127.0.0.1") });
            // The 'ty' property is what the detected printer's Model must report.
            plotter1.AddProperty("ty", "DesignJet T850");
            var plotter2 = new ServiceProfile("plotter2", "_ipps._tcp", 631, new[] { IPAddress.Parse("127.0.0.2") });
            using (var responder1 = new ServiceDiscovery())
            using (var responder2 = new ServiceDiscovery())
            {
                responder1.Advertise(plotter1);
                responder2.Advertise(plotter2);
                var discovery = new DiscoveryManager(new MulticastDns());
                discovery.PrinterDetected += (sender, e) => { lock (found) { found.Add(e); } };

                // Each search reports both printers again.
                for (int search = 1; search <= 5; search++)
                {
                    Assert.Equal(HPDiscoveryError.Success, discovery.StartDiscovery());
                    // Waits up to 20 × 250 ms = 5 s for this search's two new events; on the third
                    // search, for example, the target is 6 in total.
                    for (int i = 0; i < 20 && found.Count < 2 * search; i++)
                    {
                        Thread.Sleep(250);
                    }

                    // The responders drop a query repeated within a second as a duplicate.
                    Thread.Sleep(1500);
                    // Because discovery is stopped only after the pause, any duplicate event would
                    // already be in the count checked next.
                    Assert.Equal(HPDiscoveryError.Success, discovery.StopDiscovery());
                    Assert.Equal(2 * search, found.Count);
                }
            }

            PrinterEventArgs detected = found.Find(p => p.Address == "127.0.0.1");
            Assert.Equal(plotter1.HostName.ToString(), detected.HostName);
            Assert.Equal("DesignJet T850", detected.Model);
            Assert.Equal(ConnectionType.IP, detected.ConnectionType);
            // The second printer must be detected once per search, five times in all.
            Assert.Equal(5, found.FindAll(p => p.Address == "127.0.0.2").Count);
        }
    }
}
