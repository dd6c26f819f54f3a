/*
 * Abstracts building a Win32 environment block from a token. A block made by
 * CreateEnvironmentBlock is released with DestroyEnvironmentBlock.
 */
using System;

namespace HooksService.Native.Interfaces
{
    public interface IUserenv
    {
        bool CreateEnvironmentBlock(
            ref IntPtr lpEnvironment,
            IntPtr hToken,
            bool bInherit);

        bool DestroyEnvironmentBlock(IntPtr lpEnvironment);
    }
}
