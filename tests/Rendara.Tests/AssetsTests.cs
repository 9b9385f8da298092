using System.IO;
using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

/// <summary>
/// Shares the "Assets" collection with EngineTests, so the static Assets.DataDir is never changed
/// by two tests at once.
/// </summary>
[Collection("Assets")]
public class AssetsTests : IDisposable
{
    private readonly string _data = Path.Combine(Path.GetTempPath(), "rendara-assets-" + Guid.NewGuid().ToString("N"));

    public AssetsTests() { Assets.DataDir = _data; Assets.NewEngineDir(); }

    /// <summary>
    /// Cleanup is best effort; a folder that can't be deleted must not fail the test.
    /// </summary>
    public void Dispose() { try { Directory.Delete(_data, true); } catch { } }

    [Fact]
    public void RestoreRewritesAKnownFileOnly()
    {
        Assert.True(Assets.Restore("fpsmon.ps1"));
        Assert.True(File.Exists(Path.Combine(Assets.EngineDir, "fpsmon.ps1")));
        Assert.False(Assets.Restore("missing.js"));
    }

    [Fact]
    public void WipeRemovesEngineFoldersAndKeepsTheData()
    {
        File.WriteAllText(Path.Combine(_data, "settings.json"), "{}");
        var old = Assets.EngineDir;
        Assets.Extract();
        Assets.NewEngineDir();
        Assert.NotEqual(old, Assets.EngineDir);   // each run's engine runs from a fresh folder

        Assets.Wipe();

        Assert.False(Directory.Exists(old));
        Assert.False(Directory.Exists(Assets.EngineDir));
        Assert.True(File.Exists(Path.Combine(_data, "settings.json")));
    }
}
