/*
 * Declares discovery enumerations for connection readiness, the kind of address used to reach a
 * device, and the outcome of a discovery operation.
 */
using Com.Hp.Evraria.Lfp.Ins;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Application;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using System.CodeDom.Compiler;
using System.IO.Ports;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.ServiceProcess;


namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery
{
    public enum ConnectionStatus
    {
        Ready,
        SleepMode,
        NotReady,
    }

    public enum ConnectionType
    {
        /// <summary>
        /// Any is value zero, so an unset connection type matches any kind.
        /// </summary>
        Any,
        IP,
        HostName,
        USB,
    }

    public enum HPDiscoveryError
    {
        /// <summary>
        /// Success is value zero, so a default-initialised result reads as success.
        /// </summary>
        Success,
        Error,
        Repeated,
        Found,
        UnknownOperation
    }
}
