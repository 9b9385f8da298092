namespace Rendara.Pages;

/// <summary>Tweak category shown on the Debloat page (the catalog's "cat").</summary>
public static class Tweaks
{
    /// <summary>
    /// Must stay identical to the catalog's category text, including spaces and the ampersand.
    /// </summary>
    public const string Win32Compat = "Privacy & Bloat";
}
