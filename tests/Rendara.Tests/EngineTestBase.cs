using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Rendara.Core;

namespace Rendara.Tests;

/// <summary>
/// An engine started the program's way (Assets.Extract into a fresh EngineDir, then Engine.Start), with stubs/ first on
/// PATH: stubs/reg keeps the registry in a JSON file of the test's own, so the registry work runs for real; TEMP,
/// APPDATA and ProgramData are folders of the test's own (put back afterwards).
/// </summary>
public abstract class EngineTestBase : IDisposable
{
    protected const string GameConfig = @"HKEY_CURRENT_USER\System\GameConfigStore";

    /// <summary>
    /// The variables Dispose puts back to their values from before the test.
    /// </summary>
    static readonly string[] Folders = ["TEMP", "APPDATA", "ProgramData"];

    protected readonly string _dir = Directory.CreateTempSubdirectory("rendara-engine-").FullName;
    protected readonly string _registry, _temp, _programData;
    protected readonly Engine _eng = new();
    /// <summary>
    /// Captured before the constructor overwrites these variables, so Dispose restores the
    /// machine's own values.
    /// </summary>
    readonly Dictionary<string, string?> _before = Folders.ToDictionary(name => name, Environment.GetEnvironmentVariable);

    protected EngineTestBase()
    {
        _registry = Path.Combine(_dir, "registry.json");
        _temp = Directory.CreateDirectory(Path.Combine(_dir, "temp")).FullName;
        _programData = Directory.CreateDirectory(Path.Combine(_dir, "ProgramData")).FullName;
        Repo.StubsFirstOnPath();
        Environment.SetEnvironmentVariable("RENDARA_REGISTRY", _registry);
        Environment.SetEnvironmentVariable("TEMP", _temp);
        Environment.SetEnvironmentVariable("APPDATA", Directory.CreateDirectory(Path.Combine(_dir, "AppData")).FullName);
        Environment.SetEnvironmentVariable("ProgramData", _programData);
        Assets.DataDir = _dir;
        Assets.NewEngineDir();
        // Extract runs after NewEngineDir so the engine files land in this test's own data folder.
        Assets.Extract();
        // Started last: the engine reads its environment when it starts, so every variable above
        // must already be set.
        _eng.Start();
    }

    public void Dispose()
    {
        _eng.Shutdown();
        foreach (var (name, value) in _before) Environment.SetEnvironmentVariable(name, value);
        // Best effort; a leftover temp folder must not fail the test.
        try { Directory.Delete(_dir, true); } catch { }
    }

    /// <summary>A value in the registry file: {type, data}, or null.</summary>
    protected JsonNode? Value(string key, string name) => JsonNode.Parse(File.ReadAllText(_registry))?[key]?[name];

    /// <summary>Writes the registry file: key → value name → an int (REG_DWORD) or a string (REG_SZ).</summary>
    protected void Registry(Dictionary<string, Dictionary<string, object>> keys)
        => File.WriteAllText(_registry, JsonSerializer.Serialize(keys.ToDictionary(k => k.Key,
            k => k.Value.ToDictionary(v => v.Key, v => new { type = v.Value is int ? "REG_DWORD" : "REG_SZ", data = v.Value }))));

    /// <summary>The args of "tweaks": the ids to turn "on" or "off".</summary>
    protected static Dictionary<string, object> Turn(string value, params string[] ids) => new() { ["ids"] = ids.ToList(), ["value"] = value };
}
