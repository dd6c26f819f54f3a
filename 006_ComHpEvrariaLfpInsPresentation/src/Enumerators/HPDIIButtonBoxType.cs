/*
 * Button sets for installer message boxes; AdviceMessageBox reads the answer per set.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators
{
    public enum HPDIIButtonBoxType
    {
        Ok,
        YesNo,
        YesCancel,
        Cancel,
        ContinueCancel,
        Close
    }
}
