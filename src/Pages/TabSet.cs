/*
 * Pairs a horizontal bar of tab radio buttons with a grid host whose panels are stacked, with one
 * visible at a time. Checking a button calls Show, which records Current, checks that button,
 * shows only its panel, fades it in and raises Switched. Because Current is set before IsChecked,
 * the Checked event that re-enters Show returns at once.
 */
using System.Windows;
using System.Windows.Controls;
using Rendara.Core;
using Rendara.Lang;

namespace Rendara.Pages;

public sealed class TabSet
{
    public readonly StackPanel Bar = new() { Orientation = Orientation.Horizontal };
    public readonly Grid Host = new();
    private readonly Dictionary<string, FrameworkElement> _panels = new();
    private readonly Dictionary<string, RadioButton> _buttons = new();

    public event System.Action<string>? Switched;

    public string? Current;

    public TabSet(IList<string> names)
    {
        // A GUID in the group name, new for each instance, keeps the buttons of separate TabSets
        // from unchecking each other.
        string group = Language.I_Tab_x0x0x + Guid.NewGuid().ToString(Language.N_X2);
        foreach (var name in names)
        {
            var btn = new RadioButton { Style = Ui.St("Tab"), GroupName = group, Content = name };
            btn.Checked += (_, _) => Show(name);
            _buttons[name] = btn; Bar.Children.Add(btn);
        }
    }

    public void Add(string name, FrameworkElement panel)
    {
        _panels[name] = panel; panel.Visibility = Visibility.Collapsed; Host.Children.Add(panel);
    }

    public void Show(string name)
    {
        if (Current == name) return;
        Current = name;
        // The name must be one of those passed to the constructor, or the indexer throws.
        if (_buttons[name].IsChecked != true) _buttons[name].IsChecked = true;
        foreach (var kv in _panels) kv.Value.Visibility = kv.Key == name ? Visibility.Visible : Visibility.Collapsed;
        if (_panels.TryGetValue(name, out var p)) Ui.FadeIn(p, dy: 10, ms: 220, delayMs: 0);
        Switched?.Invoke(name);
    }
}
