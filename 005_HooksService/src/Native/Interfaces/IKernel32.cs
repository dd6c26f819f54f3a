/*
 * Abstracts the Win32 CloseHandle call, which releases a handle such as a token or process handle.
 */
using System;

namespace HooksService.Native.Interfaces
{
    public interface IKernel32
    {
        bool CloseHandle(IntPtr hObject);
    }
}
