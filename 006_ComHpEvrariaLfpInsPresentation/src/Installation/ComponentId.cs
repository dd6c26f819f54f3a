/*
 * Installable components. Unknown is 0 and PDF is pinned to 1, so each later member counts up from
 * 2 in declaration order.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    /// <summary>
    /// The list of installable components
    /// </summary>
    public enum ComponentId
    {
        Unknown,
        PDF = 1,
        PDFV3,
        PS3,
        PS,
        HPGL2,
        PCL3V4,
        PCL3,
        PU,
        HostPreview,
        HPSA,
        Machan,
        Beck,
        AppCenter,
        IccProfiles,
        IccService,
        LFPSA
    }
}
