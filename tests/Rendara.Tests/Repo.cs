using System.Diagnostics;
using System.IO;

namespace Rendara.Tests;

/// <summary>The repository the tests run in, found upward from the test binaries.</summary>
static class Repo
{
    /// <summary>
    /// Computed on first use of Repo; if stubs/reg is found nowhere, that use and every later one
    /// throws.
    /// </summary>
    static readonly string Root = Find();

    static string Find()
    {
        // Walks from the test binaries' folder up to the filesystem root, and the nearest folder
        // holding stubs/reg wins.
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
        // Calling this again is harmless, because stubs is added only when it is not already the
        // first PATH entry.
        if (!path.StartsWith(stubs + Path.PathSeparator)) Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
    }
}

/// <summary>The program's string table aba.ahi, which is internal: its strings by id.</summary>
static class AbaAhi
{
    /// <summary>
    /// Uses reflection because the type is internal. A missing type or method id throws
    /// NullReferenceException.
    /// </summary>
    public static string A(string id) => (string)typeof(T).Assembly.GetType("aba.ahi")!.GetMethod(id)!.Invoke(null, null)!;
}

/// <summary>A Node stand-in from stubs/ (node stubs/&lt;script&gt; args), and the address it prints on its first line.</summary>
public class NodeStandIn : IDisposable
{
    private readonly Process _node;
    public string Url { get; }

    public NodeStandIn(string script, params string[] args)
    {
        var start = new ProcessStartInfo("node") { ArgumentList = { Repo.At("stubs", script) }, RedirectStandardOutput = true };
        foreach (var arg in args) start.ArgumentList.Add(arg);
        _node = Process.Start(start)!;
        string line = _node.StandardOutput.ReadLine()!;
        Url = line[line.IndexOf("http://", StringComparison.Ordinal)..];
    }

    public virtual void Dispose()
    {
        // Dispose alone would leave the node process running.
        _node.Kill();
        _node.Dispose();
    }
}
