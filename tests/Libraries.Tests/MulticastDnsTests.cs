using System.Linq;
using System.Net;
using System.Threading;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Wrappers;
using Makaretu.Dns;
using Xunit;

namespace Libraries.Tests
{
    public class MulticastDnsTests
    {
        [Fact]
        public void ReceivesTheAnswerOfAnIppPrinterAnnouncedOnTheNetwork()
        {
            var received = new ManualResetEventSlim();
            string instance = null;
            var printer = new ServiceProfile("plotter1", "_ipp._tcp", 631, new[] { IPAddress.Loopback });
            using (var responder = new ServiceDiscovery())
            {
                responder.Advertise(printer);
                var discovery = new MulticastDns();
                discovery.SetMessageCallback(e =>
                {
                    var ptr = e.Message.Answers.OfType<PTRRecord>().FirstOrDefault(r => r.Name == printer.QualifiedServiceName);
                    if (ptr != null)
                    {
                        instance = ptr.DomainName.ToString();
                        received.Set();
                    }
                });

                discovery.Start();
                responder.Mdns.Start();
                try
                {
                    for (int i = 0; i < 10 && !received.IsSet; i++)
                    {
                        responder.Announce(printer);
                        received.Wait(1000);
                    }
                }
                finally
                {
                    discovery.Stop();
                }
            }

            Assert.Equal(printer.FullyQualifiedName.ToString(), instance);
        }
    }
}
