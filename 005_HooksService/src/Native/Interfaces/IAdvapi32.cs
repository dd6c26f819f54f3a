/*
 * Wraps the Win32 token and process-creation calls behind an interface so they can be substituted.
 * The signatures follow the native functions, and the struct types come from Advapi32.
 */
using System;
using static HooksService.Native.Advapi32;

namespace HooksService.Native.Interfaces
{
    public interface IAdvapi32
    {
        /// <summary>
        /// As in Win32, a true result means lpProcessInformation now holds the new process and
        /// thread handles.
        /// </summary>
        bool CreateProcessAsUser(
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

        /// <summary>
        /// As in Win32, the duplicated token handle is written into phNewToken, and true reports
        /// success.
        /// </summary>
        bool DuplicateTokenEx(
            IntPtr hExistingToken,
            int dwDesiredAccess,
            ref SECURITY_ATTRIBUTES lpThreadAttributes,
            int ImpersonationLevel,
            int dwTokenType,
            ref IntPtr phNewToken);

        bool OpenProcessToken(
            IntPtr ProcessHandle,
            int DesiredAccess,
            ref IntPtr TokenHandle);
    }
}
