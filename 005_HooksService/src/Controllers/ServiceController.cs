/*
 * Exposes the service model to a native request server. Setup creates a server on the port the
 * model supplies, binds seven endpoint names to delegate fields, and starts it. serverId becomes
 * non-zero only after every registration and the start have succeeded. Each handler except
 * CheckServiceVersion and IccSync returns "not running" while serverId is zero, which covers the
 * time before Setup finishes and after Dispose. Handlers that take a user split the request with
 * UnfoldParams, forward it to the model, and turn exceptions into "Error:" strings. Dispose stops
 * and destroys the server and resets serverId to zero.
 */
using System;
using System.Linq;
using HooksService.Controllers.Interfaces;
using HooksService.Model.Interfaces;
using HooksService.Model.Wrappers.Interfaces;
using static NetComLibrary.Library;

namespace HooksService.Controllers
{
    public sealed class ServiceController : IServiceController, IDisposable
    {
        private readonly IServiceModel serviceModel;
        private readonly INetComLibrary netComLibrary;
        private readonly IServiceLogger serviceLog;

        /// <summary>
        /// Zero means no running server. The field is set only at the end of a fully successful
        /// Setup, and Dispose sets it back to zero.
        /// </summary>
        private uint serverId;
        /// <summary>
        /// Separates the user from the second value in a request string, for example
        /// "user1||||-DontShowAgain".
        /// </summary>
        private const string paramSep = "||||";


        /// <summary>
        /// Each delegate is kept in a field so a managed reference exists while native code holds
        /// the callback. A delegate that only unmanaged code points to can be garbage-collected.
        /// </summary>
        private NetComLibrary.EndpointDelegate CheckClickVersionDelegate;
        private NetComLibrary.EndpointDelegate CheckVersionDelegate;
        private NetComLibrary.EndpointDelegate InstallLatestClickDelegate;
        private NetComLibrary.EndpointDelegate LaunchClickDelegate;
        private NetComLibrary.EndpointDelegate GetPreviewStatusDelegate;
        private NetComLibrary.EndpointDelegate SetPreviewStatusDelegate;
        private NetComLibrary.EndpointDelegate IccSyncDelegate;



