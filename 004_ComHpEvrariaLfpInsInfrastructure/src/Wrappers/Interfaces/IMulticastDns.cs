using System;
using Makaretu.Dns;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Wrappers.Interfaces
{
    /// <summary>
    /// Multicast DNS discovery of IPP printers.
    /// </summary>
    public interface IMulticastDns
    {
        /// <summary>
        /// Starts listening and queries for IPP print services.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops multicast DNS services.
        /// </summary>
        void Stop();

        /// <summary>
        /// Set callback to receive MessageEventArgs.
        /// </summary>
        /// <param name="messageAction">Action to call for every MessageEventArgs</param>
        void SetMessageCallback(Action<MessageEventArgs> messageAction);

        /// <summary>
        /// Clear Message Callback.
        /// </summary>
        void ClearMessageCallback();
    }
}
