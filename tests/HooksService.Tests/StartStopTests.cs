using System.IO;
using System.Net.Sockets;
using Xunit;

namespace HooksService.Tests
{
    /// <summary>
    /// mono-service starts the service, which reads its config, logs, exempts the Click app
    /// from loopback isolation (stubs/windows/powershell.exe) and opens the endpoint server; stop closes it.
    /// </summary>
    [Collection("HooksService")]
    public class StartStopTests
    {
        [Fact]
        public void StartOpensTheEndpointServerAndStopFreesThePort()
        {
            using (var run = new ServiceRun())
            {
                Assert.Contains("[INF]: Service starting...", run.Log);
                Assert.DoesNotContain("Failed to enable loopback", run.Log);
                Assert.Equal("AD2F1837.HPClickDriver_v10z8vjag6ke6\n", File.ReadAllText(Path.Combine(run.Root, "print-system", "loopback")));

                Assert.True(run.Stop());
                Assert.Contains("Dispose called, stopping server...", run.Log);
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", ServiceRun.Port));
            }
        }
    }
}
