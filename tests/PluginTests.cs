/*
 * Tests FARRTray through its Query results and through EnumTray's static calls. Each test writes a
 * tray description with Tray. It then checks the result captions and data, the icon files written
 * to Temp, the launcher commands collected from FARRCommand, and the window calls recorded line by
 * line in the log file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FARRCSharpSDK;
using FARRPlugin;
using FARRTunes;
using Xunit;

// The tray comes from the user32 stand-in (stubs/win32), which reads the file in WIN32_TRAY and
// writes the messages it is posted to the file in WIN32_LOG.
public class PluginTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own plug-in and its own
    /// command list.
    /// </summary>
    readonly FARRTray plugin = new FARRTray();
    readonly List<string> commands = new List<string>();
    /// <summary>
    /// This folder sits beside the plug-in assembly. Result icons are written here, and an answered
    /// tray query empties it.
    /// </summary>
    static readonly string temp = Path.Combine(Path.GetDirectoryName(typeof(FARRTray).Assembly.Location), "Temp");
    /// <summary>
    /// One log serves the whole class; the constructor truncates it, so each test reads only its
    /// own calls.
    /// </summary>
    static readonly string log = Path.GetTempFileName();

    public PluginTests()
    {
        // Only command names are kept; their parameters are dropped.
        plugin.FARRCommand += (command, parameter) => commands.Add(command);
        File.WriteAllText(log, "");
        Environment.SetEnvironmentVariable("WIN32_LOG", log);
    }

    /// <summary>
    /// Each line describes one tray entry. The variable is process-wide, which holds because xUnit
    /// runs one class's tests one after another.
    /// </summary>
    static void Tray(params string[] lines)
    {
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, lines);
        Environment.SetEnvironmentVariable("WIN32_TRAY", file);
    }

    [Fact]
    public void GeneralInfoReadsVersionAndLinksFromTheDataFile()
    {
        GeneralInfo info = plugin.GetGeneralInfo();
        Assert.Equal("FARRTray plugin", info.DisplayName);
        Assert.Equal("1.0.0", info.VersionString);
        Assert.Equal("http://www.donationcoder.com/Forums/bb/index.php?topic=16635.0", info.HomepageURL);
        Assert.Equal(info.HomepageURL, info.UpdateURL);
        Assert.Equal("farrtunes.ico", info.IconFilename);
    }

    [Fact]
    public void QueryThatIsNotForTheTrayIsNotAnswered()
    {
        // A file left in Temp survives a query that is not for the tray, which shows Temp is
        // emptied only when the query is answered.
        string kept = Path.Combine(temp, "kept");
        File.WriteAllText(kept, "");
        Assert.Empty(plugin.Query("notepad"));
        Assert.True(File.Exists(kept));
    }

    [Fact]
    public void TrayQueryListsTheVisibleIconsAndEmptiesTemp()
    {
        // Fields, as the click test traces them: owner window, icon id, callback message, state,
        // icon colour, tooltip. State 8 keeps "Hidden" out, and the entry without a tooltip gives
        // an empty caption.
        Tray("0x100 1 0x8001 0 ff0000 Volume", "0x200 2 0x8002 8 00ff00 Hidden", "0x300 3 0x8003 4 0000ff");
        string stale = Path.Combine(temp, "stale");
        File.WriteAllText(stale, "");
        List<ActionItem> results = plugin.Query("tray");
        // Only the first two results are taken, because the clock result follows the icons.
        Assert.Equal(new[] { "Volume", "" }, results.Take(2).Select(r => r.CaptionRaw));
        string group, path;
        results[0].GetData(out group, out path);
        Assert.Equal("System Tray Application", group);
        Assert.Equal("Volume", path);
        Assert.False(File.Exists(stale));
        // Two icons plus the clock make three results, too few for a show-all request.
        Assert.Empty(commands);
    }

    [Fact]
    public void MoreThanNineResultsAskTheLauncherToShowAll()
    {
        // Ten icons plus the clock make eleven results, and exactly one setshowallmode command is
        // expected.
        Tray(Enumerable.Range(1, 10).Select(i => "0x100 " + i + " 0x8001 0 ff0000 Icon " + i).ToArray());
        plugin.Query("tray");
        Assert.Equal(new[] { "setshowallmode" }, commands);
    }

    [Fact]
    public void ExecutingATrayResultKeepsTheLauncherOpen()
    {
        Tray("0x100 1 0x8001 0 ff0000 Volume");
        bool hide = true;
        plugin.Query("tray")[0].Execute(ref hide);
        // Execute clears the flag, so the launcher stays open after the click.
        Assert.False(hide);
    }

    [Fact]
    public void ClicksPostTheCallbackMessageToTheIconsOwner()
    {
        Tray("0x100 5 0x8001 0 ff0000 Volume");
        TrayIconData[] icons;
        EnumTray.GetTrayData(out icons);
        EnumTray.LeftClickEvent(icons[0]);
        EnumTray.RightClickEvent(icons[0]);
        EnumTray.DoubleLeftClickEvent(icons[0]);
        // The callback 0x8001 is posted to owner 0x100, with icon id 5 as wParam and the mouse
        // message as lParam. Left gives 201 then 202, right gives 204 then 205, and double gives
        // 203 alone, each followed by SetForegroundWindow.
        string[] posted = { "PostMessage 0x100 0x8001 0x5 0x", "SetForegroundWindow 0x100" };
        Assert.Equal(new[] { posted[0] + "201", posted[0] + "202", posted[1], posted[0] + "204", posted[0] + "205", posted[1], posted[0] + "203", posted[1] },
            File.ReadAllLines(log));
    }

    [Fact]
    public void ClockClicksGoStraightToTheGivenWindow()
    {
        // No tray is set up: clock clicks use only the handle given, with wParam 0 and the mouse
        // message repeated as lParam.
        EnumTray.LeftClickClockEvent((IntPtr)0x77);
        EnumTray.RightClickClockEvent((IntPtr)0x77);
        EnumTray.DoubleLeftClickClockEvent((IntPtr)0x77);
        Assert.Equal(new[] { "PostMessage 0x77 0x201 0x0 0x201", "PostMessage 0x77 0x202 0x0 0x202", "SetForegroundWindow 0x77",
            "PostMessage 0x77 0x204 0x0 0x204", "PostMessage 0x77 0x205 0x0 0x205", "SetForegroundWindow 0x77",
            "PostMessage 0x77 0x203 0x0 0x203", "SetForegroundWindow 0x77" }, File.ReadAllLines(log));
    }

    [Fact]
    public void LauncherWindowPositionComesFromTheDesktop()
    {
        // A TMainForm line gives the launcher window's left, top, right and bottom.
        Tray("TMainForm 10 20 300 400");
        RECT r = EnumTray.FARRWinPos();
        Assert.Equal(new[] { 10, 20, 300, 400 }, new[] { r.Left, r.Top, r.Right, r.Bottom });
    }

    [Fact]
    public void ClockResultFollowsTheTrayIcons()
    {
        Tray("0x100 1 0x8001 0 ff0000 Volume");
        List<ActionItem> results = plugin.Query("tray");
        // One icon plus the clock makes two results.
        Assert.Equal(2, results.Count);
        Assert.StartsWith("Clock: ", results[1].CaptionRaw);
        Assert.NotEqual(IntPtr.Zero, EnumTray.GetTrayClock());
        bool hide = true;
        results[1].Execute(ref hide);
        Assert.False(hide);
    }

    [Fact]
    public void EachTrayResultHasItsIconInTemp()
    {
        Tray("0x100 1 0x8001 0 ff0000 Volume", "0x200 2 0x8002 0 0000ff Network");
        List<ActionItem> results = plugin.Query("tray");
        // Expected centre colours match the colour fields ff0000 and 0000ff of the two tray lines.
        Color[] colours = { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 0, 255) };
        for (int i = 0; i < colours.Length; i++)
        {
            Assert.Equal(temp, Path.GetDirectoryName(results[i].IconFilename));
            using (Bitmap icon = new Bitmap(results[i].IconFilename))
            {
                // Each icon file is 32 by 32, and pixel (16, 16) is its centre.
                Assert.Equal(new Size(32, 32), icon.Size);
                Assert.Equal(colours[i].ToArgb(), icon.GetPixel(16, 16).ToArgb());
            }
        }
    }
}
