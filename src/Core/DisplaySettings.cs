/*
 * Holds four integer colour settings with their defaults, and IsDefault tells whether all four
 * still hold those defaults.
 */
using System.Text.Json.Serialization;

namespace Rendara.Core;

/// <summary>Saved monitor colour settings (Settings.Display), applied by DisplayColor.</summary>
public sealed class DisplaySettings
{
    public int Brightness { get; set; } = 0;    // -50..50
    public int Contrast { get; set; } = 100;    // 50..150 %
    public int Gamma { get; set; } = 100;       // 50..200 (1.00 = 100)
    public int Vibrance { get; set; } = 50;     // 50..100 %, 50 = driver default

    /// <summary>
    /// Left out of the saved JSON because it is derived from the four values.
    /// </summary>
    [JsonIgnore]
    public bool IsDefault => Brightness == 0 && Contrast == 100 && Gamma == 100 && Vibrance == 50;
}
