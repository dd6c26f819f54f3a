namespace IccSyncCommon.Models
{
    /// <summary>
    /// The printer kinds that profiles are synchronised from.
    /// </summary>
    public enum DeviceModel
    {
        Dune,
        Lion
    }
}
