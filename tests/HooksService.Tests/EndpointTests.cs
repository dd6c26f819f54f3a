/*
 * Calls the running service's endpoints by name through ServiceRun.Call and checks the status and
 * answer separated by a tab, along with lines the service writes to its log. Folders, the
 * software-list server and the printer URL come from the shared StandIns fixture. Multi-part
 * parameters are joined with "||||". Some tests build SWLSManager, HttpGetWrapper or
 * PreviewStatusChecker directly, with UsersSession as the identity manager, to reach behaviour
 * that the endpoints cannot show without a user session.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using HooksService.Model;
using HooksService.Model.Interfaces;
using HooksService.Model.Wrappers;
using HooksService.Model.Wrappers.Interfaces;
using Xunit;

namespace HooksService.Tests
{
    /// <summary>
    /// Each endpoint called by name through the running service's endpoint server
    /// (ServiceController on NetComLibraryWrapper and the hpincl stand-in). There is no Windows user
    /// session here, so the endpoints that need one answer what the code answers without one.
    /// </summary>
    [Collection("HooksService")]
    public class EndpointTests : IClassFixture<StandIns>
    {
        /// <summary>
        /// The fixture is created once for this class and shared by its tests, so files that one
        /// test writes under its folders stay visible to later tests.
        /// </summary>
        private readonly StandIns standIns;

        public EndpointTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        [Fact]
        public void CheckSvcVersionAnswersTheServiceVersion()
        {
            // Each answer is "OK", a tab, then the endpoint's result.
            Assert.Equal("OK\t1.0.2.0", ServiceRun.Call("CheckSvcVersion", ""));
        }

        [Fact]
        public void CheckClickVersionLooksForTheUsersSessionThenForTheMachinesInstall()
        {
            // Without a session for the user or a machine-wide install record, the version is
            // 0.0.0.0.
            Assert.Equal("OK\t0.0.0.0", ServiceRun.Call("CheckClickVersion", "carol"));
            Assert.Contains("IdentityManager: Trying to get user identity: carol", standIns.Service.Log);

            string key = Directory.CreateDirectory(Path.Combine(standIns.Service.Root, "registry", "LocalMachine",
                "software", "microsoft", "windows", "currentversion", "uninstall", "hpclick")).FullName;
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"DisplayVersion\" type=\"string\">1.5.0.0</value></values>");
            Assert.Equal("OK\t1.5.0.0", ServiceRun.Call("CheckClickVersion", "carol"));
        }

        [Fact]
        public void InstallLatestClickComparesWithTheSoftwareListAndRunsTheDownloader()
        {
            // An empty parameter still answers OK, with the error text as the result.
            Assert.Equal("OK\tError: no parameter", ServiceRun.Call("InstallLatestClick", ""));

            // The software-list stand-in is held only while needed: other test projects use its address too.
            using (new PelriRix.Tests.SoftwareListServer(Path.Combine(standIns.Root, "software")))
            {
                // "dave||||" names the user dave with nothing after the separator.
                Assert.Equal("OK\tok", ServiceRun.Call("InstallLatestClick", "dave||||"));

                // An error answer is not content.
                using (var client = new HttpClient())
                {
                    const string missing = "https://swls.example/files/missing";
                    // Both wrappers throw HttpRequestException on a non-success status instead of
                    // returning the error body.
                    Assert.Throws<HttpRequestException>(() => new HttpGetWrapper().GetAsync(client, missing).GetAwaiter().GetResult());
                    Assert.Throws<HttpRequestException>(() => new HttpGetWrapper().GetAsyncToStream(client, missing, Stream.Null).GetAwaiter().GetResult());
                }
            }
            // The log is read after the server is disposed. The downloader was reached, but no
            // identity could be found for dave.
            string log = standIns.Service.Log;
            Assert.Contains("Running downloader as user at location", log);
            Assert.Contains("Could not get identity for user: dave", log);

            // An object of the list without the keys asked for is passed over.
            var versions = new SWLSManager(null, new JsonHelper()).GetTargetSoftwareVersions(
                "[{\"Notes\":\"none\"},{\"Identifier\":\"IXVEVO Click\",\"Version\":\"2.0.0.0\",\"HttpURL\":\"setup\"}]", "IXVEVO Click");
            Assert.Equal("setup", versions[new Version(2, 0, 0, 0)]);
        }

        [Fact]
        public void LaunchClickWithParamSplitsTheUserOffAndLaunchesAsThatUser()
        {
            // The text before "||||" is the user and the rest is the parameter string "-page 2".
            Assert.Equal("OK\tok", ServiceRun.Call("LaunchClickWithParam", "erin||||-page 2"));
            Assert.Contains("Unfold:erin, -page 2", standIns.Service.Log);
            Assert.Contains("Could not get identity for user: erin", standIns.Service.Log);

            // Without the separator, the whole string is passed on in legacy mode.
            Assert.Equal("OK\tok", ServiceRun.Call("LaunchClickWithParam", "-legacy"));
            Assert.Contains("Unfold legacy mode:-legacy", standIns.Service.Log);

            // A user's session (explorer) whose token cannot be opened here
            string explorer = Path.Combine(standIns.Root, "explorer");
            // A copy of /bin/sleep named explorer shows up as a process with that name, and the
            // argument 60 keeps it alive for 60 seconds.
            File.Copy("/bin/sleep", explorer, true);
            using (Process session = Process.Start(explorer, "60"))
            {
                try
                {
                    Assert.Equal("OK\tok", ServiceRun.Call("LaunchClickWithParam", "gina||||"));
                    Assert.Contains("Could not get identity for user: gina", standIns.Service.Log);
                }
                finally
                {
                    // Killing the process in finally keeps a failed assertion from leaving it
                    // running.
                    session.Kill();
                }
            }
        }

        [Fact]
        public void PreviewStatusNeedsTheUsersSession()
        {
            // Without the user's session, Get answers false and Set answers ko.
            Assert.Equal("OK\tfalse", ServiceRun.Call("GetPreviewStatus", "frank"));
            Assert.Equal("OK\tko", ServiceRun.Call("SetPreviewStatus", "frank||||true"));
            Assert.Contains("SetPreviewStatus called with params: frank||||true", standIns.Service.Log);
            Assert.Contains("IdentityManager: Trying to get user identity: frank", standIns.Service.Log);
        }

        [Fact]
        public void PreviewStatusIsAnsweredAsItWasSet()
        {
            string appData = Path.Combine(Path.GetTempPath(), "preview-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(appData, "hpclick"));
            // Mono takes ApplicationData from XDG_CONFIG_HOME, so the checker's file lands under
            // the folder created above. The variable is process-wide and is reset in finally.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                var environment = new EnvironmentWrapper();
                var files = new FileManager(new FileWrapper(), new DirectoryWrapper(), new PathWrapper(), environment);
                // UsersSession makes the identity lookup succeed and impersonation change nothing,
                // so the checker reads and writes as the test process.
                var checker = new PreviewStatusChecker(files, environment, new UsersSession(), new JsonHelper(), null);

                Assert.Equal("ok", checker.SetPreviewStatus("frank", "true"));
                // The value read back is the value that was set.
                Assert.Equal("true", checker.GetPreviewStatus("frank"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                Directory.Delete(appData, true);
            }
        }

        [Fact]
        public void IccSyncStartsASyncPassAgainstThePrinter()
        {
            // A URL without the model, or a name alone, ends its pass; the service keeps answering.
            Assert.Equal("OK\tok", ServiceRun.Call("IccSync", StandIns.PrinterUrl));
            Assert.Equal("OK\tok", ServiceRun.Call("IccSync", "queue"));
            Thread.Sleep(1000);
            // Name, URL and model, in that order. "Dune" is parsed case-insensitively into the
            // printer kind.
            Assert.Equal("OK\tok", ServiceRun.Call("IccSync", "queue||||" + StandIns.PrinterUrl + "||||Dune"));

            // NamingService joins the queue and the profile name with an underscore: "queue" and
            // "Glossy" give queue_Glossy.
            string synced = Path.Combine(standIns.ColorFolder, "queue_Glossy.icc");
            Assert.True(ServiceRun.WaitFor(() => File.ReadAllText(synced) == "glossy profile", TimeSpan.FromSeconds(120)));
        }

        /// <summary>
        /// The user's Windows session, which this machine lacks: impersonating the user changes nothing.
        /// </summary>
        private sealed class UsersSession : IIdentityManager, IWindowsIdentity
        {
            /// <summary>
            /// Any user gets this same object, so a lookup never fails.
            /// </summary>
            public IWindowsIdentity TryGetUserIdentity(string user) => this;

            public IDisposable Impersonate() => this;

            /// <summary>
            /// The SID and name are null and the token handle is zero, because no real account lies
            /// behind this object.
            /// </summary>
            public string GetSID() => null;

            public string GetName() => null;

            public IntPtr GetUnsafeTokenHandle() => IntPtr.Zero;

            public void Dispose()
            {
            }
        }
    }
}
