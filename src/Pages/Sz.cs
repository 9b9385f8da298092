using System.Globalization;

namespace Rendara.Pages;

/// <summary>Grid lengths as Ui.Cols takes them.</summary>
public static class Sz
{
    public const string Star = "*";
    public const string Auto = "Auto";

    public static string Px(int px) => px.ToString(CultureInfo.InvariantCulture);
}
