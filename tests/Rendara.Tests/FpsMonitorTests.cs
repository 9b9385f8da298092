using System.Globalization;
using System.IO;
using System.Reflection;
using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

public class FpsMonitorTests
{
    // PresentMon 2.x with --v1_metrics, as fpsmon.ps1 passes it through: lower-case "ms..." columns.
    const string Header = "Application,ProcessID,SwapChainAddress,Runtime,SyncInterval,PresentFlags,AllowsTearing,PresentMode," +
        "WasBatched,DwmNotified,Dropped,TimeInSeconds,msInPresentAPI,msBetweenPresents,msUntilRenderComplete,msUntilDisplayed,msBetweenDisplayChange";

    // FpsMonitor starts fpsmon.ps1 through Windows PowerShell; here a fake of it prints PresentMon's stream
    // (frames.csv), then stays as long as the file linger says.
    static readonly string Dir = FakePowerShell();

    /// <summary>
    /// Built once for the class, because Dir is static; each test only rewrites frames.csv and
    /// linger.
    /// </summary>
    static string FakePowerShell()
    {
        var dir = Directory.CreateTempSubdirectory("rendara-fps").FullName;
        // On Unix the backslashes are part of one file name, so the file is written straight into
        // dir with no folders to create.
        var powershell = Path.Combine(dir, @"WindowsPowerShell\v1.0\powershell.exe");
        // The script cds to its own folder so that the relative frames.csv and linger are found
        // wherever it is started from.
        File.WriteAllText(powershell, "#!/bin/sh\ncd \"$(dirname \"$0\")\"\ncat frames.csv\nexec sleep \"$(cat linger)\"\n");
        // Without the execute bit the shell script cannot be run as a program.
        File.SetUnixFileMode(powershell, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        Repo.StubsFirstOnPath();
        // Appended last, so the stubs that StubsFirstOnPath puts first on PATH still take
        // precedence.
        Environment.SetEnvironmentVariable("PATH", Environment.GetEnvironmentVariable("PATH") + Path.PathSeparator + dir);
        return dir;
    }

    // 200 frames of game.exe at 60 FPS from the capture time start on, one of them a 60 ms spike.
    static void Capture(double start, int linger)
    {
        var frames = new List<string> { Header };
        double t = start;
        for (int i = 0; i < 200; i++)
        {
            // Frame 150 is the one 60 ms spike. Every other frame is 16.667 ms, so 200 frames span
            // 199 × 16.667 + 60 ≈ 3377 ms.
            double ms = i == 150 ? 60 : 16.667;
            t += ms / 1000;
            frames.Add(string.Format(CultureInfo.InvariantCulture,
                "game.exe,4242,0x00000216A1B2C3D0,DXGI,1,0,0,Hardware: Independent Flip,1,0,0,{0:F5},0.120,{1:F3},2.400,8.300,{1:F3}", t, ms));
        }
        File.WriteAllLines(Path.Combine(Dir, "frames.csv"), frames);
        // Seconds the fake sleeps after printing. 0 ends the stream at once, and 30 keeps the
        // monitor running.
        File.WriteAllText(Path.Combine(Dir, "linger"), linger.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Pick is private and is reached by reflection, with 0 as its only argument.
    /// </summary>
    static FpsData Pick(FpsMonitor mon) =>
        (FpsData)typeof(FpsMonitor).GetMethod("Pick", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(mon, [0])!;

    [Fact]
    public void PresentMonFramesBecomeFpsFiguresAndAStutterAndItsEndShowsTheError()
    {
        Capture(1, 0);
        var mon = new FpsMonitor { TargetPid = 4242 };
        var stutters = new List<double>();
        mon.Stutter += (pid, ms, _) => { lock (stutters) stutters.Add(ms); };
        mon.Start(Path.Combine(Dir, "fpsmon.ps1"));
        // Polls for up to 10 s until the ended stream shows up as an error.
        for (int i = 0; i < 100 && mon.Latest.Error == null; i++) Thread.Sleep(100);

        Assert.Equal("PresentMon stopped or was not found", mon.Latest.Error);
        Assert.Equal(new[] { 60.0 }, stutters);
        var data = Pick(mon);
        Assert.Equal(("game", 4242, 58, 59.0, 17.0), (data.App, data.Pid, data.Fps, data.Avg, data.Low01));
    }

    [Fact]
    public void StoppedAndRestartedMonitorShowsTheNewCaptureWhoseTimeStartsAgain()
    {
        var mon = new FpsMonitor();
        // Starts at 100 s, so the restart below at 1 s sends capture time backwards.
        Capture(100, 30);
        mon.Start(Path.Combine(Dir, "fpsmon.ps1"));
        for (int i = 0; i < 100 && Pick(mon).Fps < 58; i++) Thread.Sleep(100);
        Assert.Equal(("game", 58), (Pick(mon).App, Pick(mon).Fps));

        // restarted at once: the old capture's reader is still ending when the new capture starts
        Capture(1, 30);
        mon.Stop();
        mon.Start(Path.Combine(Dir, "fpsmon.ps1"));
        for (int i = 0; i < 100 && Pick(mon).Fps < 58; i++) Thread.Sleep(100);
        // Extra wait so that a late write from the old reader would show up in the asserts below.
        Thread.Sleep(300);

        Assert.Equal((true, null, "game", 58), (mon.Running, mon.Latest.Error, Pick(mon).App, Pick(mon).Fps));
        mon.Stop();
    }
}
