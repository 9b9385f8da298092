using System.IO;
using System.Text.Json;
using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

/// <summary>The engine commands of the Startup, Gaming (library) and Debloat pages, with the args and fields the pages use.</summary>
public partial class EngineTests
{
    const string RunKey = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    /// <summary>
    /// Its Run and StartupFolder subkeys hold the on/off state; the entries themselves stay where
    /// they are.
    /// </summary>
    const string Approved = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved";

    static string El(string token) => Strings.El(token);

    /// <summary>
    /// Keyed by name, so two items with the same name would make ToDictionary throw.
    /// </summary>
    async Task<Dictionary<string, JsonElement>> Startup()
        => (await _eng.Query("startup.list")).GetProperty("items").EnumerateArray().ToDictionary(i => i.GetProperty("name").GetString()!);

    // StartupPage.Toggle sends the item as startup.list gave it
    Task Toggle(JsonElement item, bool on) => _eng.Act.Run("startup.toggle", new Dictionary<string, object?> { ["item"] = item, ["on"] = on });

    [Fact]
    public async Task StartupListsRunKeysAndStartupFoldersAndTogglingSwitchesThemAsTaskManagerDoes()
    {
        Registry(new() { [RunKey] = new() { ["OneDrive"] = "\"C:\\OneDrive.exe\" /background", ["Discord"] = "C:\\Discord\\Update.exe" } });
        // The test's own AppData, where the engine looks for the Startup folder.
        var folder = Directory.CreateDirectory(Path.Combine(_dir, "AppData", "Microsoft", "Windows", "Start Menu", "Programs", "Startup")).FullName;
        // An empty .lnk is enough; it is listed by its file name.
        File.WriteAllText(Path.Combine(folder, "Spotify.lnk"), "");

        var items = await Startup();
        Assert.Equal(["Discord", "OneDrive", "Spotify"], items.Keys.Order());
        Assert.All(items.Values, i => Assert.True(i.GetProperty("enabled").GetBoolean()));
        Assert.Equal("\"C:\\OneDrive.exe\" /background", items["OneDrive"].GetProperty("command").GetString());
        Assert.Equal(Path.Combine(folder, "Spotify.lnk"), items["Spotify"].GetProperty("command").GetString());
        Assert.NotEqual(items["OneDrive"].GetProperty("source").GetString(), items["Spotify"].GetProperty("source").GetString());

        await Toggle(items["OneDrive"], false);
        await Toggle(items["Spotify"], false);
        Assert.StartsWith("03", (string)Value(Approved + @"\Run", "OneDrive")!["data"]!);
        Assert.Equal("REG_BINARY", (string)Value(Approved + @"\StartupFolder", "Spotify.lnk")!["type"]!);
        Assert.NotNull(Value(RunKey, "OneDrive"));   // the entry itself stays
        // Queried again, because the items above still hold their old enabled state.
        items = await Startup();
        Assert.False(items["OneDrive"].GetProperty("enabled").GetBoolean() || items["Spotify"].GetProperty("enabled").GetBoolean());
        Assert.True(items["Discord"].GetProperty("enabled").GetBoolean());

        // Sends the refreshed item, the one that carries the disabled state.
        await Toggle(items["OneDrive"], true);
        Assert.True((await Startup())["OneDrive"].GetProperty("enabled").GetBoolean());
    }

    (string Hades, string Uninstaller) SteamGame()
    {
        var steam = Path.Combine(_dir, "Steam");
        var apps = Directory.CreateDirectory(Path.Combine(steam, "steamapps")).FullName;
        var bin = Directory.CreateDirectory(Path.Combine(apps, "common", "Hades", "x64")).FullName;
        File.WriteAllText(Path.Combine(apps, "appmanifest_1145360.acf"), "\"AppState\"\n{\n\t\"appid\"\t\t\"1145360\"\n\t\"name\"\t\t\"Hades\"\n\t\"installdir\"\t\t\"Hades\"\n}\n");
        // The uninstaller below is the larger file, so choosing the biggest exe alone would pick
        // it over Hades.exe.
        File.WriteAllBytes(Path.Combine(bin, "Hades.exe"), new byte[4000]);
        File.WriteAllBytes(Path.Combine(bin, "unins000.exe"), new byte[9000]);
        // SteamPath points the engine at the fake Steam folder.
        Registry(new() { [@"HKEY_CURRENT_USER\Software\Valve\Steam"] = new() { ["SteamPath"] = steam } });
        return (Path.Combine(bin, "Hades.exe"), Path.Combine(bin, "unins000.exe"));
    }

