/*
 * Thin P/Invoke wrapper over advapi32's CreateProcessAsUser, DuplicateTokenEx and
 * OpenProcessToken. They are exposed as instance methods so callers can depend on IAdvapi32 and
 * substitute it. Each method returns the native BOOL unchanged. Because SetLastError is true, the
 * Win32 error after a false result can be read with Marshal.GetLastWin32Error. The nested structs
 * follow the Win32 field order; as C# structs they default to sequential layout.
 */
using HooksService.Native.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace HooksService.Native
{
    public class Advapi32 : IAdvapi32
    {
        /// <summary>
        /// Win32 expects nLength to hold the struct's size. A zero lpSecurityDescriptor means the
        /// default security descriptor.
        /// </summary>
        public struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        //
        // function declaration
        //
        [DllImport("advapi32.dll", EntryPoint = "CreateProcessAsUser", SetLastError = true)]
        private static extern bool CreateProcessAsUserNative(
            IntPtr hToken,
            string lpApplicationName,
            string lpCommandLine,
            ref SECURITY_ATTRIBUTES lpProcessAttributes,
            ref SECURITY_ATTRIBUTES lpThreadAttributes,
            bool bInheritHandles,
            int dwCreationFlags,
            IntPtr lpEnvironment,
            string lpCurrentDirectory,
            ref STARTUPINFO lpStartupInfo,
            out PROCESS_INFORMATION lpProcessInformation);


        //
        // structures
        //

        public struct PROCESS_INFORMATION
        {
            /// <summary>
            /// Filled by CreateProcessAsUser. The returned process and thread handles belong to the
            /// caller, who releases them with CloseHandle.
            /// </summary>
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        /// <summary>
        /// Win32 expects cb to hold the struct size. lpDesktop names the window station and
        /// desktop, such as Userenv.WINSTA0_DEFAULT. wShowWindow is honored only when dwFlags
        /// includes STARTF_USESHOWWINDOW.
        /// </summary>
        public struct STARTUPINFO
        {
            public Int32 cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public Int32 dwX;
            public Int32 dwY;
            public Int32 dwXSize;
            public Int32 dwYSize;
            public Int32 dwXCountChars;
            public Int32 dwYCountChars;
            public Int32 dwFillAttribute;
            public Int32 dwFlags;
            public Int16 wShowWindow;
            public Int16 cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        /// <summary>
        /// ImpersonationLevel and dwTokenType take the int values of Userenv's
        /// SECURITY_IMPERSONATION_LEVEL and TOKEN_TYPE. CreateProcessAsUser needs a primary token.
        /// phNewToken receives a new handle that the caller must close.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "DuplicateTokenEx", SetLastError = true)]
        private static extern bool DuplicateTokenExNative(
            IntPtr hExistingToken,
            int dwDesiredAccess,
            ref SECURITY_ATTRIBUTES lpThreadAttributes,
            int ImpersonationLevel,
            int dwTokenType,
            ref IntPtr phNewToken);

        /// <summary>
        /// DesiredAccess combines TOKEN_* flags from Userenv. TokenHandle receives a handle that
        /// the caller must close.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenProcessToken", SetLastError = true)]
        private static extern bool OpenProcessTokenNative(
            IntPtr ProcessHandle,
            Int32 DesiredAccess,
            ref IntPtr TokenHandle);


        /// <summary>
        /// No default CharSet is given, so the string parameters marshal as ANSI and the call
        /// resolves to the ANSI export.
        /// </summary>
        public bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine,
                                        ref SECURITY_ATTRIBUTES lpProcessAttributes, 
                                        ref SECURITY_ATTRIBUTES lpThreadAttributes,
                                        bool bInheritHandles,
                                        int dwCreationFlags,
                                        IntPtr lpEnvironment,
                                        string lpCurrentDirectory,
                                        ref STARTUPINFO lpStartupInfo,
                                        out PROCESS_INFORMATION lpProcessInformation)
        {
            return CreateProcessAsUserNative(hToken,
                                            lpApplicationName, 
                                            lpCommandLine, 
                                            ref lpProcessAttributes,
                                            ref lpThreadAttributes,
                                            bInheritHandles,
                                            dwCreationFlags,
                                            lpEnvironment,
                                            lpCurrentDirectory,
                                            ref lpStartupInfo,
                                            out lpProcessInformation);
        }

        /// <summary>
        /// Passes every argument through unchanged. phNewToken is updated only by the native call.
        /// </summary>
        public bool DuplicateTokenEx(IntPtr hExistingToken, 
                                    int dwDesiredAccess, 
                                    ref SECURITY_ATTRIBUTES lpThreadAttributes, 
                                    int ImpersonationLevel, 
                                    int dwTokenType, 
                                    ref IntPtr phNewToken)
        {
            return DuplicateTokenExNative(hExistingToken,
                                            dwDesiredAccess,
                                            ref lpThreadAttributes,
                                            ImpersonationLevel,
                                            dwTokenType,
                                            ref phNewToken);
        }

        /// <summary>
        /// Pass-through. On success, TokenHandle holds the opened token.
        /// </summary>
        public bool OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, ref IntPtr TokenHandle)
        {
            return OpenProcessTokenNative(ProcessHandle, DesiredAccess, ref TokenHandle);
        }




        
        
    }
}
