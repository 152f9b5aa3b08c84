using System.IO;
using FARRCSharpSDK;
using FARRTunes;
using Xunit;

public class PluginTests
{
    readonly FARRTray plugin = new FARRTray();
    static readonly string temp = Path.Combine(Path.GetDirectoryName(typeof(FARRTray).Assembly.Location), "Temp");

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
        string kept = Path.Combine(temp, "kept");
        File.WriteAllText(kept, "");
        Assert.Empty(plugin.Query("notepad"));
        Assert.True(File.Exists(kept));
    }
}
