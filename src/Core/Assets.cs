using System;
using System.IO;
using System.Reflection;

namespace Rendara.Core;

/// <summary>
/// The app's folders: DataDir (ProgramData\Rendara) and, below it, a fresh random-named EngineDir per
/// run. The engine files (src/Engine, embedded in the assembly) are written there from the app itself,
/// so nothing left in a folder from an earlier run is ever executed.
/// </summary>
public static class Assets
{
    private const string Prefix = "Engine/";   // logical name of each embedded engine file

    public static string? DataDir { get; set; }

    public static string EngineDir { get; private set; } = "";

    private static string EngineRoot => Path.Combine(DataDir ?? Path.GetTempPath(), "engine");

    /// <summary>Creates a new random-named engine folder and makes it the EngineDir.</summary>
    public static void NewEngineDir()
    {
        EngineDir = Path.Combine(EngineRoot, Path.GetRandomFileName().Replace(".", ""));
        Directory.CreateDirectory(EngineDir);
    }

    /// <summary>Deletes every engine folder, this run's and any an earlier run left behind.</summary>
    public static void Wipe()
    {
        if (DataDir == null || !Directory.Exists(EngineRoot)) return;
        foreach (var dir in Directory.GetDirectories(EngineRoot))
        {
            try { Directory.Delete(dir, true); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { Log.Write("wipe " + dir + ": " + ex.Message); }
        }
    }

    /// <summary>Writes every embedded engine file into EngineDir. Throws when one can't be written.</summary>
    public static void Extract()
    {
        var asm = typeof(Assets).Assembly;
        foreach (var name in asm.GetManifestResourceNames())
            if (name.StartsWith(Prefix, StringComparison.Ordinal)) Write(asm, name);
    }

    /// <summary>Rewrites one engine file (by its name) into EngineDir; false when it can't.</summary>
    public static bool Restore(string fileName)
    {
        var asm = typeof(Assets).Assembly;
        var name = Array.Find(asm.GetManifestResourceNames(), n => Norm(n) == Prefix + fileName.Replace('\\', '/'));
        if (name == null) return false;
        try { Write(asm, name); return true; }
        catch (Exception ex) { Log.Write("restore " + fileName + ": " + ex.Message); return false; }
    }

    private static string Norm(string resource) => resource.Replace('\\', '/');

    private static void Write(Assembly asm, string resource)
    {
        var path = Path.Combine(EngineDir, Norm(resource).Substring(Prefix.Length));
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using var src = asm.GetManifestResourceStream(resource)!;
        using var dst = File.Create(path);
        src.CopyTo(dst);
    }
}
