namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators
{
    /// <summary>
    /// Process exit codes; the values follow declaration order, 0 to 4, so inserting a member
    /// shifts every code after it.
    /// </summary>
    public enum HPDIIExitCodeType
    {
        /// <summary>
        /// 0:	Everything is OK
        /// </summary>
        EverythingWasOk,

        /// <summary>
        /// 1:	One or more components failed
        /// </summary>
        OneOrMoreComponentsFailed,

        /// <summary>
        /// 2:	All one or more components failed
        /// </summary>
        AllComponentsFailed,

        /// <summary>
        /// 3:	The process was canceled
        /// </summary>
        ProcessWasCanceled,

        /// <summary>
        /// 4:	One or more components failed and the process was canceled
        /// </summary>
        OneOrMoreComponentsFailedAndProcessWasCanceled,
    }
}
