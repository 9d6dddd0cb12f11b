/*
 * Declares the native Windows calls the help viewer uses: kernel32 functions that create, open and
 * map a named shared-memory block, and user32 functions that post or send window messages and find
 * the window under a screen point. Handles and window handles come back as IntPtr or Int32 and go
 * straight to callers in the viewer.
 */
using System;
using System.Runtime.InteropServices;

namespace FileMapper32
{
    internal class Kernel32
    {

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "GetLastError")]
        internal static extern uint GetLastError();

        /// <summary>
        /// Callers pass 0xFFFFFFFF as hFile, which makes the mapping live in the paging file rather
        /// than a disk file, and 0 for nullvalonly, which leaves the security attributes null.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CreateFileMapping")]
        internal static extern IntPtr CreateFileMapping(
            UInt32 hFile, UInt32 nullvalonly, UInt32 flProtect, UInt32 dwMaximumSizeHigh, UInt32 dwMaximumSizeLow, string lpName);

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "OpenFileMapping")]
        internal static extern IntPtr OpenFileMapping(UInt32 dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "MapViewOfFile")]
        internal static extern IntPtr
            MapViewOfFile(IntPtr hFileMappingObject, UInt32 dwDesiredAccess, UInt32 dwFileOffsetHigh, UInt32 dwFileOffsetLow, UInt32 dwNumberOfBytesToMap);

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "UnmapViewOfFile")]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        internal static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        /// <summary>
        /// PostMessage queues the message and returns at once; SendMessage waits until the target
        /// window has handled it.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern bool PostMessage(Int32 hWnd, UInt32 Msg, Int32 wParam, Int32 lParam);

        [DllImport("User32.dll")]
        internal static extern bool SendMessage(Int32 hWnd, UInt32 Msg, Int32 wParam, Int32 lParam);

        [DllImport("User32.dll")]
        internal static extern Int32 WindowFromPoint(Int32 x, Int32 y);


        /// <summary>
        /// Laid out in field order for marshalling; nLength starts at 12 and bInheritHandle at
        /// true, so the constructor sets only the descriptor.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class SecurityAttributes
        {
            UInt32 nLength = 12;
            object lpSecurityDescriptor;
            [MarshalAs(UnmanagedType.VariantBool)]
            bool bInheritHandle = true;

            public SecurityAttributes(object securityDescriptor)
            {
                this.lpSecurityDescriptor = securityDescriptor;
            }
        }



    }
}
