namespace Rendara.Pages;

/// <summary>Colours (Ui.B), card fill, badge tones and button kinds of the Hardware page.</summary>
public static class Pal
{
    public const string Blue = "#141A2B";
    public const string Red = "#F87171";
    public const string Green = "#34D399";
    public const string Amber = "#FBBF24";
    public const string TextHi = "#F2F0F8";
    public const string TextLo = "#6E6887";
    /// <summary>
    /// The washes are the colours above with alpha 0x1A, about 10% (26 of 255).
    /// </summary>
    public const string GreenWash = "#1A34D399";
    public const string RedWash = "#1AF87171";
    public const string AmberWash = "#1AFBBF24";
    /// <summary>
    /// From here on the values are resource and style keys, not colours.
    /// </summary>
    public const string Muted = "dim";
    public const string Orange = "warn";
    public const string CardOff = "SoftButton";
    public const string Accent = "AccentButton";
}
