/*
 * Tests RegistryHelper.GetDefaultApplication against keys written under HKEY_CLASSES_ROOT. Each
 * instance uses a random name, so runs do not collide. Register links the extension key to a
 * ProgID and gives that ProgID a Shell\Open\Command. Dispose removes both trees and does not throw
 * when they are missing.
 */
using System;
using Microsoft.Win32;
using RainbowLibraryCE.Misc;
using Xunit;

public class RegistryHelperTests : IDisposable
{
    private readonly string _strName = "rbtest" + Guid.NewGuid().ToString("N");

    private void Register(string strCommand)
    {
        Registry.ClassesRoot.CreateSubKey("." + _strName).SetValue("", _strName + ".File");
        Registry.ClassesRoot.CreateSubKey(_strName + ".File\\Shell\\Open\\Command").SetValue("", strCommand);
    }

    public void Dispose()
    {
        Registry.ClassesRoot.DeleteSubKeyTree("." + _strName, false);
        Registry.ClassesRoot.DeleteSubKeyTree(_strName + ".File", false);
    }

    [Theory]
    [InlineData(".", "viewer.exe %1")]
    [InlineData("", "viewer.exe %1")]
    [InlineData(".", "\"viewer.exe\" \"%1\"")]
    [InlineData(".", "\"viewer.exe\" /view \"%1\"")]
    public void GetDefaultApplicationReturnsTheOpenCommand(string strDot, string strCommand)
    {
        Register(strCommand);
        // The extension may have a leading dot or not, and the command may be bare, quoted, or
        // followed by a switch; only the program name comes back, without quotes or arguments.
        Assert.Equal("viewer.exe", RegistryHelper.GetDefaultApplication(strDot + _strName));
    }

    [Fact]
    public void GetDefaultApplicationReturnsEmptyForAnUnregisteredExtension()
    {
        Assert.Equal("", RegistryHelper.GetDefaultApplication("." + _strName));
        Registry.ClassesRoot.CreateSubKey("." + _strName).SetValue("Content Type", "text/plain");
        // An extension key that exists but has no default value also gives an empty string.
        Assert.Equal("", RegistryHelper.GetDefaultApplication("." + _strName));
    }
}
