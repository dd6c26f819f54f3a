using System;

namespace IccSyncCommon.Models
{
    /// <summary>
    /// A printer queue, the address its profiles are read from, and the last profile list version
    /// seen; one printer is the same queue at the same address.
    /// </summary>
    public class PrinterProxy
    {
        public DeviceModel DeviceModel { get; set; }
        public Uri ProxyUri { get; set; }
        public string QueueName { get; set; }
        public string MediaListVersion { get; set; } = string.Empty;

        public override bool Equals(object obj)
        {
            return obj is PrinterProxy other && QueueName == other.QueueName && ProxyUri == other.ProxyUri;
        }

        public override int GetHashCode()
        {
            return (QueueName ?? string.Empty).GetHashCode();
        }
    }
}
