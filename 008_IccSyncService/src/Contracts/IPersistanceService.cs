/*
 * Declares loading, comparing, merging and saving the persisted list of Icc records, plus
 * first-run setup of storage.
 */
using IccSyncCommon.Models;
using System.Collections.Generic;

namespace IccSyncService.Contracts
{
    public interface IPersistanceService
    {
        List<Icc> GetLastState();
        bool IsProfileNeedUpdate(Icc a, Icc b);
        bool SaveCurrentState();
        bool UpdateState(IEnumerable<Icc> updatedIccList);
        bool BuildInitialRun();
    }
}
