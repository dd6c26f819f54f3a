/*
 * Declares deriving a file name from a queue name and profile, and an ICC name from a profile
 * alone.
 */
using IccSyncCommonModels.Models;

namespace IccSyncService.Contracts
{
    public interface INamingService
    {
        string GetFileName(string qname, CommonProfile profile);
        string GetIccName(CommonProfile profile);
    }
}