        /// <summary>
        /// serverId starts at 0, so every guarded handler answers "not running" until Setup
        /// succeeds.
        /// </summary>
        public ServiceController(IServiceModel model, INetComLibrary ncl, IServiceLogger log)
        {
            this.serviceModel = model;
            this.netComLibrary = ncl;
            this.serverId = 0;
            this.serviceLog = log;
        }
        public void Setup()
        {
            var port = serviceModel.GetServerPort();
            var server = netComLibrary.CreateServer(port);
            // A zero id from CreateServer is treated as failure. Nothing has been registered yet,
            // so there is nothing to destroy.
            if(server == 0)
            {
                serviceLog.LogError("Failed to create server");
                return;
            }
            
            
            // Each lambda only forwards the raw request string to the matching public handler.
            CheckClickVersionDelegate = new NetComLibrary.EndpointDelegate((string param) =>
            {
                return CheckClickVersion(param);
            });
            
            CheckVersionDelegate = new NetComLibrary.EndpointDelegate((string param) =>
            {
                return CheckServiceVersion(param);
            });
            
            InstallLatestClickDelegate = new NetComLibrary.EndpointDelegate((string param) =>
            {
                return InstallLatestClick(param);
            });

            LaunchClickDelegate = new NetComLibrary.EndpointDelegate((string param) =>
            {
                return LaunchClickWithParam(param);
            });

            GetPreviewStatusDelegate = new NetComLibrary.EndpointDelegate((string param) =>
            {
                return GetPreviewStatus(param);
            }
            );

            SetPreviewStatusDelegate = new NetComLibrary.EndpointDelegate((string param) =>
            {
                return SetPreviewStatus(param);
            }
            );
            IccSyncDelegate = new NetComLibrary.EndpointDelegate((string param) =>
            {
                return IccSync(param);
            }
            );

            // A non-zero AddEndpoint result aborts Setup. Each failure branch logs the code,
            // destroys the half-built server and returns with serverId still 0.
            var result = netComLibrary.AddEndpoint(server, "CheckClickVersion", CheckClickVersionDelegate);
            if (result != 0)
            {
                serviceLog.LogError("Failed to add click version endpoint:" + result.ToString());
                netComLibrary.DestroyServer(server);
                return;
            }
            result = netComLibrary.AddEndpoint(server, "CheckSvcVersion", CheckVersionDelegate);
            if (result != 0)
            {
                serviceLog.LogError("Failed to add version endpoint:" + result.ToString());
                netComLibrary.DestroyServer(server);
                return;
            }
            result = netComLibrary.AddEndpoint(server, "InstallLatestClick", InstallLatestClickDelegate);
            if (result != 0)
            {
                serviceLog.LogError("Failed to add installer endpoint:" + result.ToString());
                netComLibrary.DestroyServer(server);
                return;
            }
            result = netComLibrary.AddEndpoint(server, "LaunchClickWithParam", LaunchClickDelegate);
            if (result != 0)
            {
                serviceLog.LogError("Failed to add launcher endpoint:" + result.ToString());
                netComLibrary.DestroyServer(server);
                return;
            }
            result = netComLibrary.AddEndpoint(server, "GetPreviewStatus", GetPreviewStatusDelegate);
            if (result != 0)
            {
                serviceLog.LogError("Failed to add GetPreviewStatus endpoint:" + result.ToString());
                netComLibrary.DestroyServer(server);
                return;
            }
            result = netComLibrary.AddEndpoint(server, "SetPreviewStatus", SetPreviewStatusDelegate);
            if (result != 0)
            {
                serviceLog.LogError("Failed to add SetPreviewStatus endpoint:" + result.ToString());
                netComLibrary.DestroyServer(server);
                return;
            }
            result = netComLibrary.AddEndpoint(server, "IccSync", IccSyncDelegate);
            if (result != 0)
            {
                serviceLog.LogError("Failed to add IccSyncendpoint:" + result.ToString());
                netComLibrary.DestroyServer(server);
                return;
            }
            // StartServer returns a NetComError, and any value other than None (0) is a failure.
            result = netComLibrary.StartServer(server);
            if (result != 0)
            {
                serviceLog.LogError("Failed to start server:" + result.ToString());
                netComLibrary.DestroyServer(server);
                return;
            }
            // Publishing the id here is what makes the guarded handlers start serving requests.
            this.serverId = server;
            this.serviceLog.LogInfo("Service listening for requests");
        }

        /// <summary>
        /// Returns at once when no server is running, so a second call, or a call after a failed
        /// Setup, does nothing.
        /// </summary>
        public void Dispose()
        {
            if (serverId == 0)
            {
                return;
            }
            this.serviceLog.LogInfo("Dispose called, stopping server...");
            CheckClickVersionDelegate = null;
            InstallLatestClickDelegate = null;
            
            // The server is stopped before it is destroyed. serverId is then cleared so later
            // handler calls report "not running".
            netComLibrary.StopServer(serverId);
            netComLibrary.DestroyServer(serverId);
            serverId = 0;
        }

        /// <summary>
        /// Passes the whole request string to the model, without splitting it.
        /// </summary>
        public string CheckClickVersion(string param)
        {
            if (serverId == 0)
            {
                return "not running";
            }
            this.serviceLog.LogInfo("CheckClickVersion called");
            return serviceModel.GetClickVersion(param);
           
        }
        /// <summary>
        /// Returns a fixed version string and, unlike most handlers, does not check serverId.
        /// </summary>
        public string CheckServiceVersion(string param)
        {
            return "1.0.2.0";
        }

