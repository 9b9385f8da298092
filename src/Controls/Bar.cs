/*
 * Paints a rounded full-width track and, over it, a rounded fill whose width follows Fraction.
 */
namespace Rendara.Controls;

using System.Windows;
using System.Windows.Media;

/// <summary>Rounded capacity bar filled to Fraction (0-1).</summary>
public sealed class Bar : FrameworkElement
{
    public Bar(double fraction) { Fraction = fraction; Height = 8; }

    public double Fraction;
    public Brush? Brush;

    protected override void OnRender(DrawingContext dc)
    {
        var track = new SolidColorBrush(Color.FromRgb(30, 30, 37));
        dc.DrawRoundedRectangle(track, null, new Rect(0, 0, ActualWidth, ActualHeight), ActualHeight / 2, ActualHeight / 2);
        // Fraction is clamped to 0-1, and the fill is never narrower than the height: width 200,
        // height 8, Fraction 0 gives 8.
        double w = Math.Max(ActualHeight, ActualWidth * Math.Max(0, Math.Min(1, Fraction)));
        dc.DrawRoundedRectangle(Brush ?? (Brush)Application.Current.FindResource(Strings.S.Accent),
            null, new Rect(0, 0, w, ActualHeight), ActualHeight / 2, ActualHeight / 2);
    }
}
