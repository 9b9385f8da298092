/*
 * Holds all persisted user state and round-trips it as indented JSON at the path in FilePath. Load
 * and Save catch and log every exception. A missing, unreadable or corrupt file therefore yields
 * default settings, and a failed save loses changes without throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Rendara.Core;

public sealed class Settings
{
    /// <summary>
    /// Set this before use. With the empty default, Load finds no file and returns defaults, and
    /// Save only logs an error.
    /// </summary>
    public static string FilePath = "";
    static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

    public CrosshairSettings Crosshair { get; set; } = new();
    public KeysSettings Keys { get; set; } = new();
    public OverlaySettings Overlay { get; set; } = new();
    public AppSettings App { get; set; } = new();
    public DisplaySettings Display { get; set; } = new();
    public List<string> GameSetups { get; set; } = new();
    public long TotalCleanedBytes { get; set; }
    public long TotalRamFreedMB { get; set; }
    public int OptimizeRuns { get; set; }
    public List<TweakProfile> TweakProfiles { get; set; } = new();
    public List<SessionRecord> Sessions { get; set; } = new();
    public List<HistoryEntry> History { get; set; } = new();
    public string Accent { get; set; } = "Violet";
    public List<GameProfile> Profiles { get; set; } = new();
    public List<BenchRecord> Benchmarks { get; set; } = new();
    public BenchRecord? ProofBefore { get; set; }

    public static Settings Load()
    {
        // A file containing JSON null deserializes to null, hence the fallback to fresh defaults.
        try { if (File.Exists(FilePath)) return JsonSerializer.Deserialize<Settings>(File.ReadAllText(FilePath), Options) ?? new Settings(); } catch (Exception ex) { Log.Write("settings load: " + ex.Message); }
        return new Settings();
    }

    public void Save()
    {
        try { File.WriteAllText(FilePath, JsonSerializer.Serialize(this, Options)); } catch (Exception ex) { Log.Write("settings save: " + ex.Message); }
    }
}
