using log4net;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services
{
    /// <summary>
    /// The installer's logger; it logs through log4net once a program has configured it.
    /// </summary>
    public static class HPDIntegratedInstallerLogger
    {
        /// <summary>
        /// Gets the installer's log4net logger.
        /// </summary>
        public static ILog Logger { get; } = LogManager.GetLogger(typeof(HPDIntegratedInstallerLogger));
    }
}
