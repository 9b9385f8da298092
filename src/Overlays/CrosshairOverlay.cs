/*
 * Draws a crosshair reticle onto a WPF canvas and keeps the overlay window centered on the
 * configured monitor. Apply renders the current settings at 160×160 with zoom 1, then calls
 * Position. Render builds the reticle in layers: arm segments are chosen per pack, the black
 * outline goes down first, then the colored body, then an optional center dot. Render is static
 * and takes its own size and zoom, so other canvases can reuse it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Rendara.Core;

namespace Rendara.Overlays;

/// <summary>Fixed center-screen reticle overlay.</summary>
public sealed class CrosshairOverlay : OverlayWindow
{
    /// <summary>
    /// Its 160×160 size matches the width and height that Apply passes to Render.
    /// </summary>
    private readonly Canvas _cv = new() { Width = 160, Height = 160 };
    /// <summary>
    /// Render compares Pack against these keys, and StyleNames holds a label at the same index.
    /// </summary>
    public static readonly string[] Styles       = ["Classic+", "Classic", "Dot", "Circle", "Tactical", "Sniper", "Bracket"];
    public static readonly string[] StyleNames   = ["Classic+ (outlined)", "T-shape", "Diagonal X", "Circle", "Tactical (ring+cross)", "Sniper", "Bracket"];

    public CrosshairOverlay() { Content = _cv; Apply(); }

    public override void Apply()
    {
        Render(_cv, App.Set.Crosshair, 160, 160, 1);
        Position();
    }

    protected override void Position()
    {
        // Without a window handle there is nothing to place yet, so nothing happens.
        if (Hwnd == IntPtr.Zero) return;
        var r = OverlayManager.Screen(App.Set.Crosshair.Monitor).Bounds;
        PhysSize(out var w, out var h);
        // Centers the physical size on the monitor; for a 1920-wide monitor and w = 160, x = Left
        // + 880.
        Native.Place(Hwnd, r.Left + (r.Width - w) / 2, r.Top + (r.Height - h) / 2, w, h);
    }

    /// <summary>Builds geometry onto a canvas. Three layers, like a real crosshair pack image:
    /// black outline (drawn thicker first) → color body → optional extras. <c>zoom</c> lets the
    /// profile live preview draw the same pack at panel scale.</summary>
    public static void Render(Canvas cv, CrosshairSettings c, double w, double h, double zoom)
    {
        // Clears the old children so each render replaces the previous reticle instead of stacking
        // on it.
        cv.Children.Clear();
        double cx = w / 2, cy = h / 2, s = c.Size * zoom, g = c.Gap * zoom;
        // Keeps strokes at least 1 unit thick at small zoom values.
        double th = Math.Max(1, c.Thick * zoom);
        Color body;
        // A color string that fails to parse falls back to lime.
        try { body = (Color)ColorConverter.ConvertFromString(c.Color)!; } catch { body = Colors.Lime; }
        body.A = (byte)(c.Opacity * 2.55);
        var col = new SolidColorBrush(body);
        var blk = new SolidColorBrush(Color.FromArgb((byte)(c.Opacity * 2.30), 0, 0, 0));

        // Primary arms as (x1,y1,x2,y2) segments.
        var segs = new List<Tuple<double, double, double, double>>();
        string pk = c.Pack;
        if (pk == "Classic")        // three arms: left, right, bottom
        {
            // With cx = 80, Size 10 and Gap 4, this left arm runs from x 66 to x 76.
            segs.Add(Tuple.Create(cx - g - s, cy, cx - g, cy));
            segs.Add(Tuple.Create(cx + g, cy, cx + g + s, cy));
            segs.Add(Tuple.Create(cx, cy + g, cx, cy + g + s));
        }
        else if (pk == "Dot")       // diagonal X
        {
            // Approximately 1/√2, so each diagonal arm measures s along the diagonal: with gap 4
            // and size 10, it runs from offset 2.83 to 9.9.
            double d = 0.7071;
            foreach (int sx in new[] { -1, 1 })
                foreach (int sy in new[] { -1, 1 })
                    segs.Add(Tuple.Create(cx + sx * g * d, cy + sy * g * d,
                                          cx + sx * (g + s) * d, cy + sy * (g + s) * d));
        }
        else if (pk == "Circle" || pk == "Tactical" || pk == "Bracket")
        {
            // Size 10 and gap 4 give r = 9, so the shape is 18×18 at cx − 9.
            double r = g + s / 2;
            System.Windows.Shapes.Shape ring;
            if (pk != "Bracket") { ring = new Ellipse { Width = r * 2, Height = r * 2 }; }
            else                 { ring = new Rectangle { Width = r * 2, Height = r * 2 }; }
            if (c.Outline) {
                System.Windows.Shapes.Shape rb;
                // The outline shape is 2 units larger and shifted 1 unit, so it stays centered on
                // the body shape.
                if (pk != "Bracket") { rb = new Ellipse { Width = r * 2 + 2, Height = r * 2 + 2 }; }
                else                 { rb = new Rectangle { Width = r * 2 + 2, Height = r * 2 + 2 }; }
                rb.Stroke = blk; rb.StrokeThickness = th + 2;
                Canvas.SetLeft(rb, cx - r - 1); Canvas.SetTop(rb, cy - r - 1); cv.Children.Add(rb); }
            ring.Stroke = col; ring.StrokeThickness = th;
            Canvas.SetLeft(ring, cx - r); Canvas.SetTop(ring, cy - r);
            cv.Children.Add(ring);
            // Each tick crosses the ring. With s = 10 and r = 9, arm = 6, so the left tick spans
            // cx − 15 to cx − 6.6.
            if (pk == "Tactical") { double arm = s * 0.6;
                segs.Add(Tuple.Create(cx - r - arm, cy, cx - r + arm * 0.4, cy));
                segs.Add(Tuple.Create(cx + r - arm * 0.4, cy, cx + r + arm, cy));
                segs.Add(Tuple.Create(cx, cy - r - arm, cx, cy - r + arm * 0.4));
                segs.Add(Tuple.Create(cx, cy + r - arm * 0.4, cx, cy + r + arm)); }
        }
        else if (pk != "Sniper")    // four-arm cross
        {
            segs.Add(Tuple.Create(cx - g - s, cy, cx - g, cy));
            segs.Add(Tuple.Create(cx + g, cy, cx + g + s, cy));
            segs.Add(Tuple.Create(cx, cy - g - s, cx, cy - g));
            segs.Add(Tuple.Create(cx, cy + g, cx, cy + g + s));
        }
        // Outlines are added before the body so the colored strokes paint on top.
        if (c.Outline)
            foreach (var sg in segs) cv.Children.Add(LineOf(sg, blk, th + 2, true));
        foreach (var sg in segs) cv.Children.Add(LineOf(sg, col, th, false));

        if (c.Dot || c.Pack == "Sniper")
        {
            // Sniper always gets a dot twice the stroke width; other packs use 1.4×, and the size
            // never drops below 2.
            double d = Math.Max(2, th * (c.Pack == "Sniper" ? 2.0 : 1.4));
            if (c.Outline) { var od = new Ellipse { Width = d + 2, Height = d + 2, Fill = blk };
                Canvas.SetLeft(od, cx - d / 2 - 1); Canvas.SetTop(od, cy - d / 2 - 1); cv.Children.Add(od); }
            var dot = new Ellipse { Width = d, Height = d, Fill = col };
            Canvas.SetLeft(dot, cx - d / 2); Canvas.SetTop(dot, cy - d / 2);
            cv.Children.Add(dot);
        }
    }

    private static Line LineOf(Tuple<double, double, double, double> seg, Brush b, double th, bool extend)
    {
        // 1px overshoot each end so the outline layer stays visible around the body.
        double x1 = seg.Item1, y1 = seg.Item2, x2 = seg.Item3, y2 = seg.Item4;
        if (extend)
        {
            double dx = x2 - x1, dy = y2 - y1, len = Math.Sqrt(dx * dx + dy * dy);
            // The zero-length check avoids dividing by zero. The unit vector extends each end by
            // exactly 1 unit, and flat caps keep that overshoot exact.
            if (len > 0) { dx /= len; dy /= len; x1 -= dx; y1 -= dy; x2 += dx; y2 += dy; }
        }
        return new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = b, StrokeThickness = th,
                          StrokeStartLineCap = PenLineCap.Flat, StrokeEndLineCap = PenLineCap.Flat,
                          SnapsToDevicePixels = true };
    }
}
