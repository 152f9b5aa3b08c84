/*
 * Registers the plugin with its host. The base class receives the list type FARRTrayList, which
 * supplies the results. SetGeneralInfoParameters fills the descriptive fields, taking the version
 * and both links from GetValueFromDCUpdate instead of fixed strings.
 */
using FARRCSharpSDK;
using FARRPlugin;

using FARRTunes.Lists;

namespace FARRTunes
{
    public class FARRTray : FARRCSharpPluginBase
    {
        #region Static initialization

        public FARRTray()
            : base(typeof(FARRTrayList))
        {
            
        }

        #endregion

        #region Setting default info parameters

        protected override void SetGeneralInfoParameters(ref string displayName, ref string versionString, ref string releaseDateString,
       ref string author, ref string homepageURL, ref string updateURL, ref string shortDescription,
       ref string longDescription, ref string advConfigString, ref string readMeString, ref string iconFilename)
        {

            displayName = "FARRTray plugin";
            // GetValueFromDCUpdate returns object, hence the casts. A null passes through
            // unchanged, but a non-string value would throw InvalidCastException here.
            versionString = (string)GetValueFromDCUpdate(EDCUpdateValues.dcuvVersion);
            releaseDateString = "Jan 2009";
            author = "Jordan Sample (C# SDK framework by Casey Example)";
            homepageURL = (string)GetValueFromDCUpdate(EDCUpdateValues.dcuvLinkToInfoPage);
            updateURL = (string)GetValueFromDCUpdate(EDCUpdateValues.dcuvLinkToFile);
            shortDescription = "Access System Tray Apps using FARR";
            longDescription = "For thanks and credits see:\nhttp://www.donationcoder.com/Forums/bb/index.php?topic=16635.0";
            iconFilename = "farrtunes.ico";

        }

        #endregion

    }
}
