/*
 * Severity kinds for installer message boxes: error, warning or information.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators
{
    public enum HPDIIMessageBoxType
    {
        Error,
        Warning,
        Info
    }
}
