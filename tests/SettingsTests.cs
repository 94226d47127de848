/*
 * Tests CAppSettingsManager's XML save and load through the minimal TestSettings subclass. Each
 * instance works on its own random .xml file in the temp path, which Dispose deletes. The tests
 * check the written document directly, the round trip of a stored object, and how loading fails on
 * bad input.
 */
using System;
using System.IO;
using System.Xml;
using RainbowLibraryCE.Misc;
using Xunit;

public class TestSettings : CAppSettingsBase
{
    public string Name;

    public override void UpgradeSettings()
    {
    }
}

public class SettingsTests : IDisposable
{
    private readonly string _strFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

    public void Dispose()
    {
        File.Delete(_strFileName);
    }

    [Fact]
    public void SaveSettingsWritesXmlToTheManagersFile()
    {
        TestSettings objSettings = new TestSettings();
        objSettings.SetDefaultSettings();
        objSettings.Name = "device";
        new CAppSettingsManager<TestSettings>(_strFileName).SaveSettings(objSettings);

        XmlDocument doc = new XmlDocument();
        doc.Load(_strFileName);
        Assert.Equal("TestSettings", doc.DocumentElement.Name);
        Assert.Equal("device", doc.DocumentElement["Name"].InnerText);
        // The root element is named after the class, each field becomes a child element, and the
        // Version set by SetDefaultSettings is written as 10000.
        Assert.Equal("10000", doc.DocumentElement["Version"].InnerText);
    }

    [Fact]
    public void LoadSettingsReturnsTheObjectAsStored()
    {
        CAppSettingsManager<TestSettings> manager = new CAppSettingsManager<TestSettings>(_strFileName);
        // This overload takes an explicit path, and SetDefaultSettings is skipped on purpose, so
        // Version 5 shows that loading returns the stored value without changing it.
        manager.SaveSettings(_strFileName, new TestSettings { Name = "old", Version = 5 });

        TestSettings objSettings = manager.LoadSettings();
        Assert.Equal("old", objSettings.Name);
        Assert.Equal(5, objSettings.Version);
    }

    [Fact]
    public void LoadSettingsThrowsForAMissingFile()
    {
        // A missing file raises FileNotFoundException instead of producing default settings.
        Assert.Throws<FileNotFoundException>(() => new CAppSettingsManager<TestSettings>().LoadSettings(_strFileName));
    }

    [Fact]
    public void LoadSettingsRefusesADocumentWithADtd()
    {
        // The internal DTD declares an entity that is used in Name, so a successful load would
        // place "dtd" there.
        File.WriteAllText(_strFileName, "<?xml version=\"1.0\"?><!DOCTYPE TestSettings [<!ENTITY n \"dtd\">]><TestSettings><Name>&n;</Name></TestSettings>");
        Exception ex = Assert.ThrowsAny<Exception>(() => new CAppSettingsManager<TestSettings>().LoadSettings(_strFileName));
        // The XmlException may come wrapped in another exception, so the inner one is checked when
        // it exists.
        Assert.IsType<XmlException>(ex.InnerException ?? ex);
    }
}
