/*
 * Draws a circular gauge: a full-circle track, a clockwise arc from the top covering Value percent
 * of the circle, and centered Text with an optional smaller Caption beneath it. Animate clamps the
 * target, stores Text, and then either eases the Value dependency property or sets it directly.
 * Because Value is registered with AffectsRender, each change repaints through OnRender.
 */
namespace Rendara.Controls;

using System.Windows;
using System.Windows.Media;

/// <summary>
/// Circular gauge (value 0-100) with centered text and an optional
/// caption. The animated Value is rendered live.
/// </summary>
public sealed class RingGauge : FrameworkElement
{
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(double), typeof(RingGauge),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

    private static readonly Typeface Bold = new(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
    private static readonly Typeface Semi = new(new FontFamily(Strings.S.FontUi), FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);

    public double Thickness = 9;
    public Brush? Fill;
    public Brush Track = new SolidColorBrush(Color.FromRgb(29, 29, 36));
    public string? Text = Strings.S.None;
    public string? Caption = Strings.S.None;
    public double TextSize = 24;
    public Brush TextBrush = Brushes.White;

    public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    /// <summary>
    /// Smooth change to target (0-100) + text. An unchanged value and
    /// text start no animation.
    /// </summary>
    public void Animate(double to, string text)
    {
        to = Math.Max(0, Math.Min(100, to));
        // Skips only when the text is unchanged, a previous target exists, and the new target is
        // within half a point of it; the first call always proceeds because _from starts as NaN.
        if (text == Text && !double.IsNaN(_from) && Math.Abs(to - _from) < 0.5) return;
        double from = double.IsNaN(_from) ? 0 : _from;
        Text = text;
        _from = to;
        // Small moves are set directly: a fresh 380 ms ease for every
        // one-point change would still be running when the next sample
        // lands and make the gauge visibly backtrack.
        if (App.Animations && Math.Abs(to - from) >= 4)
            BeginAnimation(ValueProperty, new System.Windows.Media.Animation.DoubleAnimation(to, TimeSpan.FromMilliseconds(380))
                { EasingFunction = new System.Windows.Media.Animation.CubicEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut } });
        else
        {
            // Passing null removes any running animation, so the local value set next takes effect
            // instead of being overridden by the animation.
            BeginAnimation(ValueProperty, null);
            Value = to;
        }
        InvalidateVisual();
    }

    protected override void OnRender(DrawingContext dc)
    {
        double size = Math.Min(ActualWidth, ActualHeight);
        if (size <= 0) return;
        var c = new Point(ActualWidth / 2, ActualHeight / 2);
        // The radius keeps half the stroke thickness plus one pixel inside the smaller side: size
        // 100 and thickness 9 give 100/2 - 4.5 - 1 = 44.5.
        double r = size / 2 - Thickness / 2 - 1;
        dc.DrawEllipse(null, new Pen(Track, Thickness), c, r, r);

        double v = Math.Max(0, Math.Min(100, Value));
        if (v > 0.3)
        {
            // The angle is measured from 12 o'clock in radians and capped just under 360 degrees
            // so a full gauge still has distinct arc endpoints: Value 25 gives 90 degrees,
            // pointing right.
            double a = Math.Min(359.99, v * 3.6) * Math.PI / 180;
            var p0 = new Point(c.X, c.Y - r);
            var p1 = new Point(c.X + r * Math.Sin(a), c.Y - r * Math.Cos(a));
            var g = new StreamGeometry();
            using (var gc = g.Open())
            {
                gc.BeginFigure(p0, false, false);
                // The large-arc flag is set above 50, that is beyond 180 degrees; otherwise the
                // shorter arc between the same two points would be drawn.
                gc.ArcTo(p1, new Size(r, r), 0, v > 50, SweepDirection.Clockwise, true, false);
            }
            g.Freeze();
            dc.DrawGeometry(null, new Pen(Fill ?? (Brush)Application.Current.FindResource(Strings.S.Cpu), Thickness)
                { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round }, g);
        }

        var dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
        var ft = new FormattedText(Text ?? Strings.S.None, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Bold, TextSize, TextBrush, dpi);
        // With a caption the main text is lifted 6 pixels, and the caption is placed 2 pixels
        // above the main text's bottom edge.
        double y = c.Y - ft.Height / 2 - (!string.IsNullOrEmpty(Caption) ? 6 : 0);
        dc.DrawText(ft, new Point(c.X - ft.Width / 2, y));
        if (!string.IsNullOrEmpty(Caption))
        {
            var cap = new FormattedText(Caption, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Semi, 10, new SolidColorBrush(Color.FromRgb(139, 139, 150)), dpi);
            dc.DrawText(cap, new Point(c.X - cap.Width / 2, y + ft.Height - 2));
        }
    }

    private double _from = double.NaN;
}
