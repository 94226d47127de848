using System;
using System.Threading;
using RainbowLibraryCE.Misc;

/// <summary>
/// The caller's own settings, saved and loaded by CAppSettingsManager.
/// </summary>
public class ExampleSettings : CAppSettingsBase
{
    public string Name;

    public override void UpgradeSettings()
    {
    }
}

/// <summary>
/// Calls each job of the library once and prints what it returned.
/// Usage: Example.exe settings-file extension program [arguments...] url
/// </summary>
public static class Example
{
    public static int Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.WriteLine("usage: Example.exe settings-file extension program [arguments...] url");
            return 1;
        }
        string strFileName = args[0];
        string strProgram = args[2];
        string strParams = string.Join(" ", args, 3, args.Length - 4);
        string strUrl = args[args.Length - 1];

        ExampleSettings objSettings = new ExampleSettings();
        objSettings.SetDefaultSettings();
        objSettings.Name = strProgram;
        CAppSettingsManager<ExampleSettings> manager = new CAppSettingsManager<ExampleSettings>(strFileName);
        manager.SaveSettings(objSettings);
        Console.WriteLine("SaveSettings: wrote " + strFileName);
        ExampleSettings objLoaded = manager.LoadSettings();
        Console.WriteLine("LoadSettings: Version " + objLoaded.Version + ", Name " + objLoaded.Name);

        Console.WriteLine("GetDefaultApplication(" + args[1] + "): \"" + RegistryHelper.GetDefaultApplication(args[1]) + "\"");

        // Each line is printed before the start, because the started program writes to the same
        // terminal; a program that cannot be started throws "Could not launch <path>".
        Console.WriteLine("LaunchExec: starting " + strProgram + " " + strParams);
        ProcessHelp.LaunchExec(strProgram, strParams);
        Console.WriteLine("LaunchIE: starting iexplore.exe " + strUrl);
        ProcessHelp.LaunchIE(strUrl);

        PowerManager.DisableSuspend();
        Thread.Sleep(1000);
        Console.WriteLine("DisableSuspend: SuspendedRequestNumber " + PowerManager.SuspendedRequestNumber);
        PowerManager.EnableSuspend();
        Console.WriteLine("EnableSuspend: SuspendedRequestNumber " + PowerManager.SuspendedRequestNumber);
        return 0;
    }
}
