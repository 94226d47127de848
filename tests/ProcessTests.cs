/*
 * Tests ProcessHelp's program launching and PowerManager's suspend request count. Each test
 * instance gets a fresh directory under the temp path, which the constructor creates and Dispose
 * deletes with its contents. Launched programs run on their own, so the tests poll for the files
 * those programs write rather than waiting on a process. The tests call touch, chmod and a /bin/sh
 * script, so they need a Unix-like system.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using RainbowLibraryCE.Misc;
using Xunit;

public class ProcessTests : IDisposable
{
    private readonly string _strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public ProcessTests()
    {
        Directory.CreateDirectory(_strDir);
    }

    public void Dispose()
    {
        Directory.Delete(_strDir, true);
    }

    /// <summary>
    /// Returns true at once if the file is already there; otherwise it checks up to 100 times, 100
    /// ms apart, for about ten seconds in all.
    /// </summary>
    private static bool WaitFor(string strPath)
    {
        for (int i = 0; i < 100 && !File.Exists(strPath); i++)
            Thread.Sleep(100);
        return File.Exists(strPath);
    }

    [Fact]
    public void LaunchExecRunsTheProgramWithItsArguments()
    {
        string strA = Path.Combine(_strDir, "a"), strB = Path.Combine(_strDir, "b");
        // Both paths go in as one space-separated string, so finding both files shows touch
        // received two separate arguments.
        ProcessHelp.LaunchExec("touch", strA + " " + strB);
        Assert.True(WaitFor(strA));
        Assert.True(WaitFor(strB));
    }

    [Fact]
    public void AProgramThatDoesNotExistCannotBeLaunched()
    {
        string strMissing = Path.Combine(_strDir, "missing");
        // The call with no arguments and the call with arguments fail the same way: a plain
        // Exception whose message is "Could not launch " plus the path.
        Assert.Equal("Could not launch " + strMissing, Assert.Throws<Exception>(() => ProcessHelp.LaunchExec(strMissing)).Message);
        Assert.Equal("Could not launch " + strMissing, Assert.Throws<Exception>(() => ProcessHelp.LaunchExec(strMissing, "x")).Message);
    }

    [Fact]
    public void LaunchIEGivesTheUrlToTheBrowserOnPath()
    {
        string strBrowser = Path.Combine(_strDir, "iexplore.exe"), strGot = Path.Combine(_strDir, "url");
        // The script writes to a .tmp file and then moves it into place, so WaitFor cannot see a
        // half-written url file.
        File.WriteAllText(strBrowser, "#!/bin/sh\nprintf '%s' \"$*\" > \"$0.tmp\" && mv \"$0.tmp\" " + strGot + "\n");
        Process.Start("chmod", "+x " + strBrowser).WaitForExit();
        string strPath = Environment.GetEnvironmentVariable("PATH");
        // The temp directory goes first on PATH, so this script is found before any other
        // iexplore.exe; PATH belongs to the whole process, which is why finally restores it.
        Environment.SetEnvironmentVariable("PATH", _strDir + ":" + strPath);
        try
        {
            ProcessHelp.LaunchIE("http://localhost/page");
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", strPath);
        }
        Assert.True(WaitFor(strGot));
        Assert.Equal("http://localhost/page", File.ReadAllText(strGot));
    }

    [Fact]
    public void NestedSuspendRequestsAreCountedAndOneEnableEndsThem()
    {
        object objThrown = null;
        UnhandledExceptionEventHandler objHandler = (sender, e) => objThrown = e.ExceptionObject;
        AppDomain.CurrentDomain.UnhandledException += objHandler;
        PowerManager.DisableSuspend();
        PowerManager.DisableSuspend();
        // Each DisableSuspend adds one to the count.
        Assert.Equal(2, PowerManager.SuspendedRequestNumber);
        // Gives the background thread time to call SystemIdleTimerReset; a failed call is an unhandled exception.
        Thread.Sleep(500);
        PowerManager.EnableSuspend();
        AppDomain.CurrentDomain.UnhandledException -= objHandler;
        // A single EnableSuspend takes the count from 2 straight to 0, not to 1.
        Assert.Equal(0, PowerManager.SuspendedRequestNumber);
        Assert.Null(objThrown);
    }
}
