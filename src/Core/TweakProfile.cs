namespace Rendara.Core;

using System.Text.Json;

/// <summary>
/// Named selection of tweaks.
/// </summary>
public sealed class TweakProfile
{
    public string Name { get; set; } = Strings.S.None;
    /// <summary>
    /// Starts as an empty list rather than null, so a new profile has no tweaks.
    /// </summary>
    public List<string> On { get; set; } = [];
}
