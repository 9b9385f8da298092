using System.Windows;

namespace Rendara.Pages;

/// <summary>MemoryPage's setting row: title, description and a hint line, its control on the right.</summary>
internal static class UiKit
{
    public static UIElement SettingRow(string title, string sub, string hint, UIElement control)
    {
        var text = Ui.Stack(Ui.Text(title, 14, null, true), Ui.M(Ui.Muted(sub, 12.5), 0, 3, 0, 0), Ui.M(Ui.Text(hint, 11.5, "#5C5872"), 0, 6, 0, 0));
        // The text column takes the remaining width and keeps 16 px from the control, which sizes
        // to its content.
        return Ui.Add(Ui.Cols("*", "Auto"), Ui.M(text, 0, 0, 16, 0), Ui.At(control, 1));
    }
}
