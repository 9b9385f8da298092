namespace Rendara.Pages;

/// <summary>Card glyphs of the welcome overlay (the Home page uses the same ones).</summary>
public static class Glyphs
{
    /// <summary>
    /// Aliases of Keys constants, so both screens always show identical glyphs.
    /// </summary>
    public const string MagicWand = Keys.MagicW;
    public const string Target = Keys.TargetG;
}
