/*
 * Wraps a WindowsIdentity built from a token, so identity users can be faked through
 * IWindowsIdentity. The wrapper owns the WindowsIdentity and releases it on Dispose.
 */
namespace HooksService.Model.Wrappers
{
    using System;
    using System.Security.Principal;
    using Interfaces;

    /// <summary>
    /// Wrap the WindowsIdentity for testing
    /// </summary>
    public sealed class WindowsIdentityWrapper : IWindowsIdentity
    {
        private readonly WindowsIdentity identity;

        /// <summary>
        /// IdentityManager closes userToken right after this constructor returns.
        /// </summary>
        public WindowsIdentityWrapper(IntPtr userToken)
        {
            this.identity = new WindowsIdentity(userToken);
        }

        /// <summary>
        /// Lets repeated Dispose calls return without touching the identity again.
        /// </summary>
        private bool disposed = false;
        public void Dispose()
        {
            if (this.disposed)
                return;

            this.identity.Dispose();
            this.disposed = true;
        }

        /// <summary>
        /// Disposing the returned object ends the impersonation and restores the thread's previous
        /// identity.
        /// </summary>
        public IDisposable Impersonate()
        {
            return this.identity.Impersonate();
        }

        public string GetSID()
        {
            return this.identity.User.Value;
        }

        public string GetName()
        {
            return this.identity.Name;
        }

        /// <summary>
        /// The handle belongs to the identity and becomes invalid once the identity is disposed, so
        /// callers must not close it.
        /// </summary>
        public IntPtr GetUnsafeTokenHandle()
        {
            return this.identity.Token;
        }
    }
}
