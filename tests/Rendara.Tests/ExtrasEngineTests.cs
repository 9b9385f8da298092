using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Rendara.Pages;
using Xunit;
using static Rendara.Tests.AbaAhi;

namespace Rendara.Tests;

/// <summary>
/// The engine commands Extras and Settings call, through Engine.Start and Act.Run, with stubs/ first on PATH
/// (stubs/reg keeps the registry in a JSON file) and %ProgramData% in a folder of the test's own.
/// </summary>
[Collection("Assets")]
public class ExtrasEngineTests : EngineTestBase
{
    /// <summary>
    /// The uninstall entry every test starts from; the constructor writes it into the stub
    /// registry, so each test sees the original UninstallString.
    /// </summary>
    const string Entry = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Uninstall\Rendara";
    const string Exe = @"C:\Users\Player\AppData\Local\Rendara\current\Rendara.exe";
    const string Uninstaller = "\"C:\\Users\\Player\\AppData\\Local\\Rendara\\Update.exe\" --uninstall";

    public ExtrasEngineTests() => Registry(new()
    {
        [Entry] = new()
        {
            ["DisplayName"] = "Rendara", ["InstallLocation"] = @"C:\Users\Player\AppData\Local\Rendara", ["UninstallString"] = Uninstaller,
        },
    });

    /// <summary>
    /// Under the test's own %ProgramData%, so a hook folder left by one test is never seen by
    /// another.
    /// </summary>
    string HookDir => Path.Combine(_programData, "Rendara", "uninstall");

    /// <summary>
    /// Exe lies under the entry's InstallLocation; the test below shows that a path outside it is
    /// refused.
    /// </summary>
    Task<JsonElement> HookOn(string exe) => _eng.Act.Run(A("aaX"), new Dictionary<string, object> { [A("aax")] = exe });

    [Fact]
    public async Task UninstallCleanUpHooksTheInstalledEntryAndGivesItsCommandBack()
    {
        await HookOn(Exe);
        var hooked = (string)Value(Entry, "UninstallString")!["data"]!;
        Assert.Equal($"cmd.exe /c \"{Path.Combine(HookDir, "uninstall.cmd")}\"", hooked);
        var script = File.ReadAllLines(Path.Combine(HookDir, "uninstall.cmd"));
        Assert.Contains(Uninstaller, script);   // the uninstaller still runs, after the tweaks are put back
        Assert.Contains(script, l => l.Contains(Path.Combine(HookDir, "hook", "revert.js")));
        Assert.True(File.Exists(Path.Combine(HookDir, "tweaks.js")) && File.Exists(Path.Combine(HookDir, "catalog.json")));

        await HookOn(Exe);   // switched on again: the entry's own command is still the one kept
        Assert.Equal(hooked, (string)Value(Entry, "UninstallString")!["data"]!);

        // Switching off must give back the kept command, then remove the copy and the HKLM value.
        await _eng.Act.Run(A("aaW"), null);
        Assert.Equal(Uninstaller, (string)Value(Entry, "UninstallString")!["data"]!);
        Assert.False(Directory.Exists(HookDir));
        Assert.Null(Value(@"HKEY_LOCAL_MACHINE\SOFTWARE\Rendara", "UninstallHook"));
    }

    [Fact]
    public async Task TheHookedUninstallPutsEveryTweakBackFirst()
    {
        await _eng.Act.Run("tweaks", Turn("on", Keys.DvrId));
        Assert.Equal(0, (int)Value(GameConfig, "GameDVR_Enabled")!["data"]!);
        await HookOn(Exe);
        _eng.Shutdown();   // Rendara is closed when it is uninstalled

        // what the uninstall entry runs (elevated) from the copy of the engine it keeps
        var node = Process.Start(new ProcessStartInfo("node") { ArgumentList = { Path.Combine(HookDir, "hook", "revert.js") } })!;
        // A minute bounds the wait, so a script that hangs fails the test instead of stalling the
        // run.
        Assert.True(node.WaitForExit(60000));
        Assert.Equal(0, node.ExitCode);

        // 1 is the value from before the tweak set it to 0 above.
        Assert.Equal(1, (int)Value(GameConfig, "GameDVR_Enabled")!["data"]!);
        Assert.Contains("1 tweaks put back, 0 failed", File.ReadAllText(Path.Combine(_programData, "Rendara", "Rendara.log")));
    }

    [Fact]
    public async Task ACopyThatIsNotInstalledHooksNothing()
    {
        // A build folder outside InstallLocation must leave the entry and %ProgramData% untouched.
        var ex = await Assert.ThrowsAnyAsync<Exception>(() => HookOn(@"D:\build\Rendara\bin\Debug\Rendara.exe"));
        Assert.StartsWith("This copy of Rendara is not installed", ex.Message);
        Assert.Equal(Uninstaller, (string)Value(Entry, "UninstallString")!["data"]!);
        Assert.False(Directory.Exists(HookDir));
    }

    [Fact]
    public async Task TheTwoTimerOptionsToolsSendsCopyTheirScriptsWhereTheTaskRunsThemAndOtherOptionsAreRefused()
    {
        // the two timer options Tools sends are the engine's own, and their scripts go where the task runs them from
        // (this machine has no schtasks: each gets as far as Windows' own program)
        foreach (var option in new[] { T.pA, T.pa })
        {
            // Each call fails at schtasks only after its script is copied, so the files are
            // checked after the loop.
            var ex = await Assert.ThrowsAnyAsync<Exception>(() => _eng.Act.Run(T.Py, new Dictionary<string, object?> { [T.PZ] = option, [T.Pz] = int.Parse(T.Zt) }));
            Assert.Equal("schtasks was not found on this PC.", ex.Message);
        }
        Assert.True(File.Exists(Path.Combine(_programData, "Rendara", "trim-idle.ps1")));
        Assert.True(File.Exists(Path.Combine(_programData, "Rendara", "clear-standby.ps1")));
        // A name that is not one of the engine's own options is refused, with the name quoted.
        var unknown = await Assert.ThrowsAnyAsync<Exception>(() => _eng.Act.Run(T.Py, new Dictionary<string, object?> { [T.PZ] = "turbo", [T.Pz] = 5 }));
        Assert.Equal("Rendara has no option \"turbo\".", unknown.Message);
    }
}
