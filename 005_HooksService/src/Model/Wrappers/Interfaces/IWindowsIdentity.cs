using System;

namespace HooksService.Model.Wrappers.Interfaces
{
    /// <summary>
    /// Interface to expose the WindowsIdentity methods used by the service.
    /// </summary>
    public interface IWindowsIdentity : IDisposable
    {
        /// <summary>
        /// Dispose the returned object to end the impersonation; the identity itself is disposable
        /// too.
        /// </summary>
        IDisposable Impersonate();
        string GetSID();
        string GetName();
        IntPtr GetUnsafeTokenHandle();
    }
}
