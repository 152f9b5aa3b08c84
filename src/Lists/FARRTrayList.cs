/*
 * Builds the result list for the ^tray keyword. Every count request empties the temp folder, drops
 * the previous items and re-enumerates the tray. It then adds one action per button whose state
 * lacks the hidden bit, plus one for the clock, and returns the new count.
 */
using System.IO;
using FARRPlugin;

namespace FARRTunes.Lists
{
    class FARRTrayList : ActionsList
    {
        static string m_TempPath = null;
        TrayIconData[] buttonData = null;
        public FARRTrayList(FARRCSharpSDK.FARRCSharpPluginBase pluginBase) : base(pluginBase, "^tray")
        {

            // The Temp folder sits next to the plugin assembly, and CreateDirectory does nothing
            // if it already exists.
            m_TempPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Temp");
            Directory.CreateDirectory(m_TempPath);

        }

        public override int GetActionsCount(string KeyKeywords)
        {

            // delete all temp files
            string[] files = Directory.GetFiles(m_TempPath);
            // Old icon files are removed before the new actions write theirs, so the folder holds
            // only icons for the current list.
            foreach (string file in files)
                File.Delete(file);

            ClearTemporaryItems();

            EnumTray.GetTrayData(out buttonData);

            if (buttonData != null)
            {
                foreach (TrayIconData ButtonData in buttonData)
                {
                    // Buttons whose state has the hidden bit (8) set are skipped; these are hidden
                    // icons.
                    if ((ButtonData.button.fsState & 8) == 0)
                        Add(new Actions.FARRTrayAction(ButtonData, m_TempPath));
                }
                Add(new Actions.FARRTrayClockAction(EnumTray.GetTrayClock()));
                // More than nine entries turns on the host's show-all mode; for example, nine
                // visible icons plus the clock makes ten.
                if (this.Count > 9) PluginBase.ExecuteFARRCommand("setshowallmode", "");

                return Count;
            }
            return 0;

        }

        

    }


}