        public string InstallLatestClick(string param)
        {
            if (serverId == 0)
            {
                return "not running";
            }

            this.serviceLog.LogInfo("InstallLatestClick called");
            // Null or empty input is rejected before UnfoldParams, because UnfoldParams calls
            // Contains on its input.
            if (string.IsNullOrEmpty(param))
            {
                return "Error: no parameter";
            }

            // "user1||||-DontShowAgain" gives user "user1" and dontShowAgain "-DontShowAgain". A
            // legacy "abc" gives user "" and dontShowAgain "abc".
            var splParams = UnfoldParams(param);
            string user = splParams[0];
            string dontShowAgain = string.Empty;

            if (splParams.Length > 1)
            {
                dontShowAgain = splParams[1];
            }

            try
            {
                serviceModel.InstallLatestClick(user, dontShowAgain);
            }
            catch(Exception exc)
            {
                serviceLog.LogException(exc);
                return "Error:" + exc.Message;
            }
            return "ok";
        }

        
        public string LaunchClickWithParam(string param)
        {
            if (serverId == 0)
            {
                return "not running";
            }

            this.serviceLog.LogInfo("LaunchClickWithParam called with param: " + param);

            // "user1||||/x" gives user "user1" and launchParam "/x". Input without the separator
            // leaves user empty and launches with the whole string.
            var splParams = UnfoldParams(param);
            string user = splParams[0];
            string launchParam = string.Empty;

            if (splParams.Length > 1)
            {
                launchParam = splParams[1];
            }

            try
            {
                serviceModel.LaunchClickWithParam(user, launchParam);
            }
            catch(Exception exc)
            {
                serviceLog.LogException(exc);
                return "Error:" + exc.Message;
            }
            return "ok";
        }


        public string GetPreviewStatus(string param)
        {
            if (serverId == 0)
            {
                return "not running";
            }

            this.serviceLog.LogInfo("GetPreviewStatus called");
            try
            {
                // The whole request string goes to the model without UnfoldParams. The model's
                // string is returned as the reply.
                return serviceModel.GetPreviewStatus(param);                
            }
            catch(Exception exc)
            {
                serviceLog.LogException(exc);
                return "Error:" + exc.Message;
            }
        }
        public string SetPreviewStatus(string param)
        {
            if (serverId == 0)
            {
                return "not running";
            }

            this.serviceLog.LogInfo("SetPreviewStatus called with params: " + param);

            // "user1||||on" gives user "user1" and previewStatus "on". With no separator, user is
            // "" and the whole input becomes the status.
            var splParams = UnfoldParams(param);
            string user = splParams[0];
            string previewStatus = string.Empty;

            if (splParams.Length > 1)
            {
                previewStatus = splParams[1];
            }


            try
            {
                return serviceModel.SetPreviewStatus(user, previewStatus);

            }
            catch (Exception exc)
            {
                serviceLog.LogException(exc);
                return "Error:" + exc.Message;
            }
        }

        /// <summary>
        /// Starts the scheduler with the raw parameter and returns "ok" once that call returns. It
        /// makes no serverId check.
        /// </summary>
        public string IccSync(string param) 
        {
            IccSyncService.Services.IccService.StartScheduler(param);
            return "ok";
        }


        /// <summary>
        /// Input without the separator is treated as legacy and becomes {"", input}. Otherwise
        /// Split with None keeps empty pieces, so "user1||||" gives {"user1", ""}. Extra separators
        /// give more elements, and callers read only the first two.
        /// </summary>
        private string[] UnfoldParams(string input)
        {
           
            if (!input.Contains(paramSep))
            {
                // legacy mode
                serviceLog.LogInfo("Unfold legacy mode:" + input);
                return new string[] { string.Empty, input };
            }
            var ret = input.Split(new[] { paramSep }, StringSplitOptions.None);
            serviceLog.LogInfo("Unfold:" + string.Join(", ", ret));
            return ret;
        }

    }
}
