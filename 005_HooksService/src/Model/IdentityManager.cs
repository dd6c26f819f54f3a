/*
 * Finds the Windows identity of an interactive user by treating explorer processes as logged-on
 * sessions. For each candidate it duplicates the process token as a primary token and wraps it in
 * a WindowsIdentityWrapper. For a named user it keeps the identity whose name matches. An empty
 * name falls back to the first process found. The caller owns the returned identity, which may be
 * null, and must dispose it. Process objects and raw token handles are released here before
 * returning.
 */
namespace HooksService.Model
{
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    using Interfaces;
    using Native;
    using Native.Interfaces;
    using Wrappers.Interfaces;
    using Wrappers;

    public sealed class IdentityManager : IIdentityManager
    {
        // Dependencies (injected by constructor)
        private readonly IServiceLogger logger;
        private readonly IKernel32 kernel32;
        private readonly IAdvapi32 advapi32;

        // Injected dependencies
        public IdentityManager(IServiceLogger logger, IKernel32 kernel32, IAdvapi32 advapi32)
        {
            this.logger = logger;
            this.kernel32 = kernel32;
            this.advapi32 = advapi32;
        }

        /// <summary>
        /// With no explorer process the method returns null. With exactly one, it returns that
        /// session's identity even if the name differs, and only logs a warning. With several, it
        /// keeps the last one whose GetName equals user exactly and disposes every other; if none
        /// match, it returns null. The comparison is case-sensitive against the form
        /// WindowsIdentity.Name reports, such as DOMAIN\name.
        /// </summary>
        public IWindowsIdentity TryGetUserIdentity(string user)
        {
            IWindowsIdentity identity = null;

            this.logger.LogInfo($"IdentityManager: Trying to get user identity: {user}");

            if (string.IsNullOrEmpty(user))
            {
                this.logger.LogWarning("IdentityManager: Requested user is null or empty, identity matching may fail in multiple user scenarios");
                // With no user to match, the first explorer process decides. When several users
                // are logged on, which one that is depends on process enumeration order.
                return this.TryGetCurrentUserIdentity();
            }

            Process[] userProcesses = this.FindUserSessions();

            if (userProcesses.Length == 0)
            {
                this.logger.LogError("IdentityManager: No active sessions found");
            }
            else if (userProcesses.Length == 1)
            {
                identity = this.GetIdentityForProcess(userProcesses[0]);

                if (null != identity && !identity.GetName().Equals(user))
                {
                    this.logger.LogWarning("IdentityManager: Only one active session found and does not match the requested user name");
                }
            }
            else
            {
                foreach (Process p in userProcesses)
                {
                    IWindowsIdentity testIdentity = this.GetIdentityForProcess(p);

                    if (null != testIdentity)
                    {
                        if (testIdentity.GetName().Equals(user))
                        {
                            // Disposes an earlier match so that only one identity leaves this
                            // method.
                            identity?.Dispose();
                            identity = testIdentity;
                        }
                        else
                        {
                            testIdentity.Dispose();
                        }
                    }
                }
            }

            // The processes are disposed on every path, including when no identity was found.
            Array.ForEach(userProcesses, process => process.Dispose());
            return identity;
        }

        /// <summary>
        /// Works like the single-session case but takes the first process, however many exist.
        /// </summary>
        private IWindowsIdentity TryGetCurrentUserIdentity()
        {
            this.logger.LogWarning($"IdentityManager: Fallback: Trying to get current user identity");

            IWindowsIdentity identity = null;

            Process[] userProcesses = this.FindUserSessions();

            if (userProcesses.Length == 0)
            {
                this.logger.LogError("IdentityManager: No active sessions found");
            }
            else
            {
                identity = this.GetIdentityForProcess(userProcesses[0]);
            }

            Array.ForEach(userProcesses, process => process.Dispose());
            return identity;
        }

        /// <summary>
        /// Returns null when no token could be obtained. GetUserTokenFromProcess logs that failure
        /// and returns zero instead of throwing.
        /// </summary>
        private IWindowsIdentity GetIdentityForProcess(Process p)
        {
            IntPtr userToken = this.GetUserTokenFromProcess(p);

            if (userToken == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                return new WindowsIdentityWrapper(userToken);
            }
            finally
            {
                // WindowsIdentity keeps its own duplicate of the token
                this.kernel32.CloseHandle(userToken);
            }
        }

        /// <summary>
        /// Retrieves the explorer.exe processes
        /// </summary>
        /// <returns>Array of processes</returns>
        private Process[] FindUserSessions()
        {
            try
            {
                // Each explorer process is taken as a user session. A failed lookup is logged and
                // turned into an empty array, so callers see it as "no sessions".
                return Process.GetProcessesByName("explorer");
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex, "IdentityManager: Could not get explorer process handle: ");
                return new Process[0];
            }
        }

        /// <summary>
        /// Turns a null process or any token failure into IntPtr.Zero, so callers only need to
        /// check for zero.
        /// </summary>
        private IntPtr GetUserTokenFromProcess(Process p)
        {
            if (p == null)
            {
                return IntPtr.Zero;
            }

            try
            {
                return this.GetPrimaryToken(p);
            }
            catch (Exception e)
            {
                this.logger.LogException(e, "IdentityManager: Could not get primary token: ");
                return IntPtr.Zero;
            }
        }

        // gets the primary token of the user owning the given process
        private IntPtr GetPrimaryToken(Process process)
        {
            IntPtr tokenHandle = IntPtr.Zero;
            IntPtr primaryToken = IntPtr.Zero;

            // The token is opened only with duplicate rights on the explorer process handle.
            // Failure throws Win32Exception carrying the last Win32 error.
            if (advapi32.OpenProcessToken(process.Handle, Userenv.TOKEN_DUPLICATE, ref tokenHandle))
            {
                Advapi32.SECURITY_ATTRIBUTES securityAttributes = new Advapi32.SECURITY_ATTRIBUTES();
                // Win32 structures carry their own size, so nLength must be set before the call.
                securityAttributes.nLength = Marshal.SizeOf(securityAttributes);

                try
                {
                    // get primary token for explorer
                    if (!advapi32.DuplicateTokenEx(tokenHandle, Userenv.TOKEN_ALL_ACCESS, ref securityAttributes, (int) Userenv.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                        (int) Userenv.TOKEN_TYPE.TokenPrimary, ref primaryToken))
                    {
                        // The original token is closed in finally either way. The duplicated
                        // primary token goes back to the caller, which must close it.
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "DuplicateTokenEx failed");
                    }
                }
                finally
                {
                    kernel32.CloseHandle(tokenHandle);
                }
            }
            else
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "OpenProcessToken failed");
            }

            return primaryToken;
        }
    }
}
