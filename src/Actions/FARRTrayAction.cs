/*
 * Turns one enumerated tray icon into a result item. At construction it scales the icon image to
 * 32x32, writes it to a file in the temp folder and sets that file as the item's icon. It reports
 * the icon's tooltip text as both the caption and the path, under a fixed group name. On execution
 * it shows a context menu at the mouse position, and each of the three entries replays a left,
 * right or double-left click to the icon's owner through EnumTray. The TrayIconData given at
 * construction is kept for the item's lifetime, so every click uses the window handle and callback
 * message captured when the tray was enumerated.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace FARRTunes.Actions
{
    class FARRTrayAction : FARRPlugin.ActionItem
    {
        // the tray does not have a shortcut - leave blank
        const string m_Shortcut = "";
        string m_TempPath = null;

        private TrayIconData trayData;

        public FARRTrayAction(TrayIconData trayData, string tempPath)
            : base(m_Shortcut, "")
        {

            this.trayData = trayData;
            // This must be set before the next line runs, because GetTrayIcon builds its output
            // path from m_TempPath and Path.Combine throws on a null folder.
            m_TempPath = tempPath;
            IconFilename = GetTrayIcon();

        }

        protected override void GetDataRaw(ref string Group, ref string PathItem)
        {

            Group = "System Tray Application";
            PathItem = trayData.Text;

        }


        /// <summary>
        /// The launcher window stays open, and the menu appears wherever the mouse is when the item
        /// is executed.
        /// </summary>
        public override void Execute(ref bool HideOnExecute)
        {
            //Create the "buttons" i.e. a context menu
            EventHandler leftclk = new EventHandler(LeftClickEvent);
            EventHandler rightclk = new EventHandler(RightClickEvent);
            EventHandler dblleftclk = new EventHandler(DoubleLeftClickEvent);
            // Create a context menu.
            ContextMenuStrip CM = new ContextMenuStrip();
                CM.Items.AddRange(new ToolStripItem[] {
                    new ToolStripMenuItem("&Left Click",null,leftclk,"Left Click"),
                    new ToolStripMenuItem("&Right Click",null,rightclk,"Right Click"),
                    new ToolStripMenuItem("&Double Left Click",null,dblleftclk,"Double Left Click")});
                CM.Show(Cursor.Position.X, Cursor.Position.Y);
                // Once closed, the menu is disposed after the click has been handled.
                CM.Closed += delegate { CM.BeginInvoke(new MethodInvoker(CM.Dispose)); };
                HideOnExecute = false;
        }


        /// <summary>
        /// Each handler ignores sender and args and passes on only the stored trayData, so which
        /// menu entry was chosen decides which message pair gets posted.
        /// </summary>
        private void LeftClickEvent(object sender, EventArgs e)
        {
            EnumTray.LeftClickEvent(trayData);
        }
        private void RightClickEvent(object sender, EventArgs e)
        {
            EnumTray.RightClickEvent(trayData);
        }
        private void DoubleLeftClickEvent(object sender, EventArgs e)
        {
            EnumTray.DoubleLeftClickEvent(trayData);
        }

        /// <summary>
        /// This is the tooltip text read from the toolbar button; it is empty when reading that
        /// text failed.
        /// </summary>
        public override string CaptionRaw
        {
            get
            {
                return trayData.Text;
            }
        }

        /// <summary>
        /// Writes a 32x32 copy of the icon into the temp folder under a random name. The data is in
        /// BMP format even though the name ends in ".ico".
        /// </summary>
        private string GetTrayIcon()
        {
            string fileName = Path.Combine(m_TempPath, Path.GetRandomFileName());
            string iconFileName = fileName + ".ico";

            Bitmap TrayIcon;
            // MakeIcon hands back a new bitmap, which the using block disposes once the resized
            // copy exists.
            using (Bitmap Original = EnumTray.MakeIcon(trayData))
                TrayIcon = ResizeBitmap(Original, 32, 32);

            // The resized copy is owned here, so it is disposed right after being written to disk.
            TrayIcon.Save(iconFileName, ImageFormat.Bmp);
            TrayIcon.Dispose();
            return iconFileName;
        }
        private static void DeleteFile(string FileName)
        {
            if (File.Exists(FileName)) 
            {
                File.Delete(FileName);
            }
        }
        /// <summary>
        /// Stretches the whole source into a new nWidth by nHeight bitmap, so a 16x16 icon fills
        /// all of the 32x32 result. The caller owns the returned bitmap and must dispose it.
        /// </summary>
        private Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
    {
    Bitmap result = new Bitmap(nWidth, nHeight);
    using (Graphics g = Graphics.FromImage(result))
       g.DrawImage(b, 0, 0, nWidth, nHeight);

         return result;
}
        

        


    }
}
