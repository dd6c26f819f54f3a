/*
 * Wraps the native CloseHandle behind IKernel32, so token and process handles from the other
 * wrappers are released through an injectable object.
 */
using HooksService.Native.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace HooksService.Native
{
    public class Kernel32 : IKernel32
    {
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandleNative(IntPtr hObject);

        public bool CloseHandle(IntPtr hObject)
        {
            return CloseHandleNative(hObject);
        }
    }
}
