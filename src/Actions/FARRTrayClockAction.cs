/*
 * Adds a single fixed result for the taskbar clock, holding the clock window handle found by
 * EnumTray.GetTrayClock. Its caption shows the current local time and is rebuilt every time it is
 * read, while executing the item only keeps the launcher window open.
 */
using System;
using System.Drawing.Imaging;

namespace FARRTunes.Actions
{
    class FARRTrayClockAction : FARRPlugin.ActionItem
    {

        // the tray does not have a shortcut - leave blank
        const string m_Shortcut = "";
        IntPtr HClock;

        public FARRTrayClockAction(IntPtr HClock) : base(m_Shortcut, "")
        {
            this.HClock = HClock;
        }

        protected override void GetDataRaw(ref string Group, ref string PathItem)
        {
            Group = "System Tray Application";
            PathItem = "System Tray Clock";

        }

        public override void Execute(ref bool HideOnExecute)
        {
            HideOnExecute = false;

        }

        private void LeftClickClockEvent(object sender, EventArgs e)
        {
            EnumTray.LeftClickClockEvent(this.HClock);
        }
        private void RightClickClockEvent(object sender, EventArgs e)
        {
            EnumTray.RightClickClockEvent(this.HClock);
        }
        private void DoubleLeftClickClockEvent(object sender, EventArgs e)
        {
            EnumTray.DoubleLeftClickClockEvent(this.HClock);
        }

        public override string CaptionRaw
        {
            get
            {
                // DateTime.Now is formatted with the current culture's default pattern, so the
                // caption differs on every read.
                return "Clock: " + DateTime.Now;
            }
        }


    }
}
