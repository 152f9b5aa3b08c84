// Stand-in for the launcher's C# SDK framework, which is not here: written from the plug-in's calls,
// with what the launcher side needs to drive a plug-in (Query, GetGeneralInfo, GetData, FARRCommand).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using FARRPlugin;

namespace FARRCSharpSDK
{
    public enum EDCUpdateValues { dcuvVersion, dcuvLinkToInfoPage, dcuvLinkToFile }

    public class GeneralInfo
    {
        public string DisplayName, VersionString, ReleaseDateString, Author, HomepageURL, UpdateURL,
            ShortDescription, LongDescription, AdvConfigString, ReadMeString, IconFilename;
    }

    public abstract class FARRCSharpPluginBase
    {
        readonly ActionsList list;

        /// <summary>Raised for each command that the plug-in sends to the launcher.</summary>
        public event Action<string, string> FARRCommand;

        protected FARRCSharpPluginBase(Type listType)
        {
            list = (ActionsList)Activator.CreateInstance(listType, this);
        }

        protected virtual void SetGeneralInfoParameters(ref string displayName, ref string versionString, ref string releaseDateString,
            ref string author, ref string homepageURL, ref string updateURL, ref string shortDescription,
            ref string longDescription, ref string advConfigString, ref string readMeString, ref string iconFilename)
        {
        }

        public GeneralInfo GetGeneralInfo()
        {
            GeneralInfo i = new GeneralInfo();
            SetGeneralInfoParameters(ref i.DisplayName, ref i.VersionString, ref i.ReleaseDateString, ref i.Author, ref i.HomepageURL,
                ref i.UpdateURL, ref i.ShortDescription, ref i.LongDescription, ref i.AdvConfigString, ref i.ReadMeString, ref i.IconFilename);
            return i;
        }

        /// <summary>
        /// Reads the plug-in's update data file, beside its assembly with the extension .dcupdate:
        /// lines of Name=value, the name being the value's without "dcuv".
        /// </summary>
        protected object GetValueFromDCUpdate(EDCUpdateValues value)
        {
            string name = value.ToString().Substring(4) + "=";
            foreach (string line in File.ReadAllLines(Path.ChangeExtension(GetType().Assembly.Location, ".dcupdate")))
                if (line.StartsWith(name))
                    return line.Substring(name.Length);
            return null;
        }

        public void ExecuteFARRCommand(string command, string parameter)
        {
            FARRCommand?.Invoke(command, parameter);
        }

        /// <summary>The results for a query, if the list's regular expression matches it.</summary>
        public List<ActionItem> Query(string query)
        {
            if (!list.regex.IsMatch(query))
                return new List<ActionItem>();
            int count = list.GetActionsCount(query);
            return list.items.GetRange(0, count);
        }
    }
}

namespace FARRPlugin
{
    public abstract class ActionsList
    {
        internal readonly Regex regex;
        internal readonly List<ActionItem> items = new List<ActionItem>();

        protected ActionsList(FARRCSharpSDK.FARRCSharpPluginBase pluginBase, string regex)
        {
            PluginBase = pluginBase;
            this.regex = new Regex(regex, RegexOptions.IgnoreCase);
        }

        public FARRCSharpSDK.FARRCSharpPluginBase PluginBase { get; }

        public int Count { get { return items.Count; } }

        public abstract int GetActionsCount(string KeyKeywords);

        public void Add(ActionItem item)
        {
            items.Add(item);
        }

        public void ClearTemporaryItems()
        {
            items.Clear();
        }
    }

    public abstract class ActionItem
    {
        readonly string caption;

        /// <summary>The shortcut is not used by the launcher side here.</summary>
        protected ActionItem(string shortcut, string caption)
        {
            this.caption = caption;
        }

        /// <summary>The file of the result's icon, if it has one.</summary>
        public string IconFilename { get; protected set; }

        public virtual string CaptionRaw { get { return caption; } }

        protected virtual void GetDataRaw(ref string Group, ref string PathItem)
        {
        }

        public void GetData(out string group, out string path)
        {
            group = path = "";
            GetDataRaw(ref group, ref path);
        }

        /// <summary>The launcher hides itself after the call unless HideOnExecute is set false.</summary>
        public virtual void Execute(ref bool HideOnExecute)
        {
        }
    }
}
