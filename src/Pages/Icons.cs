namespace Rendara.Pages;

/// <summary>Page and row glyphs (Segoe Fluent Icons).</summary>
public static class Icons
{
    public const string Startup = "\uE7E8";
    public const string Stutter = "\uE9D9";
}