    async Task<List<JsonElement>> Library() => (await _eng.Query(El("ABwMERYM"))).GetProperty(El("UBoMC18qPQ==")).EnumerateArray().ToList();

    async Task<List<string?>> SessionExes()
        => (await _eng.Query(self_queries.Instance().QuGameProfilesFull())).GetProperty("profiles").EnumerateArray()
            .Select(p => p.GetProperty("exe").GetString()).ToList();

    [Fact]
    public async Task LibraryScanFindsSteamGamesByTheirMainExe()
    {
        var (hades, _) = SteamGame();
        // Listing alone does not scan.
        Assert.Empty(await Library());
        await _eng.Act.Run(El("OhwMCxEfBxsbWVs="), null);   // GamingPage.ScanLibrary
        var game = Assert.Single(await Library());
        Assert.Equal(hades, game.GetProperty(El("WBE=")).GetString());
        Assert.Equal("Hades", game.GetProperty(El("GQ8AAVBdFw==")).GetString());
        Assert.Equal("Steam", game.GetProperty(El("EQ46DjMbGw==")).GetString());
        Assert.True(game.GetProperty(El("UCoEAAIdWw==")).GetBoolean());
    }

    [Fact]
    public async Task APickedExeJoinsTheLibraryAndOnlyEnabledGamesStartSessions()
    {
        var (hades, uninstaller) = SteamGame();
        // Without on, the args have the same shape as Open's.
        Dictionary<string, object> Args(string id, bool? on = null)
            => on == null ? new() { [El("WBE=")] = id } : new() { [El("WBE=")] = id, [El("VBQME0lP")] = on.Value };

        // Open's shape names a game of the library; it adds nothing
        var ex = await Assert.ThrowsAnyAsync<Exception>(() => _eng.Act.Run(El("OhwMCxEfBxsbWVs="), Args(hades)));
        Assert.Contains("not in the game library", ex.Message);
        Assert.Empty(await Library());

        await _eng.Act.Run(El("OhwMCxEfBxsbWVs="), Args(hades, true));   // GamingPage.AddLibraryFolders
        Assert.Equal(hades, Assert.Single(await Library()).GetProperty(El("WBE=")).GetString());
        Assert.Contains("Hades", await SessionExes());

        await _eng.Act.Run(El("OhwMCxEfBxsbWVs="), Args(hades, false));   // GamingPage.Save
        Assert.False(Assert.Single(await Library()).GetProperty(El("UCoEAAIdWw==")).GetBoolean());
        Assert.DoesNotContain("Hades", await SessionExes());

        await _eng.Act.Run(El("OhwMCxEfBxsbWVs="), null);   // a scan keeps what the user turned off
        Assert.False(Assert.Single(await Library()).GetProperty(El("UCoEAAIdWw==")).GetBoolean());
        File.Delete(hades);
        File.Delete(uninstaller);
        await _eng.Act.Run(El("OhwMCxEfBxsbWVs="), null);   // and drops a game whose exe is gone
        Assert.Empty(await Library());
    }

    [Fact]
    public async Task DebloatRemovesOnlyTheAppsItLists()
    {
        // The list mixes a removable app with one that is not, and the whole request is refused.
        var ex = await Assert.ThrowsAnyAsync<Exception>(() => _eng.Act.Run(Strings.Get("dbg.thpkgsfrwn"),
            new Dictionary<string, object> { [Strings.Get("dbg.pkgs")] = new List<string> { "Microsoft.BingNews", "Microsoft.WindowsStore" } }));
        Assert.Equal("Rendara does not remove Microsoft.WindowsStore.", ex.Message);
    }
}
