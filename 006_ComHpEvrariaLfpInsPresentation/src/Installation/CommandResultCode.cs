/*
 * Explicit values let a numeric command result be cast straight to a member; InvalidParameters is
 * 87 and InternalError 256.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    /// <summary>
    /// MSI Result Code
    /// </summary>
    public enum CommandResultCode
    {
        Success = 0,

        RestartRequired = 3010,

        RestartInitiated = 1641,

        FileNotFound = 9059,

        Error = 1,

        InvalidParameters = 0x57,

        InternalError = 0x100,
    }
}
