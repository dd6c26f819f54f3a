using System;
using Makaretu.Dns;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Wrappers.Interfaces;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Wrappers
{
    /// <summary>
    /// Multicast Dns class
    /// </summary>
    public class MulticastDns : IMulticastDns
    {
        /// <summary>
        /// ServiceDiscovery class variable
        /// </summary>
        private ServiceDiscovery mDnsService;

        /// <summary>
        /// Delegate to send printer information.
        /// </summary>
        public EventHandler<Discovery.PrinterEventArgs> printerDetected;

        /// <summary>
        /// Method to Handle MessageEventArgs
        /// </summary>
        private Action<MessageEventArgs> messageReceivedCallback;

        /// <summary>
        /// Initializes a new instance of the MulticastDns class.
        /// </summary>
        public MulticastDns()
        {
        }

        /// <summary>
        /// Handle multicast messageEvent.
        /// </summary>
        public void Start()
        {
            // Start is idempotent: a second call while running returns without creating another
            // listener or subscribing the handler twice.
            if (mDnsService != null)
            {
                return;
            }

            // Duplicate messages are dropped and only IPv4 is used; the IPv4 check in
            // OnMessageReceived filters again at delivery time.
            mDnsService = new ServiceDiscovery(new MulticastService { IgnoreDuplicateMessages = true, UseIpv6 = false });

            // Both answers and queries are forwarded, so a printer that announces itself through a
            // query is also reported.
            mDnsService.Mdns.AnswerReceived += this.OnMessageReceived;
            mDnsService.Mdns.QueryReceived += this.OnMessageReceived;
            // The listener starts once, before the queries for plain and secure IPP print
            // services are issued, so that no answer is lost.
            mDnsService.Mdns.Start();
            mDnsService.QueryUnicastServiceInstances("_ipp._tcp");
            mDnsService.QueryUnicastServiceInstances("_ipps._tcp");
        }

        /// <summary>
        /// Stop multicast DNS services
        /// </summary>
        public void Stop()
        {
            if (mDnsService == null)
            {
                return;
            }

            // Handlers are removed before stopping and disposing so that no callback fires on a
            // disposed instance; clearing the field lets Start run again later.
            mDnsService.Mdns.AnswerReceived -= this.OnMessageReceived;
            mDnsService.Mdns.QueryReceived -= this.OnMessageReceived;
            mDnsService.Mdns.Stop();
            mDnsService.Mdns.Dispose();
            mDnsService.Dispose();
            mDnsService = null;
        }

        /// <summary>
        /// Set callback to receive MessageEventArgs
        /// </summary>
        /// <param name="messageAction">Action to call for every MessageEventArgs</param>
        public void SetMessageCallback(Action<MessageEventArgs> messageAction)
        {
            messageReceivedCallback = messageAction;
        }

        /// <summary>
        /// Clear Message Callback
        /// </summary>
        public void ClearMessageCallback()
        {
            messageReceivedCallback = null;
        }

        /// <summary>
        /// Handle MessageEventArgs
        /// </summary>
        /// <param name="sender">Object instance</param>
        /// <param name="e">MessageEventArgs</param>
        private void OnMessageReceived(object sender, MessageEventArgs e)
        {
            // Only IPv4 senders reach the callback, and with no callback set the message is
            // silently dropped.
            if (messageReceivedCallback != null && e.RemoteEndPoint.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                messageReceivedCallback.Invoke(e);
            }
        }
    }
}
