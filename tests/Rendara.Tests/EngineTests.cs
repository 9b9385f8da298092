using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using Rendara.Core;
using Rendara.Pages;
using Xunit;
using static Rendara.Tests.AbaAhi;

namespace Rendara.Tests;

/// <summary>
/// The engine's commands through the program's own path (Engine.Start, Query, QuerySlow, and Act.Run for what Do runs),
/// with stubs/ first on PATH: stubs/reg keeps the registry in a JSON file, so the registry work runs for real.
/// </summary>
[Collection("Assets")]
public partial class EngineTests : EngineTestBase
{
    /// <summary>
    /// The registry key the tests fill with a graphics card's driver values.
    /// </summary>
    const string DisplayAdapter = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000";
    const string GameDvrPolicy = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\GameDVR";

    static List<JsonElement> Results(JsonElement r) => r.GetProperty("results").EnumerateArray().ToList();

    async Task<JsonElement> State() => (await _eng.Query("state")).GetProperty("tweaks");

    /// <summary>
    /// Any value other than JSON true, such as false or null, counts as off.
    /// </summary>
    static bool On(JsonElement state, string id) => state.GetProperty(id).ValueKind == JsonValueKind.True;

    [Fact]
    public async Task ExtractedEngineSignalsReadyAndAnUnknownScriptThrowsItsMessage()
    {
        // The engine extracted by the base class must report ready within 20 seconds, else the
        // test fails rather than hangs.
        Assert.True(await _eng.Read.Ready.Task.WaitAsync(TimeSpan.FromSeconds(20)));
        var ex = await Assert.ThrowsAnyAsync<Exception>(() => _eng.Query("no_such_script"));
        Assert.Equal("The engine has no command \"no_such_script\".", ex.Message);
    }

    [Fact]
    public async Task CatalogHoldsEveryTweakTheCodeNamesAndTheCleanItems()
    {
        var cat = await _eng.Query("catalog");
        var tweaks = cat.GetProperty("tweaks").EnumerateArray().ToDictionary(t => t.GetProperty("id").GetString()!);
        // the ids TweakUi gives an icon, Optimize's presets (Competitive holds the other two), Home's checks, ExtraPage's mouse switch
        var named = "EP EQ ER ES Et Eu Ev Ew Ex Ey EZ eA eB eb ec ee ef eg eH eh ei ek el eM eN eO eP ep eq eR er es et eU eV eW ew ex ey ez Fa Fb Fc Fd FE FF Ff FG FH FI FJ Fj Fk Fl FM"
            .Split(' ').Select(A).Concat(Presets.Competitive).Concat([Keys.UltimateId, Keys.DvrId, Keys.MemoryListsId, T.ed]);
        // Passing id as the message names the missing one when this fails.
        Assert.All(named, id => Assert.True(tweaks.ContainsKey(id), id));
        // every category a page lists (TweakUi.Build) has tweaks
        foreach (var c in new[] { A("EC"), A("ED"), A("Ec"), A("BA"), A("Ba"), A("BB"), A("Bb"), A("BC") })
            Assert.Contains(tweaks.Values, t => t.GetProperty("cat").GetString() == c);
        Assert.All(tweaks.Values, t => Assert.False(string.IsNullOrEmpty(t.GetProperty("name").GetString())));

        var clean = cat.GetProperty("clean").EnumerateArray().ToList();
        Assert.Contains(clean, c => c.GetProperty(A("mF")).GetString() == "temp" && c.GetProperty(A("mH")).GetBoolean()
            && c.GetProperty(A("DG")).GetString() != "" && c.GetProperty(A("mG")).GetString() != "");
    }

