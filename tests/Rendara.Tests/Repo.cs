using System.IO;

namespace Rendara.Tests;

/// <summary>The repository the tests run in, found upward from the test binaries.</summary>
static class Repo
{
    static readonly string Root = Find();

    static string Find()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "stubs", "reg"))) return d.FullName;
        throw new DirectoryNotFoundException("stubs/reg");
    }

    /// <summary>A path below the repository root, e.g. At("stubs", "lrclib.js").</summary>
    public static string At(params string[] parts) => Path.Combine([Root, .. parts]);

    /// <summary>Puts stubs/ first on PATH (once), so the engine finds the stand-ins (reg) before anything else.</summary>
    public static void StubsFirstOnPath()
    {
        var stubs = At("stubs");
        var path = Environment.GetEnvironmentVariable("PATH") ?? "";
        if (!path.StartsWith(stubs + Path.PathSeparator)) Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
    }
}
