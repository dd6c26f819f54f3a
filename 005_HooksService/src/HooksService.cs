/*
 * Windows service host whose OnStart wires the whole object graph by hand: native wrappers, file,
 * config and log helpers, the model's collaborators, then the model. The config must be loaded
 * before the log level is set, because the logger starts with level None. The loopback step runs
 * next, then a ServiceController is created and set up. OnStop disposes the controller.
 */
using System.ServiceProcess;
using HooksService.Model.Wrappers;
using HooksService.Native;
using HooksService.Controllers.Interfaces;
using HooksService.Model;
using HooksService.Controllers;
using System;
using HooksService.Model.Interfaces;
using static NetComLibrary.Library;
using HooksService.Model.Wrappers.Interfaces;

namespace HooksService
{
    public partial class HooksService : ServiceBase
    {
        private IServiceController controller;

        /// <summary>
        /// The same folder and file names appear in ProjectInstaller, so the service and the
        /// installer read one config and append to one log.
        /// </summary>
        private readonly string configFolder = "%TEMP%\\IXVEVO Inc\\HPCLKDRV\\";
        private readonly string logFile = "HPDrvExtSvc.log";
        private readonly string configFile = "HPDrvExtSvc.cfg";

        public HooksService()
        {
            InitializeComponent();
            // With AutoLog off, ServiceBase writes no start, stop or failure entries to the
            // Application event log.
            this.AutoLog = false;
            
        }

        protected override void OnStart(string[] args)
        {
            var kernel32 = new Native.Kernel32();
            var userenv = new Native.Userenv();
            var advapi = new Native.Advapi32();
            var regWrapper = new RegistryWrapper();
            var httpWrapper = new HttpGetWrapper();
            var nclWrapper = new NetComLibraryWrapper();
            var fileWrapper = new FileWrapper();
            var envWrapper = new EnvironmentWrapper();
            var dirWrapper = new DirectoryWrapper();
            var pathWrapper = new PathWrapper();
            var procWrapper = new ProcessWrapper();

            var jsonHelper = new JsonHelper();
            var xmlMan = new XmlManager();
            var fileMan = new FileManager(fileWrapper, dirWrapper, pathWrapper, envWrapper);
            // The config manager is built before the logger because the logger takes its folder
            // from GetConfigFolder.
            var confMan = new ConfigManager(fileMan, xmlMan, configFolder, configFile);
            var logger = new FileLogger(fileMan, confMan, logFile);
            var loopback = new LoopbackEnabler(logger, procWrapper);


            
            var identityMan = new IdentityManager(logger, kernel32, advapi);
            var launchMan = new LaunchManager(logger, advapi, userenv, kernel32, identityMan);
            var versionCheck = new ClickVersionChecker(regWrapper, identityMan);
            var downloader = new ClickDownloader(logger, launchMan, envWrapper, identityMan);
            var launcher = new ClickLauncher(logger, launchMan);
            var previewStatusChecker = new PreviewStatusChecker(fileMan, envWrapper, identityMan, jsonHelper, logger);
            var swlsManager = new SWLSManager(httpWrapper, jsonHelper);
            var dontShowAgainChecker = new DontShowDownloaderAgainChecker(identityMan, logger, envWrapper, fileWrapper);


            var model = new ServiceModel(versionCheck,
                                         downloader,
                                         launcher,
                                         swlsManager,
                                         previewStatusChecker,
                                         dontShowAgainChecker);

            // The LoadConfig result is ignored. If loading fails, GetConfigValue returns null,
            // ParseLevel maps that to None, and logging stays off.
            confMan.LoadConfig();
            LogLevel loglevel = confMan.ParseLevel(confMan.GetConfigValue("LogLevel"));
            
            
            logger.SetLogLevel(loglevel);
            
            logger.LogInfo("Service starting...");
            // Runs before the controller exists and outside the try block below.
            loopback.EnableLoopbackForPSA();

            // Exceptions from constructing or setting up the controller are logged and swallowed,
            // so OnStart returns normally. After a failed Setup the controller is still assigned,
            // and its Dispose returns early because serverId is 0.
            try
            {
                this.controller = new Controllers.ServiceController(model, nclWrapper, logger);
                this.controller.Setup();            
            }
            catch(Exception exc)
            {
                logger.LogException(exc);
            }
        }

        /// <summary>
        /// Controller is null only when OnStart never assigned it or a previous OnStop already
        /// cleared it.
        /// </summary>
        protected override void OnStop()
        {
            if(this.controller != null)
            {
                this.controller.Dispose();
                 this.controller = null;
            }
        }
    }
}
