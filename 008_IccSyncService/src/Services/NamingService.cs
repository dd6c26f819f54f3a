using IccSyncCommonModels.Models;
using IccSyncService.Contracts;
using System.IO;
using System.Linq;

namespace IccSyncService.Services
{
    /// <summary>
    /// Names a downloaded profile after its queue and its name on the printer, so that equal
    /// profile names of two queues do not overwrite each other.
    /// </summary>
    public class NamingService : INamingService
    {
        public string GetFileName(string qname, CommonProfile profile)
        {
            string name = qname + "_" + profile.Name;
            return new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
        }

        public string GetIccName(CommonProfile profile)
        {
            return profile.Name;
        }
    }
}
