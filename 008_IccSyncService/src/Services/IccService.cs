/*
 * Builds the sync object graph on the first StartScheduler call and reuses it for every later
 * call. The settings are deserialized into one AppConstants, and that one options object is handed
 * to every service. One FileService is shared by the persistence and update services, and the
 * scheduler runs the update service. Each call hands its parameter string to the scheduler on a
 * pool thread.
 */
using DevicesManager.Services;
using IccDuneConnector.Services;
using IccLionConnector.Services;
using IccSyncCommon.Services;
using IccSyncService.Contracts;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace IccSyncService.Services
{
    /// <summary>
    /// Entry point of the sync: builds the services once, from the settings file next to this
    /// assembly (or the file named by the ICC_SYNC_SETTINGS environment variable), and starts a
    /// pass per call.
    /// </summary>
    public static class IccService
    {
        public const string SettingsFileName = "IccSyncSettings.json";
        public const string SettingsVariable = "ICC_SYNC_SETTINGS";

        /// <summary>
        /// With Lazy's default thread-safe mode, concurrent first calls build only one scheduler,
        /// and an exception thrown while building is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<ISchedulerService> m_scheduler = new Lazy<ISchedulerService>(CreateScheduler);

        /// <summary>
        /// Starts a sync pass for "queue||||printer URL||||model" and returns without waiting for it.
        /// </summary>
        public static void StartScheduler(string param)
        {
            ISchedulerService scheduler = m_scheduler.Value;
            // Nothing awaits this task, so a pass that throws is never reported to the caller, and
            // passes started by quick successive calls can overlap.
            Task.Run(() => scheduler.ExecuteSchedulerAsync(CancellationToken.None, param));
        }

        private static ISchedulerService CreateScheduler()
        {
            IOptions<AppConstants> constants = Options.Create(ReadSettings());
            ILoggerFactory loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            FileService fileService = new FileService();
            PersistanceService persistanceService = new PersistanceService(fileService, constants, loggerFactory.CreateLogger<IPersistanceService>());
            WebServicesStore webServicesStore = new WebServicesStore(new DuneWebService(constants), new LionWebService(new LionClientFactory(constants)));
            ProfileColorsUpdateService updateService = new ProfileColorsUpdateService(loggerFactory.CreateLogger<IProfileColorsUpdateService>(),
                constants, persistanceService, webServicesStore, new PrinterProxyFactory(), fileService, new NamingService());
            return new SchedulerService(loggerFactory.CreateLogger<ISchedulerService>(), updateService, constants);
        }

        private static AppConstants ReadSettings()
        {
            string path = Environment.GetEnvironmentVariable(SettingsVariable);
            // An empty variable counts as unset, so the default file next to the assembly is used.
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(IccService).Assembly.Location), SettingsFileName);
            }
            // System.Text.Json matches property names case-sensitively by default, so the JSON
            // keys must spell the AppConstants property names exactly.
            return JsonSerializer.Deserialize<AppConstants>(File.ReadAllText(path));
        }
    }
}
