namespace Com.Hp.Evraria.Lfp.Ins.Model.Enumerators
{
    /// <summary>
    /// This is a global enumerator that contemplates all the possible errors
    /// </summary>
    public enum HPDIIProcessError 
    {
        /// <summary>
        /// Zero is the default of an uninitialized value, so an unset result reads as Unknown.
        /// </summary>
        Unknown = 0,

        Success = 1,

        Error = 2,

        /// <summary>
        /// Values from here count up from 2, so DiscoveringError is 3.
        /// </summary>
        DiscoveringError,

        DiscoveringPrinterNotFound,

        InstallingError,

        NotImplemented,

        ErrorInParameters,

        UninstallingError,

        DowngradeError,

        CancelledByUser
    }
}
