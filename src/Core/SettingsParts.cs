using System;
using System.Collections.Generic;

namespace Rendara.Core;

// The sections of settings.json (see Settings); System.Text.Json fills them, so public get/set only.

public sealed class AppSettings
{
    public string WinVersion { get; set; } = "";            // "" = detect, "10", "11"
    public List<string> Excluded { get; set; } = new();     // tweak ids left out of the full set
    public List<string> Included { get; set; } = new();     // noFull tweak ids taken into it
    public List<string> PendingRestart { get; set; } = new();
    /// <summary>
    /// Paired with PendingRestart. The list is meaningful only for the boot this stamp records.
    /// </summary>
    public long RestartBootStamp { get; set; }              // boot the PendingRestart list belongs to
    public bool Animations { get; set; } = true;
    public bool Detective { get; set; }                     // stutter detective running
    public bool Collapsed { get; set; }                     // compact sidebar
    public bool Tray { get; set; } = true;                  // close to tray while overlays/profiles work
    public string? DiscordAvatarCache { get; set; }
    public string DiscordUsername { get; set; } = "";
    public bool BoostAggressive { get; set; }
    public bool Welcomed { get; set; }
    public string BgImage { get; set; } = "";               // "" = no background image
    public int BgStrength { get; set; } = 30;               // 5..100 %
    public int CardOpacity { get; set; } = 100;             // 30..100 %
    public bool AutoClean { get; set; }
    public int AutoCleanDays { get; set; } = 7;             // 1, 7 or 30
    /// <summary>
    /// Stays DateTime.MinValue until first written.
    /// </summary>
    public DateTime LastAutoClean { get; set; }
    public bool AutoRam { get; set; }
    public int AutoRamPct { get; set; } = 85;               // 60..95 %
    public bool AlertsOn { get; set; } = true;
    public int AlertCpuTemp { get; set; } = 90;             // 60..105 °C
    public int AlertGpuTemp { get; set; } = 85;             // 60..100 °C
    public int AlertRam { get; set; } = 90;                 // 70..99 %
}

public sealed class CrosshairSettings
{
    public bool On { get; set; }
    /// <summary>
    /// These defaults are what a fresh install, or a file lacking the key, ends up with.
    /// </summary>
    public string Pack { get; set; } = "Classic+";          // one of CrosshairOverlay.Styles
    public string Color { get; set; } = "#00FF5A";        // a Ui.Swatches colour
    public int Size { get; set; } = 10;                     // 2..40
    public int Gap { get; set; } = 4;                       // 0..20
    public int Thick { get; set; } = 2;                     // 1..8
    public int Opacity { get; set; } = 100;                 // 20..100
    public bool Outline { get; set; } = true;
    public bool Dot { get; set; }
    public int Monitor { get; set; }                        // display to show it on
    public List<string> OffIn { get; set; } = new();        // game presets it hides in
}

public sealed class OverlaySettings
{
    public bool On { get; set; }
    public string Corner { get; set; } = "tl";              // "tr", "tl", "br", "bl"
    public int Scale { get; set; } = 100;                   // 70..160 %
    public int Opacity { get; set; } = 85;                  // 30..100
    public bool ShowFps { get; set; } = true;
    public bool ShowLows { get; set; } = true;
    public bool ShowFrameTime { get; set; }
    public bool ShowGraph { get; set; } = true;
    public bool ShowCpu { get; set; } = true;
    public bool ShowGpu { get; set; } = true;
    public bool ShowTemps { get; set; } = true;
    public bool ShowRam { get; set; } = true;
    public bool ShowVram { get; set; }
    public bool Horizontal { get; set; }
}

/// <summary>One FPS measurement (FPS page history, before/after proof).</summary>
public sealed class BenchRecord
{
    public DateTime Date { get; set; }
    public string App { get; set; } = "";
    public string Label { get; set; } = "";
    public double Avg { get; set; }
    public double Low1 { get; set; }
    public double Low01 { get; set; }
    public double Min { get; set; }
    public double Max { get; set; }
    /// <summary>
    /// Number of frames the measurement was taken over.
    /// </summary>
    public int Frames { get; set; }
}
