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

    [Fact]
    public void PresentMonFramesBecomeFpsFiguresAndAStutterAndItsEndShowsTheError()
    {
        // FpsMonitor starts fpsmon.ps1 through Windows PowerShell; here a fake of it prints PresentMon's stream.
        var dir = Directory.CreateTempSubdirectory("rendara-fps").FullName;
        var frames = new List<string> { Header };
        double t = 1;
        for (int i = 0; i < 200; i++)
        {
            double ms = i == 150 ? 60 : 16.667;
            t += ms / 1000;
            frames.Add(string.Format(CultureInfo.InvariantCulture,
                "game.exe,4242,0x00000216A1B2C3D0,DXGI,1,0,0,Hardware: Independent Flip,1,0,0,{0:F5},0.120,{1:F3},2.400,8.300,{1:F3}", t, ms));
        }
        File.WriteAllLines(Path.Combine(dir, "frames.csv"), frames);
        var powershell = Path.Combine(dir, @"WindowsPowerShell\v1.0\powershell.exe");
        File.WriteAllText(powershell, "#!/bin/sh\ncat \"$(dirname \"$0\")/frames.csv\"\n");
        File.SetUnixFileMode(powershell, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        Repo.StubsFirstOnPath();
        Environment.SetEnvironmentVariable("PATH", Environment.GetEnvironmentVariable("PATH") + Path.PathSeparator + dir);

        var mon = new FpsMonitor { TargetPid = 4242 };
        var stutters = new List<double>();
        mon.Stutter += (pid, ms, _) => { lock (stutters) stutters.Add(ms); };
        mon.Start(Path.Combine(dir, "fpsmon.ps1"));
        for (int i = 0; i < 100 && mon.Latest.Error == null; i++) Thread.Sleep(100);

        Assert.Equal("PresentMon stopped or was not found", mon.Latest.Error);
        Assert.Equal(new[] { 60.0 }, stutters);
        var pick = typeof(FpsMonitor).GetMethod("Pick", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var data = (FpsData)pick.Invoke(mon, [0])!;
        Assert.Equal(("game", 4242, 58, 59.0, 17.0), (data.App, data.Pid, data.Fps, data.Avg, data.Low01));
    }
}
