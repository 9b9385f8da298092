namespace Rendara.Pages;

/// <summary>Colours of the welcome overlay (Ui.B); L0 is the fill of its cards.</summary>
public static class C
{
    /// <summary>
    /// Eight hex digits give ARGB, so the overlay is slightly translucent; the six-digit colours
    /// are fully opaque.
    /// </summary>
    public const string Overlay = "#F20D0B12";
    public const string Text = "#D8D4E8";
    public const string Up = "#F2F0F8";
    public const string Down = "#6F6A84";
    public const string Surface = "#1F1A28";
    public const string L0 = "#161318";
    public const string L1 = "#332D42";
    public const string Ok = "#34D399";
    public const string Stop = "#F87171";
}
