using System.IO;
using System.Text.Json;
using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

public class SettingsTests
{
    static string Use(string name)
    {
        var dir = Directory.CreateTempSubdirectory("rendara-settings-").FullName;
        return Settings.FilePath = Path.Combine(dir, name);
    }

    [Fact]
    public void SaveThenLoadKeepsEverySection()
    {
        Use("settings.json");
        var s = new Settings { Accent = "teal", TotalCleanedBytes = 5_000_000_000, TotalRamFreedMB = 12, OptimizeRuns = 3 };
        s.App.Excluded.Add("game_dvr"); s.App.PendingRestart.Add("hpet"); s.App.LastAutoClean = new DateTime(2024, 5, 1, 10, 30, 0);
        s.App.DiscordAvatarCache = "avatar.png"; s.App.AlertRam = 77; s.App.Tray = false;
        s.Crosshair.Pack = "Dot"; s.Crosshair.OffIn.Add("Valorant"); s.Crosshair.Size = 22;
        s.Overlay.Corner = "br"; s.Overlay.ShowVram = true; s.Overlay.Scale = 130;
        s.Keys.Layout = "full"; s.Keys.X = 120.5;
        s.Display.Gamma = 150;
        s.GameSetups.Add("Valorant");
        s.TweakProfiles.Add(new TweakProfile { Name = "Streaming", On = ["game_dvr"] });
        s.Sessions.Add(new SessionRecord { Game = "cs2", Start = new DateTime(2024, 5, 2), AvgFps = 287.5 });
        s.History.Add(new HistoryEntry { At = new DateTime(2024, 5, 3), Name = "Game DVR", On = true, Id = "game_dvr" });
        s.Profiles.Add(new GameProfile { Name = "CS2", Exe = "cs2.exe", CoreMask = 0xFF, CloseApps = ["discord"] });
        s.Benchmarks.Add(new BenchRecord { Date = new DateTime(2024, 5, 4), App = "cs2", Label = "After", Avg = 300, Low01 = 120.5, Frames = 9000 });
        s.ProofBefore = new BenchRecord { Label = "Before", Avg = 250, Min = 90 };
        s.Save();

        var back = Settings.Load();

        Assert.Equal(JsonSerializer.Serialize(s), JsonSerializer.Serialize(back));
        Assert.NotEqual(JsonSerializer.Serialize(new Settings()), JsonSerializer.Serialize(back));
    }

    [Fact]
    public void BrokenFileGivesDefaults()
    {
        File.WriteAllText(Use("settings.json"), "{ \"App\": { \"Tray\": fal");

        var s = Settings.Load();

        Assert.Equal(JsonSerializer.Serialize(new Settings()), JsonSerializer.Serialize(s));
    }
}
