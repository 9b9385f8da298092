using System.Windows;
using System.Windows.Controls;
using Rendara.Widgets;

namespace Rendara.Pages;

/// <summary>MemoryPage's card pieces: a setting with a hint line, dividers and the card around a list (Cards').</summary>
internal static class UiKit
{
    public static UIElement SettingRow(string title, string sub, string hint, UIElement control)
    {
        var text = Ui.Stack(Ui.Text(title, 14, null, true), Ui.M(Ui.Muted(sub, 12.5), 0, 3, 0, 0), Ui.M(Ui.Text(hint, 11.5, "#5C5872"), 0, 6, 0, 0));
        return Ui.Add(Ui.Cols("*", "Auto"), Ui.M(text, 0, 0, 16, 0), Ui.At(control, 1));
    }

    public static void AddSep(StackPanel panel) => Cards.AddDivider(panel);

    public static UIElement Section(StackPanel body) => Cards.Card(body);
}
