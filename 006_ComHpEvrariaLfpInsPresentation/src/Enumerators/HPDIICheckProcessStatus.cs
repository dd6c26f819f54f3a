/*
 * States a checked process can report, from in progress through the completed, cancelled and
 * failed-downgrade outcomes.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators
{
    public enum HPDIICheckProcessStatus
    {
        ProcessInProgress,
        ProcessReadyCompleted,
        ProcessFailedCompleted,
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Cancelled", Justification = "Cancelled is correct spelling in en-uk")]
        ProcessCancelled,
        ProcessFailedDowngrade
    }
}
