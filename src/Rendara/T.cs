namespace Rendara;

/// <summary>The string table under the names ExtraPage uses (the same ids and values as <c>aba.ahi</c>; constants, since
/// ExtraPage uses them as case labels), and the colours MemoryPage, KeyOverlay and GameSetup read.</summary>
public static class T
{
    public const string a = "";
    public const string b = "10";
    public const string aO = "%";
    public const string ap = "bad";
    public const string aQ = "Brand";
    public const string aq = "#FBBF24";
    public const string aR = "#F87171";
    public const string BF = "auto";
    public const string Bf = "*";
    public const string BM = "extra";
    public const string Bm = "#4ADE80";
    public const string Bu = "\uE7BA";
    public const string bf = "Key overlay";
    public const string bi = "Crosshair overlay";
    public const string bJ = "crosshair";
    public const string bK = "keys";
    public const string bV = "Mouse & keyboard";
    public const string bv = "mouse";
    public const string bW = "Windows tools";
    public const string bw = "tools";
    public const string bx = "drvup";
    public const string CO = "mid";
    public const string Co = "good";
    public const string cd = "AccentButton";
    public const string ck = "0.00";
    public const string cl = "0";
    public const string Dm = "#F2F0F8";

    // Palette ("#RRGGBB" / "#AARRGGBB", for Ui.B)
    public const string TextA = Dm;
    public const string TextB = "#908BA4";
    public const string TextD = "#5C5872";
    public const string Text = TextA;
    public const string Ink = "#121014";
    public const string Outline = "#332D42";
    public const string Red = aR;
    public const string Amber = aq;
    public const string Teal = "#2DD4BF";

    /// <summary>The dimmed backdrop behind a modal card.</summary>
    public static string Scrim() => "#B3000000";
}
