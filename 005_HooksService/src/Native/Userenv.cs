/*
 * P/Invoke wrapper for creating and destroying a user's environment block. It also holds the Win32
 * constants used with the Advapi32 token and process calls. A block created for a token must be
 * freed with DestroyEnvironmentBlock.
 */
using HooksService.Native.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace HooksService.Native
{
    public class Userenv : IUserenv
    {
        /// <summary>
        /// Values match the Win32 enumeration and are passed as int to DuplicateTokenEx.
        /// </summary>
        public enum SECURITY_IMPERSONATION_LEVEL
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3,
        }

        /// <summary>
        /// CreateProcessAsUser needs TokenPrimary (1). TokenImpersonation (2) is for thread
        /// impersonation.
        /// </summary>
        public enum TOKEN_TYPE
        {
            TokenPrimary = 1,
            TokenImpersonation = 2
        }

        /// <summary>
        /// Show commands for STARTUPINFO.wShowWindow, applied only together with
        /// STARTF_USESHOWWINDOW.
        /// </summary>
        public const Int16 SW_HIDE = 0;
        public const Int16 SW_SHOW = 5;
        public const int TOKEN_QUERY = 0x00000008;
        public const int TOKEN_DUPLICATE = 0x00000002;
        public const int TOKEN_ASSIGN_PRIMARY = 0x00000001;
        public const int STARTF_USESHOWWINDOW = 0x00000001;
        public const int STARTF_FORCEONFEEDBACK = 0x00000040;
        /// <summary>
        /// Must be set in the creation flags when the environment block from
        /// CreateEnvironmentBlock, which is Unicode, is passed to CreateProcessAsUser.
        /// </summary>
        public const int CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        /// <summary>
        /// Value for STARTUPINFO.lpDesktop, the interactive window station's default desktop.
        /// </summary>
        public const string WINSTA0_DEFAULT = "winsta0\\default";

        public const int TOKEN_IMPERSONATE = 0x00000004;
        public const int TOKEN_QUERY_SOURCE = 0x00000010;
        public const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        public const int TOKEN_ADJUST_GROUPS = 0x00000040;
        public const int TOKEN_ADJUST_DEFAULT = 0x00000080;
        public const int TOKEN_ADJUST_SESSIONID = 0x00000100;

        public const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;
        /// <summary>
        /// 0x000F0000 combined with the nine token flags (0x1FF) gives 0x000F01FF.
        /// </summary>
        public const int TOKEN_ALL_ACCESS = STANDARD_RIGHTS_REQUIRED | TOKEN_ASSIGN_PRIMARY | TOKEN_DUPLICATE | TOKEN_IMPERSONATE | TOKEN_QUERY | TOKEN_QUERY_SOURCE | TOKEN_ADJUST_PRIVILEGES | TOKEN_ADJUST_GROUPS | TOKEN_ADJUST_DEFAULT | TOKEN_ADJUST_SESSIONID;
        //
        // function declaration
        //
        [DllImport("userenv.dll", EntryPoint = "CreateEnvironmentBlock", SetLastError = true)]
        private static extern bool CreateEnvironmentBlockNative(ref IntPtr lpEnvironment, IntPtr hToken, bool bInherit);
        [DllImport("userenv.dll", EntryPoint = "DestroyEnvironmentBlock", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlockNative(IntPtr lpEnvironment);

        /// <summary>
        /// On success, lpEnvironment points to a native block for hToken's user. With bInherit
        /// true, the current process environment is merged in.
        /// </summary>
        public bool CreateEnvironmentBlock(ref IntPtr lpEnvironment, IntPtr hToken, bool bInherit)
        {
            return CreateEnvironmentBlockNative(ref lpEnvironment, hToken, bInherit);
        }
        /// <summary>
        /// Frees a block from CreateEnvironmentBlock. A block must be passed here only once.
        /// </summary>
        public bool DestroyEnvironmentBlock(IntPtr lpEnvironment)
        {
            return DestroyEnvironmentBlockNative(lpEnvironment);
        }
    }
}
