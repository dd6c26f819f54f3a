/*
 * Starts a process in a user's interactive session from the service. Both public methods get the
 * user's identity from IIdentityManager and build that user's environment block from its token.
 * They call CreateProcessAsUser through LaunchProcessAsUser, then destroy the block. The two
 * differ only in passing an application path or a command line with a working directory, and in
 * the default window visibility. A missing identity is logged and the call returns; Win32 failures
 * throw Win32Exception.
 */
namespace HooksService.Model
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Interfaces;
    using Native.Interfaces;
    using Wrappers.Interfaces;
    using static Native.Advapi32;
    using static Native.Userenv;

    /// <summary>
    /// Dependency to create a new process as a user
    /// </summary>
    public class LaunchManager : ILaunchManager
    {
        // Dependencies (injected by constructor)
        private readonly IAdvapi32 advapi32;
        private readonly IUserenv userenv;
        private readonly IKernel32 kernel32;
        private readonly IServiceLogger logger;
        private readonly IIdentityManager identityMan;

        public LaunchManager(IServiceLogger log, IAdvapi32 advapi32ref, IUserenv userenvref, IKernel32 kernel32ref, IIdentityManager identityManager)
        {
            this.advapi32 = advapi32ref;
            this.userenv = userenvref;
            this.kernel32 = kernel32ref;
            this.logger = log;
            this.identityMan = identityManager;
        }

        public void LaunchAsUser(string user, string path, bool show = true)
        {
            // The identity, and the token handle taken from it, live only inside this using, so
            // the process has to be created before it ends.
            using (IWindowsIdentity identity = identityMan.TryGetUserIdentity(user))
            {
                if (null == identity)
                {
                    this.logger.LogError("Could not get identity for user: " + user);
                    return;
                }

                // This handle is borrowed from the identity and is not closed here.
                IntPtr tokenHandle = identity.GetUnsafeTokenHandle();

                IntPtr envBlock = GetEnvironmentBlock(tokenHandle);

                if (envBlock != IntPtr.Zero)
                {
                    try
                    {
                        // The path goes in as the application name with no command line or working
                        // directory, so the child starts in the service's current directory.
                        LaunchProcessAsUser(path, null, null, tokenHandle, envBlock, show);
                    }
                    finally
                    {
                        // The block from CreateEnvironmentBlock is released with
                        // DestroyEnvironmentBlock whether or not the launch succeeded.
                        if (!this.userenv.DestroyEnvironmentBlock(envBlock))
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error(), "DestroyEnvironmentBlock failed");
                        }
                    }
                }
            }
        }

        public void LaunchCommandAsUser(string user, string commandLine, string currentDir, bool show = false)
        {
            using (IWindowsIdentity identity = identityMan.TryGetUserIdentity(user))
            {
                if (null == identity)
                {
                    this.logger.LogError("Could not get identity for user: " + user);
                    return;
                }

                IntPtr tokenHandle = identity.GetUnsafeTokenHandle();

                IntPtr envBlock = GetEnvironmentBlock(tokenHandle);

                if (envBlock != System.IntPtr.Zero)
                {
                    try
                    {
                        // With no application name, CreateProcessAsUser takes the executable from
                        // the first token of commandLine. That is why the callers quote their
                        // arguments.
                        LaunchProcessAsUser(null, commandLine, currentDir, tokenHandle, envBlock, show);
                    }
                    finally
                    {
                        if (!this.userenv.DestroyEnvironmentBlock(envBlock))
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error(), "DestroyEnvironmentBlock failed");
                        }
                    }
                }
            }
        }

        // Retrieves the environment associated to the current user, there's no need to replicate this step
        // as both processes will have access to the same "environment".
        private IntPtr GetEnvironmentBlock(IntPtr token)
        {
            // CreateEnvironmentBlock fills this from the token. Passing false means the service's
            // own variables are not inherited. Failure throws instead of returning zero.
            IntPtr envBlock = System.IntPtr.Zero;

            // get the environment block that is needed to interact between desktops
            if (!this.userenv.CreateEnvironmentBlock(ref envBlock, token, false))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "CreateEnvironmentBlock failed"); ;
            }

            return envBlock;
        }

        /// <summary>
        /// Each public caller sets only one of fullPath and command. The new process's handles are
        /// closed right away, so the service neither waits for nor tracks the child.
        /// </summary>
        private void LaunchProcessAsUser(string fullPath, string command, string currentDir, IntPtr token, IntPtr envBlock, bool show = true)
        {
            SECURITY_ATTRIBUTES procAttrs = new SECURITY_ATTRIBUTES();
            SECURITY_ATTRIBUTES threadAttrs = new SECURITY_ATTRIBUTES();

            procAttrs.nLength = Marshal.SizeOf(procAttrs);
            threadAttrs.nLength = Marshal.SizeOf(threadAttrs);

            STARTUPINFO startInfo = new STARTUPINFO();

            startInfo.cb = Marshal.SizeOf(startInfo);
            startInfo.lpDesktop = WINSTA0_DEFAULT;
            // STARTF_USESHOWWINDOW makes wShowWindow take effect, so show chooses between a shown
            // and a hidden window.
            startInfo.dwFlags = STARTF_USESHOWWINDOW | STARTF_FORCEONFEEDBACK;
            startInfo.wShowWindow = show?SW_SHOW:SW_HIDE;

            // The environment block built from the token is Unicode, hence
            // CREATE_UNICODE_ENVIRONMENT in the call below.
            PROCESS_INFORMATION procInfo;

            // Launch the process as the user is now logged on
            if (!this.advapi32.CreateProcessAsUser(token, fullPath, command, ref procAttrs, ref threadAttrs,
                false, CREATE_UNICODE_ENVIRONMENT, envBlock, currentDir, ref startInfo, out procInfo))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "CreateProcessAsUser failed");
            }

            // Closing these handles doesn't stop the process; it only drops the service's
            // references to it.
            this.kernel32.CloseHandle(procInfo.hThread);
            this.kernel32.CloseHandle(procInfo.hProcess);
        }
    }
}
