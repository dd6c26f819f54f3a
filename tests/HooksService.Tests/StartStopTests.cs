/*
 * Checks the service's start-up and shutdown end to end through ServiceRun. It also checks, in
 * isolation, that ServiceController's Setup destroys an endpoint server that fails to start. The
 * isolated test uses PortTaken, a fake that acts as both the network library and the logger and
 * records which server id gets destroyed.
 */
using System;
using System.IO;
using System.Net.Sockets;
using HooksService.Controllers;
using HooksService.Model;
using HooksService.Model.Interfaces;
using HooksService.Model.Wrappers.Interfaces;
using NetComLibrary;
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
        /// <summary>
        /// Every ServiceRun binds the same fixed port, and xUnit runs the tests of one collection
        /// one at a time, so runs can't collide on the port.
        /// </summary>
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
                // With the service stopped, nothing listens on the port, so the connection is
                // refused.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", ServiceRun.Port));
            }
        }

        [Fact]
        public void AServerThatDoesNotStartIsDestroyed()
        {
            var server = new PortTaken();
            // The same fake is passed as both the network library and the logger, and every
            // ServiceModel argument is null.
            new ServiceController(new ServiceModel(null, null, null, null, null, null), server, server).Setup();
            // 7 is the id that CreateServer hands out, so this shows that Setup destroyed the
            // server it created.
            Assert.Equal(7u, server.Destroyed);
        }

        /// <summary>
        /// The endpoint server when another program holds its port: it is created but does not start.
        /// </summary>
        private sealed class PortTaken : INetComLibrary, IServiceLogger
        {
            public uint Destroyed;

            public uint CreateServer(ushort port) => 7;

            public int AddEndpoint(uint serverId, string endpointName, EndpointDelegate endpointFunction) => 0;

            /// <summary>
            /// This fake reports a failed start by returning a non-zero value.
            /// </summary>
            public int StartServer(uint serverId) => 1;

            public int StopServer(uint serverId) => 0;

            public int DestroyServer(uint serverId)
            {
                Destroyed = serverId;
                return 0;
            }

            public void SetLogLevel(LogLevel level) { }

            public void LogInfo(string message) { }

            public void LogWarning(string message) { }

            public void LogException(Exception ex, string prefix = null) { }

            public void LogError(string message) { }
        }
    }
}
