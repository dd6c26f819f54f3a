using System.IO;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Application;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;

namespace Com.Hp.Evraria.Lfp.Ins.Model.development
{
    /// <summary>
    /// First stage of the driver installation, before the elevated helper installs the INF files:
    /// the printer support app package that lies beside the PSA INF, with its certificate and its
    /// dependencies, replacing the older packages.
    /// </summary>
    public static class PsaInstallationHelper
    {
        private const string Success = "Success";

        /// <summary>
        /// Windows' error when a higher version of the package is already installed.
        /// </summary>
        private const string HigherVersionInstalled = "0x80073D06";

        public static HPDIIProcessError InstallPSAPackage(string pathService, string pathPsa)
        {
            string folder = Path.GetDirectoryName(pathPsa);
            HPDIntegratedInstallerLogger.Logger.Info($"PsaInstallationHelper:InstallPSAPackage() ---> PSA package folder {folder}, service {pathService}");

            foreach (var certificate in Directory.GetFiles(folder, "*.cer"))
            {
                if (Run($"{Constants.CertInstallationCommand} '{certificate}' {Constants.CertInstallationPostCommand}") != Success)
                {
                    return HPDIIProcessError.InstallingError;
                }
            }

            // An old package may be absent, so its removal is only logged.
            foreach (var oldPackage in Constants.packagePsaFullNameOld)
            {
                Run(Constants.UninstallMsixCommand + oldPackage);
            }

            string dependencies = Path.Combine(folder, Constants.psaDependenciesPath);
            foreach (var dependency in Directory.Exists(dependencies) ? Directory.GetFiles(dependencies) : new string[0])
            {
                if (Run($"{Constants.InstallDepencencyMsixCommand} '{dependency}'") != Success)
                {
                    return HPDIIProcessError.InstallingError;
                }
            }

            foreach (var package in Directory.GetFiles(folder).Where(IsPackage))
            {
                string result = Run($"{Constants.InstallMsixCommand} '{package}'");
                if (result != Success)
                {
                    return result != null && result.Contains(HigherVersionInstalled) ? HPDIIProcessError.DowngradeError : HPDIIProcessError.InstallingError;
                }
            }

            return HPDIIProcessError.Success;
        }

        private static bool IsPackage(string file)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            return extension == ".msix" || extension == ".appx" || extension == ".msixbundle" || extension == ".appxbundle";
        }

        private static string Run(string command)
        {
            string result = PowershellHelper.RunPowerShell(command, false);
            HPDIntegratedInstallerLogger.Logger.Info($"PsaInstallationHelper:Run() ---> {command}: {result}");
            return result;
        }
    }
}
