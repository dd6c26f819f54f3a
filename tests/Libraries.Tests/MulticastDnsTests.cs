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
        public void DiscoversEachIppPrinterThatAnswersOnTheNetworkOnce()
        {
            var found = new List<PrinterEventArgs>();
            var printer = new ServiceProfile("plotter1", "_ipp._tcp", 631, new[] { IPAddress.Parse("127.0.0.1") });
            printer.AddProperty("ty", "DesignJet T650");
            using (var responder = new ServiceDiscovery())
            {
                responder.Advertise(printer);
                responder.Mdns.Start();
                var discovery = new DiscoveryManager(new MulticastDns());
                discovery.PrinterDetected += (sender, e) => { lock (found) { found.Add(e); } };

                Assert.Equal(HPDiscoveryError.Success, discovery.StartDiscovery());
                for (int i = 0; i < 20 && found.Count == 0; i++)
                {
                    Thread.Sleep(250);
                }

                responder.Announce(printer);
                Thread.Sleep(500);
                Assert.Equal(HPDiscoveryError.Success, discovery.StopDiscovery());
            }

            PrinterEventArgs detected = Assert.Single(found);
            Assert.Equal("127.0.0.1", detected.Address);
            Assert.Equal(printer.HostName.ToString(), detected.HostName);
            Assert.Equal("DesignJet T650", detected.Model);
            Assert.Equal(ConnectionType.IP, detected.ConnectionType);
        }
    }
}
