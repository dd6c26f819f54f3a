/*
 * Forwards server creation, endpoint registration, start, stop and destruction to the static
 * Library class, so callers can substitute INetComLibrary.
 */
namespace HooksService.Model.Wrappers
{
    using Interfaces;
    using NetComLibrary;

    /// <summary>
    /// Wrapper around the library so it's not static and can be tested
    /// </summary>
    public class NetComLibraryWrapper : INetComLibrary
    {
        public int AddEndpoint(uint serverId, string endpointName, EndpointDelegate endpointFunction)
        {
            return Library.AddEndpoint(serverId, endpointName, endpointFunction);
        }

        public uint CreateServer(ushort port)
        {
            return Library.CreateServer(port);
        }

        /// <summary>
        /// The start, stop and destroy results are cast to int. Server ids are the uint values
        /// returned by CreateServer.
        /// </summary>
        public int StartServer(uint serverId)
        {
            return (int)Library.StartServer(serverId);
        }

        public int StopServer(uint serverId)
        {
            return (int) Library.StopServer(serverId);
        }

        public int DestroyServer(uint serverId)
        {
            return (int) Library.DestroyServer(serverId);
        }
    }
}
