/*
 * Holds one game's settings as public get/set properties, a shape System.Text.Json can create and
 * fill. Properties absent from the JSON keep their initializer values, mostly true.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Rendara.Core;

/// <summary>A game recipe — which boosts + what to close, per game.</summary>
public sealed class GameProfile
{
    public string Name { get; set; }
    public string Exe { get; set; }
    public bool Enabled { get; set; } = true;
    public bool PowerPlan { get; set; } = true;
    public bool FreeRam { get; set; } = true;
    public bool PauseUpdates { get; set; } = true;
    public bool HighPriority { get; set; } = true;
    public long CoreMask { get; set; } = 0;
    public bool CloseLeaks { get; set; } = true;
    public bool ReopenApps { get; set; } = true;
    /// <summary>
    /// Starts as an empty list, so a new profile is never null here unless the JSON sets it so.
    /// </summary>
    public List<string> CloseApps { get; set; } = new();
}
