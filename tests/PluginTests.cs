/*
 * Checks that GX3Plugin registers its display driver with the host's hardware registry on
 * Initialize and removes it on Unload, fetching the registry through ServiceManager. It also
 * checks that the plug-in has no settings and no config panel, and reports a 240x64 display at
 * four frames a second.
 */
using System.Xml;
using GX3;
using LcdStudio.Base;
using LcdStudio.Core.Services;
using Xunit;

public class PluginTests
{
    [Fact]
    public void InitializeRegistersTheDriverAndUnloadRemovesIt()
    {
        HardwareRegistry registry = new HardwareRegistry();
        ServiceManager.AddService(typeof(IHardwareRegistry), registry);
        GX3Plugin plugin = new GX3Plugin();

        plugin.Initialize(null);
        Assert.Equal("GarleVio GX Series 3.0 Driver", registry.Drivers[typeof(GXDriver)]);

        plugin.Unload(null);
        Assert.Empty(registry.Drivers);
    }

    [Fact]
    public void UnloadToleratesNoRegistry()
    {
        // With no registry behind the service, Unload must return without throwing; the test has
        // no assertion.
        ServiceManager.AddService(typeof(IHardwareRegistry), null);
        new GX3Plugin().Unload(null);
    }

    [Fact]
    public void SettingsAreNoneAndSerializable()
    {
        GX3Plugin plugin = new GX3Plugin();
        XmlNode node = new XmlDocument().CreateElement("settings");
        plugin.SerializeSettings(node);
        // Nothing is written into the settings node.
        Assert.False(node.HasChildNodes);
        Assert.Null(plugin.ConfigPanel);
        Assert.True(plugin.Serializable);
    }

    [Fact]
    public void DisplayIs240By64AtFourFramesASecond()
    {
        GXDriver driver = new GXDriver();
        Assert.Equal(240, driver.Width);
        Assert.Equal(64, driver.Height);
        Assert.Equal(Fps.Fps_4, driver.DefaultFPS);
    }
}
