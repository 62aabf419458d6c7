/*
 * Declares kernel32 functions for creating and releasing named mutexes and creating file mappings,
 * with the related constants.
 */
using System;
using System.Runtime.InteropServices;

namespace Updater
{
    public class Win32Calls
    {

        /// <summary>
        /// SetLastError on CreateMutex lets a caller compare Marshal.GetLastWin32Error with this
        /// value to see that the named mutex already existed.
        /// </summary>
        public const int ERROR_ALREADY_EXISTS = 183;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateMutex(
            IntPtr lpMutexAttributes,
            bool bInitialOwner,
            string lpName);

        [DllImport("kernel32.dll")]
        public static extern bool ReleaseMutex(IntPtr hMutex);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateFileMapping(
            UIntPtr hFile, 
            int lpAttributes,
            FileProtection flProtect, 
            uint dwMaximumSizeHigh, 
            uint dwMaximumSizeLow,
            string lpName);

        /// <summary>
        /// These values equal the Win32 PAGE_READONLY and PAGE_READWRITE protection flags.
        /// </summary>
        public enum FileProtection : uint
        {
            ReadOnly = 0x02,
            ReadWrite = 0x04,
        }
    }
}
