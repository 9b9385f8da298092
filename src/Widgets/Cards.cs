/*
 * Builds the pieces of a card layout: a rounded bordered container that wraps a StackPanel,
 * dividers between sections, upper-cased label fields with values, and a header row made of an
 * icon tile, a title with subtitle, and an optional action. Brushes come from Res lookups or from
 * B.
 */
using System;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rendara.Core;
using static Rendara.Ui;

namespace Rendara.Widgets;

internal static class Cards
{
    public static Border Card(System.Windows.Controls.StackPanel content)
    {
        var card = new Border()
        {
            Background = Res<Brush>(aba.ahi.Y()),
            BorderBrush = Res<Brush>(aba.ahi.cA()),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(16)
        };
        card.Child = content;
        // ClipToBounds clips children to the rectangular layout bounds, not to the 16px rounded
        // corners.
        card.ClipToBounds = true;
        return card;
    }

    public static void AddDivider(System.Windows.Controls.StackPanel panel)
    {
        // Skipping an empty panel keeps a divider from ever being the first child, so dividers
        // only fall between content.
        if (panel.Children.Count > 0)
            panel.Children.Add(new Border() { Height = 1, Background = B(aba.ahi.ca()), Margin = new Thickness(18, 0, 18, 0) });
    }

    public static UIElement Field(string label, string value, string brush = null)
    {
        // A null or empty value shows fixed placeholder text and a null brush falls back to a
        // default; label must be non-null because it is upper-cased.
        return M<System.Windows.Controls.StackPanel>(Stack(Muted(label.ToUpperInvariant(), 10.5), M<System.Windows.Controls.TextBlock>(Text(string.IsNullOrEmpty(value) ? aba.ahi.an() : value, 14, brush ?? aba.ahi.Dm(),
            true), 0, 3, 0, 0)), 0, 0, 18, 12);
    }

    public static Border IconTile(string glyph)
    {
        var tile = new Border()
        {
            Width = 46,
            Height = 46,
            CornerRadius = new CornerRadius(13),
            Background = Res<Brush>(aba.ahi.CK()),
            BorderBrush = B(aba.ahi.Ck()),
            BorderThickness = new Thickness(1)
        };
        tile.Child = Glyph(glyph, 19, aba.ahi.BG());
        tile.Margin = new Thickness(0, 0, 16, 0);
        return tile;
    }

    public static UIElement Header(string glyph, string title, string subtitle, UIElement action = null)
    {
        // Column 0 takes the tile, column 1 the title and subtitle stack, and column 2 is left for
        // the optional action.
        var grid = Add(Cols(aba.ahi.BF(), aba.ahi.Bf(), aba.ahi.BF()), IconTile(glyph),
            At(VC(Stack(Text(title, 16, null, true, false), M<TextBlock>(Muted(subtitle, 12.5), 0, 2, 0, 0))), 1, 0));
        if (action != null)
        {
            ((FrameworkElement)action).VerticalAlignment = VerticalAlignment.Center;
            Add(grid, At(action, 2, 0));
        }

        grid.Margin = new Thickness(0, 0, 0, 16);
        return grid;
    }
}
