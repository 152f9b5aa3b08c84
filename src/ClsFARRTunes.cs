/*
 * Finds the notification-area toolbar and the clock inside the taskbar window by their window
 * classes. It copies each toolbar button's data out of the taskbar process, because the buffer
 * passed with TB_GETBUTTON and TB_GETBUTTONTEXTW must be an address inside that process.
 * GetTrayData has to run first: it caches the toolbar handle and the button count in static
 * fields, and getButtons then builds one TrayIconData per button. The click helpers post each
 * icon's own callback message to its owner window, passing the icon id and a mouse message, then
 * bring that window to the front.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace FARRTunes
{ 
    public static class EnumTray
    {

#region "Variable Declarations" 
        /// <summary>
        /// This handle and the count below are set by GetTrayData and read by the private helpers,
        /// so those helpers only work after FindTray has filled _systray.
        /// </summary>
        static IntPtr _systray = IntPtr.Zero;
        static int TrayItemCount;
#endregion

        public static void GetTrayData(out TrayIconData[] ButtonData) 
        {
            _systray = FindTray();
            TrayItemCount = GetTrayIconCount();
            ButtonData = getButtons();
        }
        public static IntPtr GetTrayClock()
        {
            return FindClock();
        }
        /// <summary>
        /// Each step searches under the handle found by the previous step, so the path
        /// Shell_TrayWnd, TrayNotifyWnd, SysPager, ToolbarWindow32 must exist in exactly that
        /// nesting.
        /// </summary>
        private static IntPtr FindTray() 
        {
            IntPtr HTray = NativeMethods.FindWindow("Shell_TrayWnd", null);
            IntPtr hwndTrayNotifyWnd = NativeMethods.FindWindowEx(HTray, IntPtr.Zero, "TrayNotifyWnd", null);
            IntPtr hwndSysPager = NativeMethods.FindWindowEx(hwndTrayNotifyWnd, IntPtr.Zero, "SysPager", null);
            HTray =  NativeMethods.FindWindowEx(hwndSysPager, IntPtr.Zero, "ToolbarWindow32", null);
            return HTray;
        }
        /// <summary>
        /// This follows the same path as FindTray, except that the clock window sits directly under
        /// TrayNotifyWnd instead of under SysPager.
        /// </summary>
        private static IntPtr FindClock()
        {
            IntPtr HTray = NativeMethods.FindWindow("Shell_TrayWnd", null);
            IntPtr hwndTrayNotifyWnd = NativeMethods.FindWindowEx(HTray, IntPtr.Zero, "TrayNotifyWnd", null);
            HTray = NativeMethods.FindWindowEx(hwndTrayNotifyWnd, IntPtr.Zero, "TrayClockWClass", null);
            return HTray;
        }
        /// <summary>
        /// The toolbar returns the button count as the message result, and the cast keeps only the
        /// low 32 bits of that pointer-sized value.
        /// </summary>
        private static int GetTrayIconCount()
        {
            uint TB_BUTTONCOUNT = 0x418;
            return (int)NativeMethods.SendMessage(_systray, TB_BUTTONCOUNT, IntPtr.Zero, IntPtr.Zero);
        }
        /// <summary>
        /// Allocates one 4096-byte read/write block in the taskbar process and reuses it for every
        /// button. For each button, TB_GETBUTTON writes the TBBUTTON into the block and the record
        /// is copied back. Next, the TRAYDATA that dwData points to is copied. Finally,
        /// TB_GETBUTTONTEXTW writes the button text into the same block, which is read back. The
        /// block is freed and the process handle closed after the loop.
        /// </summary>
        private static unsafe TrayIconData[] getButtons() 
        {
            uint PROCESS_ALL_ACCESS = 0x1F0FFF;
            uint TB_GETBUTTONTEXTW = 0x44B;
            byte[] tbuffer = new byte[4096];
            TrayIconData[] DataToSend = new TrayIconData[1];
            uint pid = 0;
            NativeMethods.GetWindowThreadProcessId(_systray, out pid);
            IntPtr processHandle = NativeMethods.OpenProcess(PROCESS_ALL_ACCESS, false, pid);

            if (processHandle != IntPtr.Zero)
            {
                IntPtr pnt = NativeMethods.VirtualAllocEx(processHandle, IntPtr.Zero, new UIntPtr(4096), NativeMethods.MEM_COMMIT, NativeMethods.PAGE_READWRITE);
                int iTrayCount = TrayItemCount;
                DataToSend = new TrayIconData[iTrayCount];
                for (int i = 0; i < iTrayCount; i++)
                {
                    DataToSend[i] = new TrayIconData();
                    // fixed pins the struct field inside its heap object, so its address can be
                    // the destination for ReadProcessMemory. Exactly sizeof(TBBUTTON) bytes are
                    // copied, so the struct layout must match the toolbar's record.
                    fixed (TBBUTTON* buttInFix = &DataToSend[i].button)
                    {
                        IntPtr buttInMem = new IntPtr(buttInFix);
                        NativeMethods.SendMessage(_systray, NativeMethods.TB_GETBUTTON, new IntPtr(i), pnt);
                        IntPtr nBytesRead;
                        // If this read fails, nothing below runs for this button and Text keeps
                        // the single space set by the constructor.
                        if (NativeMethods.ReadProcessMemory(processHandle, pnt, buttInMem, new UIntPtr((uint)sizeof(TBBUTTON)), out nBytesRead))
                        {
                            fixed (TRAYDATA* inpTrayDat = &DataToSend[i].traydata)
                            {
                                IntPtr memPtr = new IntPtr(inpTrayDat);
                                // dwData holds an address inside the taskbar process. The record
                                // found there supplies the owner window, icon id, callback message
                                // and icon handle used by the click helpers and MakeIcon.
                                NativeMethods.ReadProcessMemory(processHandle, new IntPtr(DataToSend[i].button.dwData), memPtr, new UIntPtr((uint)sizeof(TRAYDATA)), out nBytesRead);
                            }
                            fixed (byte* p = tbuffer)
                            {
                                // This message takes the command id rather than the index, and it
                                // returns the length in characters, or -1 when there is no text.
                                // It also overwrites the TBBUTTON already copied out of the shared
                                // block.
                                int textLength = (int)NativeMethods.SendMessage(_systray, TB_GETBUTTONTEXTW, (IntPtr)DataToSend[i].button.idCommand, pnt);
                                
                                if (textLength != -1)
                                {
                                    IntPtr ptrToDraw = new IntPtr(p);
                                    // All 4096 bytes are copied back but only the first textLength
                                    // characters are converted; if either step fails, Text is left
                                    // empty.
                                    if (NativeMethods.ReadProcessMemory(processHandle, pnt, ptrToDraw, new UIntPtr(4096), out nBytesRead))
                                        DataToSend[i].Text = Marshal.PtrToStringAuto(ptrToDraw, textLength);
                                    else
                                        DataToSend[i].Text = "";
                                }
                                else
                                    DataToSend[i].Text = "";
                            }
                        }
                    }
                }

                // With MEM_RELEASE the size must be zero, and the whole block allocated before the
                // loop is freed.
                NativeMethods.VirtualFreeEx(processHandle, pnt, UIntPtr.Zero, NativeMethods.MEM_RELEASE);
                NativeMethods.CloseHandle(processHandle);

            }
            return DataToSend;
        }
        /// <summary>
        /// The clone is kept and the temporary wrapper disposed. The icon handle is destroyed
        /// afterward, so each TrayIconData supports only one call.
        /// </summary>
        public static Bitmap MakeIcon(TrayIconData ButtonData)
        {
            Bitmap bmp;
            using (Bitmap icon = Bitmap.FromHicon(ButtonData.traydata.hIcon))
                bmp = (Bitmap)icon.Clone();
            NativeMethods.DestroyIcon(ButtonData.traydata.hIcon);
            return bmp;
        }
        /// <summary>
        /// Posts the icon's callback message with wParam set to the icon id and lParam set to the
        /// mouse message, with a down message followed by an up message making one full click.
        /// PostMessage only queues, so the foreground change can happen before the owner handles
        /// the click.
        /// </summary>
        public static void LeftClickEvent(TrayIconData ButtonData)
        {
            NativeMethods.PostMessage(ButtonData.traydata.hwnd, ButtonData.traydata.uCallbackMessage, (int)ButtonData.traydata.uID, NativeMethods.WM_LBUTTONDOWN);
            NativeMethods.PostMessage(ButtonData.traydata.hwnd, ButtonData.traydata.uCallbackMessage, (int)ButtonData.traydata.uID, NativeMethods.WM_LBUTTONUP);
            NativeMethods.SetForegroundWindow(ButtonData.traydata.hwnd);
        }
        public static void RightClickEvent(TrayIconData ButtonData)
        {
            NativeMethods.PostMessage(ButtonData.traydata.hwnd, ButtonData.traydata.uCallbackMessage, (int)ButtonData.traydata.uID, NativeMethods.WM_RBUTTONDOWN);
            NativeMethods.PostMessage(ButtonData.traydata.hwnd, ButtonData.traydata.uCallbackMessage, (int)ButtonData.traydata.uID, NativeMethods.WM_RBUTTONUP);
            NativeMethods.SetForegroundWindow(ButtonData.traydata.hwnd);
        }
        /// <summary>
        /// Only a single WM_LBUTTONDBLCLK is posted, with no down or up messages around it.
        /// </summary>
        public static void DoubleLeftClickEvent(TrayIconData ButtonData)
        {
            NativeMethods.PostMessage(ButtonData.traydata.hwnd, ButtonData.traydata.uCallbackMessage, (int)ButtonData.traydata.uID, NativeMethods.WM_LBUTTONDBLCLK);
            NativeMethods.SetForegroundWindow(ButtonData.traydata.hwnd);
        }
        /// <summary>
        /// Unlike the icon helpers, the mouse message is posted straight to the clock window as the
        /// message itself, with wParam 0 and the same constant as lParam.
        /// </summary>
        public static void LeftClickClockEvent(IntPtr HClock)
        {
            NativeMethods.PostMessage(HClock, NativeMethods.WM_LBUTTONDOWN, 0, NativeMethods.WM_LBUTTONDOWN);
            NativeMethods.PostMessage(HClock, NativeMethods.WM_LBUTTONUP, 0, NativeMethods.WM_LBUTTONUP);
            NativeMethods.SetForegroundWindow(HClock);
        }
        public static void RightClickClockEvent(IntPtr HClock)
        {
            NativeMethods.PostMessage(HClock, NativeMethods.WM_RBUTTONDOWN, 0, NativeMethods.WM_RBUTTONDOWN);
            NativeMethods.PostMessage(HClock, NativeMethods.WM_RBUTTONUP, 0, NativeMethods.WM_RBUTTONUP);
            NativeMethods.SetForegroundWindow(HClock);
        }
        public static void DoubleLeftClickClockEvent(IntPtr HClock)
        {
            NativeMethods.PostMessage(HClock, NativeMethods.WM_LBUTTONDBLCLK, 0, NativeMethods.WM_LBUTTONDBLCLK);
            NativeMethods.SetForegroundWindow(HClock);
        }
        /// <summary>
        /// Returns the screen rectangle of the first top-level window whose class is TMainForm.
        /// </summary>
        public static RECT FARRWinPos()
        {
            IntPtr hwnd = NativeMethods.FindWindow("TMainForm", null);
            RECT r;
            NativeMethods.GetWindowRect(hwnd, out r);
            return r;

        }
            
    }
#region "Structures"

    /// <summary>
    /// GetWindowRect fills this in screen coordinates; Right and Bottom lie just outside the
    /// window, so the width is Right minus Left.
    /// </summary>
    public struct RECT
    {
        public int Left;        // x position of upper-left corner
        public int Top;         // y position of upper-left corner
        public int Right;       // x position of lower-right corner
        public int Bottom;      // y position of lower-right corner
    }

    /// <summary>
    /// The toolbar's button record as laid out in a 64-bit process; the six reserved bytes after
    /// fsStyle are the padding before dwData.
    /// </summary>
    public struct TBBUTTON
    {
        public int iBitmap;
        public int idCommand;
        public byte fsState;
        public byte fsStyle;
        public long dwData;
        public long iString;
    }

    /// <summary>
    /// Mirrors the record that getButtons reads byte-for-byte from the taskbar process. hwnd and
    /// hIcon are pointer-sized, so the layout follows this process's bitness, and the two private
    /// reserved fields only keep hIcon at the right offset.
    /// </summary>
    public struct TRAYDATA
    {
        public IntPtr hwnd;
        public uint uID;
        public uint uCallbackMessage;
        uint Reserved;
        uint Reserved2;
        public IntPtr hIcon;
    }

    /// <summary>
    /// Holds one toolbar button. The struct fields are public so getButtons can pin them with fixed
    /// and have ReadProcessMemory write into them directly.
    /// </summary>
    public class TrayIconData
    {

    #region "Variable Declarations"
       
        public TBBUTTON button;
        public TRAYDATA traydata;
        public string Text;
    #endregion

        public TrayIconData()
        {

                button = new TBBUTTON();
                traydata = new TRAYDATA();
                Text = " ";

        }
    } 
#endregion

}
