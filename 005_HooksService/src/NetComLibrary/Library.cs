/*
 * P/Invoke surface of the native hpincl.dll request library. A server is created for a port and
 * identified by a uint id. Named endpoints whose callbacks take and return strings are added, then
 * the server is started, stopped and destroyed by id. A client call and a log-callback hook are
 * also exposed. Every import uses the cdecl convention.
 */
using System.Runtime.InteropServices;

namespace NetComLibrary
{
    /// <summary>
    /// Native code calls this with the request string and sends back the returned string. The
    /// managed instance must stay referenced for as long as the native side may call it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate string EndpointDelegate(string param);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LogCallbackDelegate(string message);

    public class Library
    {
        private const string DllName = "hpincl.dll";

        /// <summary>
        /// Returned by StartServer, StopServer and DestroyServer. AddEndpoint returns a plain int
        /// instead.
        /// </summary>
        public enum NetComError : int
        {
            None = 0,
            SocketError = 1,
            SecurityError = 2,
            Unauthorized = 3,
            UnknownEndpoint = 4,
            InvalidServerId = 5,
        }

        /// <summary>
        /// The reply comes back as a BSTR. The marshaler copies it into a string and frees the
        /// native buffer.
        /// </summary>
        [DllImport(DllName, EntryPoint = "CallRemoteCodeManaged", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string CallRemoteCode(ushort port, string name, string param);

        /// <summary>
        /// Returns the new server's id. ServiceController treats 0 as failure.
        /// </summary>
        [DllImport(DllName, EntryPoint = "CreateServer", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CreateServer(ushort port);

        [DllImport(DllName, EntryPoint = "AddEndpointManaged", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddEndpoint(uint id, string name, EndpointDelegate callback);

        [DllImport(DllName, EntryPoint = "StartServer", CallingConvention = CallingConvention.Cdecl)]
        public static extern NetComError StartServer(uint id);

        [DllImport(DllName, EntryPoint = "StopServer", CallingConvention = CallingConvention.Cdecl)]
        public static extern NetComError StopServer(uint id);

        [DllImport(DllName, EntryPoint = "DestroyServer", CallingConvention = CallingConvention.Cdecl)]
        public static extern NetComError DestroyServer(uint id);

        [DllImport(DllName, EntryPoint = "SetLogCallbackManaged", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLogCallback(LogCallbackDelegate callback);
    }
}
