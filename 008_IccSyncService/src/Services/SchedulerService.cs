/*
 * Runs one synchronization pass through the update service and logs its outcome and the next
 * planned time, one minute after the last successful pass. A successful pass moves LastUpdated
 * forward, while a failed or thrown pass leaves it as it was. Cancellation logs and records
 * nothing.
 */
using IccSyncCommon.Services;
using IccSyncService.Contracts;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IccSyncService.Services
{
    public class SchedulerService : ISchedulerService
    {
        private readonly ILogger<ISchedulerService> m_logger;
        private readonly IProfileColorsUpdateService m_profileColorsUpdateService;
        private readonly AppConstants m_ConstValues;
        /// <summary>
        /// Fixed at one minute; within this class it is only used to compute the logged next time.
        /// </summary>
        public TimeSpan UpdateFrequency { get { return TimeSpan.FromMinutes(1); } }

        /// <summary>
        /// Starts at construction time and advances only on success.
        /// </summary>
        private DateTime LastUpdated = DateTime.Now;

        public SchedulerService(ILogger<ISchedulerService> logger, IProfileColorsUpdateService profileColorsUpdateService, IOptions<AppConstants> configs)
        {
            m_logger = logger;
            m_profileColorsUpdateService = profileColorsUpdateService;
            m_ConstValues = configs.Value;
        }

        /// <summary>
        /// This method is async void, so callers cannot await it: a failed pass is logged here and
        /// recorded as failed, so that it cannot end the process.
        /// </summary>
        public async void ExecuteSchedulerAsync(CancellationToken cancellationtoken, string param)
        {
            try
            {
                bool result = await m_profileColorsUpdateService.UpdateProcessAsync(cancellationtoken, param);

                // Logged before RecordUpdate runs, so it shows the previous pass time.
                m_logger.LogInformation($"Updated profiles at: {LastUpdated}  Success {result}");
                RecordUpdate(result);
            }
            catch (TaskCanceledException) { }
            catch (Exception e)
            {
                m_logger.LogError(e, $"Updating profiles failed: {e.Message}");
                RecordUpdate(false);
            }
        }

        private void RecordUpdate(bool result)
        {
            // Example: a success at 10:00 logs 10:01 as the next time; a failure at 10:05 still
            // logs 10:01.
            LastUpdated = (result) ? DateTime.Now : LastUpdated;

            m_logger.LogInformation($"Next syncronization at : {LastUpdated + UpdateFrequency}");
        }
    }
}
