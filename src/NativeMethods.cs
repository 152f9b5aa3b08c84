/*
 * Declares the Win32 window, message and cross-process memory calls. The toolbar message
 * TB_GETBUTTON writes its result through a pointer that must lie in the toolbar owner's process.
 * That is why the process can be opened, given writable memory by VirtualAllocEx, read back with
 * ReadProcessMemory, and freed and closed afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace FARRTunes
{
    /// <summary>
    /// The user32.dll and kernel32.dll calls that EnumTray makes, and the constants it passes.
    /// The WM_ mouse messages are sent both as a message and as lParam.
    /// </summary>
    static class NativeMethods
    {
        /// <summary>
        /// Allocation type for VirtualAllocEx, so the remote pages are backed when the toolbar
        /// writes to them.
        /// </summary>
        public const uint MEM_COMMIT = 0x1000;
        /// <summary>
        /// VirtualFreeEx with MEM_RELEASE requires a size of zero and frees the whole allocation.
        /// </summary>
        public const uint MEM_RELEASE = 0x8000;
        /// <summary>
        /// The toolbar must be able to write the memory, and ReadProcessMemory must be able to read
        /// it.
        /// </summary>
        public const uint PAGE_READWRITE = 0x04;
        /// <summary>
        /// wParam is the button index, and lParam points to the button structure in the toolbar's
        /// process.
        /// </summary>
        public const uint TB_GETBUTTON = 0x417;
        public const int WM_LBUTTONDOWN = 0x201;
        public const int WM_LBUTTONUP = 0x202;
        public const int WM_LBUTTONDBLCLK = 0x203;
        public const int WM_RBUTTONDOWN = 0x204;
        public const int WM_RBUTTONUP = 0x205;

        /// <summary>
        /// CharSet.Auto selects the Unicode FindWindowW on NT-based Windows and marshals the class
        /// name accordingly.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
        /// <summary>
        /// Pointer-sized parameters carry a remote address from VirtualAllocEx intact in a 64-bit
        /// process.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Queues the message and returns without waiting, so a busy icon owner cannot block the
        /// caller.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
        /// <summary>
        /// The return value is the thread id; the process id needed by OpenProcess comes through
        /// the out parameter.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// Returns IntPtr.Zero on failure; a handle it opens must be released with CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);
        [DllImport("kernel32.dll")]
        public static extern IntPtr VirtualAllocEx(IntPtr hProcess, IntPtr lpAddress, UIntPtr dwSize, uint flAllocationType, uint flProtect);
        [DllImport("kernel32.dll")]
        public static extern bool ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, IntPtr lpBuffer, UIntPtr nSize, out IntPtr lpNumberOfBytesRead);
        [DllImport("kernel32.dll")]
        public static extern bool VirtualFreeEx(IntPtr hProcess, IntPtr lpAddress, UIntPtr dwSize, uint dwFreeType);
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
