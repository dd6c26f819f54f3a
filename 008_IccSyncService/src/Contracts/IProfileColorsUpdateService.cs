/*
 * Declares one synchronization pass for a printer: the async entry point, the init, execute and
 * end steps it runs in that order, and helpers that download profiles and build Icc records.
 */
using IccSyncCommon.Models;
using IccSyncCommonModels.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IccSyncService.Contracts
{
    public interface IProfileColorsUpdateService
    {
        Task<bool> UpdateProcessAsync(CancellationToken cancelationToken, string param);

        bool InitProcessUpdate();
        bool ExecuteProcessUpdate(string printerName, string printerUrl, string printerModel);
        bool EndProcessUpdate();
        IEnumerable<Icc> UpdateWindowsProfiles(PrinterProxy printerProxy, IEnumerable<CommonProfile> profiles);
        Icc GetIcc(string queueName, CommonProfile profile);
    }
}
