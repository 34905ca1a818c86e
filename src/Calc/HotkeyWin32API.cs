/*
 * Wraps the user32 hot-key calls so a window can register a global key combination. SetHotKey
 * turns four booleans into the modifier flags and registers the key under the fixed id 13579, so
 * UnregisterHotKey must be given the same window handle and that id.
 */
namespace Calc
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    
    #region HotkeyWin32API
    public class HotkeyWin32API
    {
        #region External Functions...
        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a registration failed.
        /// </summary>
        [DllImport("user32.dll", SetLastError=true)]
        public static extern bool RegisterHotKey(
            IntPtr hWnd, // handle to window
            int id,      // hot key identifier
            KeyModifiers fsModifiers, // key-modifier options
            Keys vk                  // virtual-key code
            );

        /// <summary>
        /// Values are single bits and combine with OR, e.g. Control|Shift is 6.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            Windows = 8
        }
        #endregion

        #region SetHotkey
        public static void SetHotKey(IntPtr h, Keys c, bool bCtrl, bool bShift, 
            bool bAlt, bool bWindows)
        {
            KeyModifiers k = KeyModifiers.None;
            if (bCtrl) k |= KeyModifiers.Control;
            if (bShift) k |= KeyModifiers.Shift;
            if (bAlt) k |= KeyModifiers.Alt;
            if (bWindows) k |= KeyModifiers.Windows;
            RegisterHotKey(h, 13579, k, c);
        }
        #endregion
    }
    #endregion
}
