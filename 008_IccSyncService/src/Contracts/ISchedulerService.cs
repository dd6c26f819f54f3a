/*
 * Declares running one scheduled synchronization pass from a parameter string, and the pass
 * interval.
 */
using System;
using System.Threading;

namespace IccSyncService.Contracts
{
    public interface ISchedulerService
    {
        void ExecuteSchedulerAsync(CancellationToken cancellationtoken, string param);
        TimeSpan UpdateFrequency { get; }
    }
}
