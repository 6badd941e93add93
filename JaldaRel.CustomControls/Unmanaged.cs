/*
 * Gives code in this assembly the Win32 SendMessage call and the list-view message that asks for
 * column display order.
 */
using System;
using System.Runtime.InteropServices;

namespace JaldaRel.CustomControls
{
    /// <summary>
    /// Calls into user32.
    /// </summary>
    internal static class Unmanaged
    {
        public const int LVM_GETCOLUMNORDERARRAY = 0x1000 + 59;

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
