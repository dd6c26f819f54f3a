using IccSyncCommonModels.Models;
using System.IO;

namespace IccSyncCommon.Models
{
    /// <summary>
    /// A profile of a printer queue as written to the local profile folder.
    /// </summary>
    public class Icc
    {
        public string IccName { get; set; }
        public string QueueName { get; set; }
        public string IccLocalPath { get; set; }
        public string MediaRevision { get; set; }
        public string LocalCheckSum { get; set; }

        public string FileName { get { return Path.GetFileName(IccLocalPath); } }

        public Icc()
        {
        }

        public Icc(string iccName, string queueName, CommonProfile profile, string iccLocalPath)
        {
            IccName = iccName;
            QueueName = queueName;
            MediaRevision = profile?.MediaRevision;
            IccLocalPath = iccLocalPath;
        }

        /// <summary>
        /// True when both stand for the same profile of the same queue, whatever their revisions.
        /// </summary>
        public bool Updated(Icc other)
        {
            return other != null && IccName == other.IccName && QueueName == other.QueueName;
        }

        public override bool Equals(object obj)
        {
            return obj is Icc other && Updated(other) && MediaRevision == other.MediaRevision
                && IccLocalPath == other.IccLocalPath;
        }

        public override int GetHashCode()
        {
            return (IccName ?? string.Empty).GetHashCode() ^ (QueueName ?? string.Empty).GetHashCode();
        }
    }
}