    [Fact]
    public async Task CatalogReadsTheMachineAndHidesWhatItCantUseWithTheReason()
    {
        // The registry file describes a Windows 10 laptop with an NVIDIA card; the catalog must
        // read each fact from it.
        Registry(new()
        {
            [@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion"] = new() { ["CurrentBuildNumber"] = "19045" },
            [@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\ACPI\PNP0C0A\1"] = new() { ["DeviceDesc"] = "Battery" },
            [DisplayAdapter] = new()
            {
                ["DriverDesc"] = "NVIDIA GeForce RTX 4070 Laptop GPU", ["DriverVersion"] = "32.0.15.6094",
                ["DriverDate"] = "11-5-2024", ["MatchingDeviceId"] = @"PCI\VEN_10DE&DEV_2820",
            },
            // DirectX's record of the adapter: the highest Direct3D feature level it supports (0xc100 = 12_1)
            [@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\DirectX\{7f3a0c52-0000-0000-0000-000000000001}"] = new()
                { ["Description"] = "NVIDIA GeForce RTX 4070 Laptop GPU", ["MaxD3D12FeatureLevel"] = 0xc100 },
        });
        var cat = await _eng.Query("catalog");
        Assert.Equal("NVIDIA", cat.GetProperty("vendor").GetString());
        Assert.True(cat.GetProperty("laptop").GetBoolean());
        Assert.False(cat.GetProperty("win11").GetBoolean());
        var gpu = cat.GetProperty(A("Df"));
        Assert.Equal("NVIDIA GeForce RTX 4070 Laptop GPU", gpu.GetProperty(A("DG")).GetString());
        // 560.94 comes from driver version 32.0.15.6094: the last two parts joined give 156094,
        // its last five digits are 56094, and the point goes before the final two.
        Assert.Equal("560.94", gpu.GetProperty(A("uZ")).GetString());
        // DriverDate is month-day-year without leading zeros: 11-5-2024 is 5 November.
        Assert.Equal(new DateTime(2024, 11, 5), DateTime.Parse(gpu.GetProperty(Keys.ReleaseKey).GetString()!));
        Assert.Equal("DirectX 12 (feature level 12_1)", gpu.GetProperty(A("qS")).GetString());   // NvidiaPage's "API: "

        var tweaks = cat.GetProperty("tweaks").EnumerateArray().ToDictionary(t => t.GetProperty("id").GetString()!);
        var widgets = tweaks[A("eP")];
        Assert.False(widgets.GetProperty("show").GetBoolean());
        Assert.NotEqual("", widgets.GetProperty("why").GetString());
        Assert.False(tweaks[Keys.UltimateId].GetProperty("rec").GetBoolean());   // not recommended on a laptop
        Assert.True(tweaks[A("eU")].GetProperty("show").GetBoolean());      // Timeline exists on Windows 10
    }

    [Fact]
    public async Task TheWindowsVersionChosenInRendaraOverridesTheBuildNumber()
    {
        Registry(new()
        {
            [@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion"] = new() { ["CurrentBuildNumber"] = "22631" },
            [DisplayAdapter] = new()
                { ["DriverDesc"] = "AMD Radeon RX 7800 XT", ["MatchingDeviceId"] = @"PCI\VEN_1002&DEV_747E" },
        });
        var cat = await _eng.Query("catalog", new { win11 = false });   // as App.LoadCatalog hands App.Win11Now()
        Assert.False(cat.GetProperty("win11").GetBoolean());
        // Told win11 = false, the catalog hides this tweak even though build 22631 is a Windows 11
        // build.
        var hags = cat.GetProperty("tweaks").EnumerateArray().First(t => t.GetProperty("id").GetString() == A("eH"));
        Assert.False(hags.GetProperty("show").GetBoolean());
        Assert.NotEqual("", hags.GetProperty("why").GetString());
    }

    [Fact]
    public async Task TurningTweaksOnChangesStateAndTurningThemOffPutsWindowsBack()
    {
        var status = new ConcurrentQueue<string?>();
        // Progress status lines are collected to check the per-tweak prefix below.
        _eng.Act.Progress += (_, s) => status.Enqueue(s);
        var dvrName = (await _eng.Query("catalog")).GetProperty("tweaks").EnumerateArray()
            .First(t => t.GetProperty("id").GetString() == Keys.DvrId).GetProperty("name").GetString();
        // DVR starts off, so turning it on below is a real change.
        Assert.False(On(await State(), Keys.DvrId));

        var on = Results(await _eng.Act.Run("tweaks", Turn("on", Keys.DvrId, A("ee"))));
        Assert.All(on, r => { Assert.True(r.GetProperty("ok").GetBoolean()); Assert.Equal("active", r.GetProperty("verify").GetString()); });
        Assert.Contains(A("NN") + dvrName, status);   // Actions.OptimizeNow finds the tweak by the name after the prefix
        // DVR off is written as REG_DWORD 0 in both the user key and the policy key.
        Assert.Equal(0, (int)Value(GameConfig, "GameDVR_Enabled")!["data"]!);
        Assert.Equal("REG_DWORD", (string)Value(GameConfig, "GameDVR_Enabled")!["type"]!);
        Assert.Equal(0, (int)Value(GameDvrPolicy, "AllowGameDVR")!["data"]!);
        var state = await State();
        Assert.True(On(state, Keys.DvrId) && On(state, A("ee")));

        // Turning on a tweak that is already on still verifies active and explains itself in note.
        var again = Results(await _eng.Act.Run("tweaks", Turn("on", Keys.DvrId))).Single();
        Assert.Equal("active", again.GetProperty("verify").GetString());
        Assert.NotEqual("", again.GetProperty("note").GetString());

        var off = Results(await _eng.Act.Run("tweaks", Turn("off", Keys.DvrId))).Single();
        Assert.True(off.GetProperty("ok").GetBoolean());
        Assert.Equal("reverted", off.GetProperty("verify").GetString());
        Assert.Equal(1, (int)Value(GameConfig, "GameDVR_Enabled")!["data"]!);
        // Turning off removes the policy value, while the user value is written back as 1.
        Assert.Null(Value(GameDvrPolicy, "AllowGameDVR"));
        state = await State();
        Assert.False(On(state, Keys.DvrId));
        Assert.True(On(state, A("ee")));
    }

    [Fact]
    public async Task ATweakThatFailsReportsItsErrorAndTheOthersStillApply()
    {
        // the Ultimate plan goes through powercfg, which this machine doesn't have
        var rows = Results(await _eng.Act.Run("tweaks", Turn("on", Keys.UltimateId, Keys.DvrId)));
        var failed = rows.Single(r => r.GetProperty("id").GetString() == Keys.UltimateId);
        Assert.False(failed.GetProperty("ok").GetBoolean());
        Assert.Contains("powercfg", failed.GetProperty("error").GetString());
        Assert.NotEqual("active", failed.GetProperty("verify").GetString());
        // One failure doesn't stop the other tweak in the same call.
        Assert.True(rows.Single(r => r.GetProperty("id").GetString() == Keys.DvrId).GetProperty("ok").GetBoolean());
    }

    [Fact]
    public async Task RevertAllTurnsOffEveryTweakThatIsOnAndAsksForARestartWhenOneNeedsIt()
    {
        await _eng.Act.Run("tweaks", Turn("on", Keys.DvrId, A("eH")));   // HAGS needs a restart
        var r = await _eng.Act.Run(A("nU"), null);
        // The expected counts follow from the two tweaks turned on above.
        Assert.Equal(2, r.GetProperty(A("nu")).GetInt32());
        Assert.Equal(0, r.GetProperty(A("nV")).GetInt32());
        Assert.True(r.GetProperty(A("mh")).GetBoolean());
        // For these two values the revert writes 1 back rather than deleting them.
        Assert.Equal(1, (int)Value(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\GraphicsDrivers", "HwSchMode")!["data"]!);
        Assert.Equal(1, (int)Value(GameConfig, "GameDVR_Enabled")!["data"]!);
    }

    [Fact]
    public async Task TweaksApplyFinishesATweakWindowsPutPartlyBack()
    {
        // Only GameDVR_Enabled is set and the policy value is absent: Windows has undone part of
        // the tweak.
        Registry(new() { [GameConfig] = new() { ["GameDVR_Enabled"] = 0 } });
        Assert.False(On(await State(), Keys.DvrId));   // half in place reads as off
        // With no ids given, the DVR tweak is the single row returned here.
        var rows = Results(await _eng.Act.Run("tweaks.apply", null));
        Assert.Equal(Keys.DvrId, rows.Single().GetProperty("id").GetString());
        Assert.True(On(await State(), Keys.DvrId));
    }

    [Fact]
    public async Task CleaningRemovesTheFilesInTempAndReportsTheirBytes()
    {
        // 1000 bytes at the top and 2345 in a nested folder: the size must count subfolders, 3345
        // in all.
        File.WriteAllBytes(Path.Combine(_temp, "setup.tmp"), new byte[1000]);
        File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(_temp, "old", "logs")).FullName, "x.log"), new byte[2345]);

        var sizes = (await _eng.QuerySlow(A("yS"))).GetProperty(A("ys"));
        Assert.Equal(3345, sizes.GetProperty("temp").GetInt64());

        Assert.StartsWith("silent_filter_", A("nk"));   // so Engine.Do adds the bytes to the total on Home
        var r = await _eng.Act.Run(A("nk"), new Dictionary<string, object> { [A("mu")] = new List<string> { "temp" } });
        Assert.Equal(3345, r.GetProperty(A("nL")).GetInt64());
        Assert.Equal(3345, r.GetProperty("cleaned").GetInt64());
        // The temp folder itself stays; only its contents go.
        Assert.True(Directory.Exists(_temp));
        Assert.Empty(Directory.GetFileSystemEntries(_temp));
    }

    [Fact]
    public async Task GameListsNameTheSessionGamesAndFindTheirInstalledExes()
    {
        var profiles = (await _eng.Query(self_queries.Instance().QuGameProfilesFull())).GetProperty("profiles").EnumerateArray().ToList();
        // Counter-Strike 2 must be listed with its exe name without ".exe".
        Assert.Contains(profiles, p => p.GetProperty("name").GetString() == "Counter-Strike 2" && p.GetProperty("exe").GetString() == "cs2");

        var steam = Path.Combine(_dir, "Steam");
        // A Steam library laid out under SteamPath; the exe is found through the registry value
        // set below.
        var exe = Path.Combine(Directory.CreateDirectory(Path.Combine(steam, "steamapps", "common", "Counter-Strike Global Offensive",
            "game", "bin", "win64")).FullName, "cs2.exe");
        File.WriteAllText(exe, "");
        Registry(new() { [@"HKEY_CURRENT_USER\Software\Valve\Steam"] = new() { ["SteamPath"] = steam } });
        var found = (await _eng.Query(A("Qu"))).GetProperty(A("QV")).EnumerateArray();
        // Exactly one match is expected, with the full path to the exe.
        Assert.Equal(exe, Assert.Single(found).GetProperty(A("Qv")).GetString());
    }

    [Fact]
    public async Task HardwareInfoGivesTheBoardModelAndTheBiosAgeInMonthsHomeAndTheHardwarePageRead()
    {
        // A date 30 months back makes the expected age exactly 30 whatever today is.
        var released = DateTime.Today.AddMonths(-30);
        Registry(new()
        {
            [@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS"] = new()
            {
                ["BIOSReleaseDate"] = released.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture),
                ["BIOSVersion"] = "2803", ["BaseBoardManufacturer"] = "ASUSTeK COMPUTER INC.", ["BaseBoardProduct"] = "ROG STRIX B550-F GAMING (WI-FI)",
            },
            [@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\CentralProcessor\0"] = new() { ["ProcessorNameString"] = "AMD Ryzen 7 5800X   ", ["~MHz"] = 3800 },
            [@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\CentralProcessor\1"] = new() { ["~MHz"] = 3800 },
        });
        var hw = (await _eng.QuerySlow(A("Oa"))).GetProperty(A("OB"));
        var mb = hw.GetProperty(Keys.BiosKey);
        Assert.Equal(30, mb.GetProperty(Keys.AgeMonthsKey).GetInt32());   // Home: older than 24 months is worth a look
        Assert.Equal("ASUSTeK COMPUTER INC.", mb.GetProperty(Keys.BiosVendorKey).GetString());
        Assert.Equal("ROG STRIX B550-F GAMING (WI-FI)", mb.GetProperty(Keys.BiosVersionKey).GetString());   // the model BiosPage searches
        Assert.Equal("2803", mb.GetProperty("version").GetString());
        var sys = hw.GetProperty("sys");
        Assert.Equal("AMD Ryzen 7 5800X", sys.GetProperty("name").GetString());
        Assert.Equal(2, sys.GetProperty("threads").GetInt32());
        Assert.Equal(3800, sys.GetProperty("maxClock").GetInt32());
    }

    [Fact]
    public async Task SystemHealthSaysTheUninstallCleanUpIsOnWhileItsValueIsThere()
    {
        // With no Rendara key in the registry the flag reads false.
        var health = (await _eng.QuerySlow(A("OC"))).GetProperty(A("Oc"));
        Assert.False(health.GetProperty(A("BF")).GetBoolean());
        Assert.Equal(100, health.GetProperty(Keys.HealthKey).GetInt32());   // no battery
        // This replaces the whole registry file; the uninstall value alone must turn the flag
        // true.
        Registry(new() { [@"HKEY_LOCAL_MACHINE\SOFTWARE\Rendara"] = new() { ["UninstallHook"] = @"C:\Rendara\Rendara.exe" } });
        Assert.True((await _eng.QuerySlow(A("OC"))).GetProperty(A("Oc")).GetProperty(A("BF")).GetBoolean());
    }
}
