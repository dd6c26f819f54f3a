/*
 * Installer hook that runs after the service is installed. It builds only the file, config and
 * logger chain, with the same folder and file names as the service, sets the log level from
 * config, and runs the loopback step once. If the config fails to load, the level parses to None
 * and nothing is logged.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Security.Principal;
using System.ServiceProcess;
using HooksService.Model;
using HooksService.Model.Interfaces;
using HooksService.Model.Wrappers;

namespace HooksService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        private readonly string configFolder = "%TEMP%\\IXVEVO Inc\\HPCLKDRV\\";
        private readonly string logFile = "HPDrvExtSvc.log";
        private readonly string configFile = "HPDrvExtSvc.cfg";



        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Follows the first part of HooksService.OnStart without building the model or the
        /// controller.
        /// </summary>
        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            var procWrapper = new ProcessWrapper();
            var fileWrapper = new FileWrapper();
            var dirWrapper = new DirectoryWrapper();
            var pathWrapper = new PathWrapper();
            var envWrapper = new EnvironmentWrapper();


            var xmlMan = new XmlManager();

            var fileMan = new FileManager(fileWrapper, dirWrapper, pathWrapper, envWrapper);
            var confMan = new ConfigManager(fileMan, xmlMan, configFolder, configFile);
            var logger = new FileLogger(fileMan, confMan, logFile);

            var loopback = new LoopbackEnabler(logger, procWrapper);

            confMan.LoadConfig();
            LogLevel loglevel = confMan.ParseLevel(confMan.GetConfigValue("LogLevel"));
            logger.SetLogLevel(loglevel);

            logger.LogInfo("Installer starting...");
            // The same loopback step also runs in OnStart on every service start.
            loopback.EnableLoopbackForPSA();
        }
    }
}
