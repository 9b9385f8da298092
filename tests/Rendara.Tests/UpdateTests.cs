using System.IO;
using System.Text.Json;
using Rendara.Core;
using Velopack;
using Velopack.Locators;
using Xunit;

namespace Rendara.Tests;

/// <summary>
/// Update.CheckAndApply against a Velopack feed folder named by RENDARA_UPDATE_URL, as an installed 1.0.0
/// (Velopack's own test locator stands for the installed copy).
/// </summary>
[Collection("Assets")]
public sealed class UpdateTests : IDisposable
{
    /// <summary>
    /// Runs once, before any test in this class. The test locator makes this process count as an
    /// installed Rendara 1.0.0.
    /// </summary>
    static UpdateTests()
    {
        var packages = Directory.CreateTempSubdirectory("rendara-packages").FullName;
        // An empty argument list keeps the test runner's command line out of Velopack. Auto-apply
        // stays off so startup never applies a package.
        VelopackApp.Build().SetArgs([]).SetAutoApplyOnStartup(false)
            .SetLocator(new TestVelopackLocator("Rendara", "1.0.0", packages, null)).Run();
    }

    readonly string _dir = Directory.CreateTempSubdirectory("rendara-update").FullName;
    readonly string _feed, _log;

    public UpdateTests()
    {
        _feed = Directory.CreateDirectory(Path.Combine(_dir, "feed")).FullName;
        _log = Path.Combine(_dir, "Rendara.log");
        // Log.Path and the environment variable are process-wide. Dispose resets both, and the
        // collection keeps its tests from running in parallel.
        Log.Path = _log;
        Environment.SetEnvironmentVariable("RENDARA_UPDATE_URL", _feed);
    }

    public void Dispose()
    {
        Log.Path = null;
        Environment.SetEnvironmentVariable("RENDARA_UPDATE_URL", null);
        Directory.Delete(_dir, true);
    }

    void Release(string version, byte[] package, string sha1)
    {
        var name = "Rendara-" + version + "-full.nupkg";
        File.WriteAllBytes(Path.Combine(_feed, name), package);
        var feed = JsonSerializer.Serialize(new { Assets = new[] { new { PackageId = "Rendara", Version = version, Type = "Full", FileName = name, SHA1 = sha1, SHA256 = "", Size = package.Length } } });
        // The same feed is written for every channel name, so the lookup finds it on any OS the
        // tests run on.
        foreach (var channel in new[] { "win", "linux", "osx" }) File.WriteAllText(Path.Combine(_feed, "releases." + channel + ".json"), feed);
    }

    /// <summary>
    /// A missing log reads as "", the same as an empty one.
    /// </summary>
    string Logged => File.Exists(_log) ? File.ReadAllText(_log) : "";

    [Fact]
    public void TheSameVersionOnTheFeedStartsNormally()
    {
        // The feed offers the installed version, so CheckAndApply returns false and logs nothing.
        Release("1.0.0", [1, 2, 3], "7037807198C22A7D2B0807371D763779A84FDFCF");

        Assert.False(Update.CheckAndApply());
        Assert.Equal("", Logged);
    }

    [Fact]
    public void ANewerReleaseThatFailsItsChecksumIsLoggedAndStartupGoesOn()
    {
        // This package fails its checksum. The error must be logged, no update may start, and
        // CheckAndApply returns false.
        Release("2.0.0", [1, 2, 3], new string('0', 40));

        Assert.False(Update.CheckAndApply());
        Assert.Contains("Update check failed: ", Logged);
        Assert.DoesNotContain("Updating to", Logged);
    }
}
