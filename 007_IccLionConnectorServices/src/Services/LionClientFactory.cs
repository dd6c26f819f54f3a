/*
 * Creates one WCF channel factory for the paper management contract from the app settings, then
 * hands out channels to any given URI. The factory's endpoint is only a default, because each
 * channel gets its own address.
 */
using System;
using IccLionConnector.Contracts;
using IccSyncCommon.Services;
using Microsoft.Extensions.Options;
using System.ServiceModel;

namespace IccLionConnector.Services
{
    /// <summary>
    /// generates a shared connectionchannel for Lion Paper Management service
    /// </summary>
    public class LionClientFactory : ILionClientFactory
    {
        private readonly AppConstants m_constants;
        private readonly ChannelFactory<ILionPaperManagement> m_lionChannelFactory;

        /// <summary>
        /// Initializes a new Channelfactory vor the lion service
        /// </summary>
        public LionClientFactory(IOptions<AppConstants> constants)
        {
            // Must be set before the factory is built, because GetBinding reads the timeout from
            // it.
            this.m_constants = constants.Value;
            this.m_lionChannelFactory = new ChannelFactory<ILionPaperManagement>(GetBinding(),
                new EndpointAddress(m_constants.PrinterLocalHost));
        }


        /// <inheritdoc />
        public ILionPaperManagement GetChannel(Uri uri)
        {
            // The same URI serves as both endpoint address and transport target, overriding the
            // factory's default address.
            return m_lionChannelFactory.CreateChannel(new EndpointAddress(uri.AbsoluteUri), uri);
        }

        private BasicHttpBinding GetBinding()
        {
            // Plain HTTP with no security; the message size limit is Int32.MaxValue, and the
            // timeout setting is read as milliseconds.
            return new BasicHttpBinding(BasicHttpSecurityMode.None)
            {
                MaxReceivedMessageSize = 2147483647,
                OpenTimeout = TimeSpan.FromMilliseconds(m_constants.WebserviceTimeOut)
            };
        }
    }
}
