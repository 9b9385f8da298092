/*
 * Draws a scrolling line chart of a list of numbers entirely in OnRender, with no child elements.
 * Callers hand it a list through Set, which stores it and requests a redraw. Mouse handlers record
 * the pointer position so that each render can add a hover tooltip. Every render recomputes the
 * scale, margins and point positions from the current fields. It then draws the grid, fill, curve,
 * mean line, newest-value badge and tooltip in that order, so later items paint over earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Rendara.Controls
{
    // Streaming trend graph: smoothed spline with a fading gradient fill, labelled
    // mean + current-value markers, faint grid, and hover scrub showing value and age
    public sealed class SparkGraph : FrameworkElement
    {
        private static readonly Typeface normalFace = new Typeface(new FontFamily(aba.ahi.Gw()), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        private static readonly Typeface boldFace = new Typeface(new FontFamily(aba.ahi.Gw()), FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);
        /// <summary>
        /// Pointer position in this element's coordinates, or null when the mouse is outside; it is
        /// only read while rendering.
        /// </summary>
        private Point? hover;

        public IList<double> Data = new List<double>();
        /// <summary>
        /// A Max above zero fixes the top of the scale; zero or below makes each render scale to
        /// the data. SampleSeconds turns a distance in samples into the age shown on hover.
        /// </summary>
        public double Max = 100d, SampleSeconds = 1d, LineWidth = 2d;
        // Minimum number of horizontal slots; longer data is spread over its own count.
        public int Slots = 60;
        public bool Fill = true, Grid = true, Labels = true;
        public string Unit = aba.ahi.aO();
        // Tinted once when the graph is created.
        public Color LineColor = AppLook.Tint(Color.FromRgb(139, 92, 246));

        public SparkGraph()
        {
            // Each move stores the position and forces a full re-render; leaving clears it so the
            // tooltip disappears.
            MouseMove += delegate (object sender, MouseEventArgs args) { hover = args.GetPosition(this); InvalidateVisual(); };
            MouseLeave += delegate { hover = null; InvalidateVisual(); };
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so later changes to it show on the next
        /// render; assigning the Data field directly does not trigger a redraw.
        /// </summary>
        public void Set(IList<double> data)
        {
            Data = data;
            InvalidateVisual();
        }

        private FormattedText Text(string text, double size, Brush brush, bool bold = false)
        {
            // PixelsPerDip from the element's current DPI keeps text sharp on scaled displays.
            return new FormattedText(text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, bold ? boldFace : normalFace, size, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        // frozen brush, tinted through the app look
        private static SolidColorBrush Tinted(byte alpha, byte red, byte green, byte blue)
        {
            return Frozen(alpha, AppLook.Tint(Color.FromArgb(alpha, red, green, blue)));
        }

        // frozen brush from a ready colour
        private static SolidColorBrush Frozen(byte alpha, Color color)
        {
            SolidColorBrush brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        private static SolidColorBrush Raw(byte alpha, byte red, byte green, byte blue)
        {
            SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(alpha, red, green, blue));
            brush.Freeze();
            return brush;
        }

        protected override void OnRender(DrawingContext dc)
        {
            double width = ActualWidth, height = ActualHeight;
            // Painting a transparent background makes the whole area hit-testable, so MouseMove
            // keeps firing over empty parts of the graph.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, width, height));
            // Below 10 px in either direction nothing is drawn beyond that hit-test background.
            if (width < 10 || height < 10)
            {
                return;
            }
            // scale and plot area
            double scaleMax = Max > 0 ? Max : Math.Max(1d, (Data?.DefaultIfEmpty(1).Max() ?? 1d) * 1.15);
            // Labels reserve 40 px on the left for grid values and 54 px on the right for the
            // newest-value badge; without labels only a 3 px top and bottom inset remains. The
            // scale just above uses Max when positive, otherwise 1.15 times the largest sample
            // with a floor of 1, so data peaking at 80 gives 92.
            double left = Labels ? 40d : 0d, right = Labels ? 54d : 0d; double top = Labels ? 8d : 3d, bottom = Labels ? 8d : 3d;
            // Both sizes are floored at 10 px. The value-to-y mapping that follows clamps values
            // to 0..scaleMax: with top 8, plotHeight 200 and scale 100, a value of 50 lands at y
            // 108 and 150 pins to y 8.
            double plotWidth = Math.Max(10d, width - left - right), plotHeight = Math.Max(10d, height - top - bottom);
            // value to y
            Func<double, double> toY = delegate (double value) { return top + plotHeight - Math.Min(scaleMax, Math.Max(0d, value)) / scaleMax * plotHeight; };
            // grid
            Brush labelBrush = Raw(255, 94, 90, 112);
            if (Grid)
            {
                Pen dashPen = new Pen(Raw(255, 31, 29, 40), 1d) { DashStyle = new DashStyle(new double[] { 3, 4 }, 0) };
                dashPen.Freeze();
                Pen basePen = new Pen(Raw(255, 38, 35, 50), 1d);
                basePen.Freeze();
                // Five lines at 0, 25, 50, 75 and 100 percent of the scale; the zero line is solid
                // and the rest dashed.
                for (int row = 0; row <= 4; row = row + 1)
                {
                    double rowValue = scaleMax * row / 4d;
                    // Rounding and then adding half a pixel centres the 1 px line on a device
                    // pixel so it is not blurred across two rows.
                    double rowY = Math.Round(toY(rowValue)) + 0.5;
                    dc.DrawLine(row == 0 ? basePen : dashPen, new Point(left, rowY), new Point(left + plotWidth, rowY));
                    if (Labels)
                    {
                        FormattedText rowText = Text(Math.Round(rowValue).ToString(System.Globalization.CultureInfo.InvariantCulture) + Unit, 10.5, labelBrush);
                        // Labels are right-aligned 10 px left of the plot and vertically centred
                        // on their line.
                        dc.DrawText(rowText, new Point(left - 10 - rowText.Width, rowY - rowText.Height / 2));
                    }
                }
            }
            // samples
            System.Collections.Generic.IList<double> samples = Data;
            // Fewer than two samples cannot form a line and leave no spacing to compute, so only a
            // centred message is shown, and only when labels are on.
            if (samples == null || samples.Count < 2)
            {
                if (Labels)
                {
                    FormattedText emptyText = Text(aba.ahi.My(), 12, labelBrush);
                    dc.DrawText(emptyText, new Point(left + (plotWidth - emptyText.Width) / 2, top + (plotHeight - emptyText.Height) / 2));
                }
                return;
            }
            // points, newest at the right edge
            int slots = Math.Max(Slots, samples.Count);
            // Spacing comes from at least Slots positions, so short data sits against the right
            // edge and grows leftward. With plotWidth 590, Slots 60 and 30 samples, step is 10 and
            // the oldest point lies 290 px left of the newest; more than 60 samples shrink the
            // step to fit them all.
            double step = plotWidth / (slots - 1);
            List<Point> points = new List<Point>(samples.Count);
            for (int index = 0; index < samples.Count; index++)
            {
                points.Add(new Point(left + plotWidth - (samples.Count - 1 - index) * step, toY(samples[index])));
            }
            // smoothed line
            StreamGeometry line = new StreamGeometry();
            using (StreamGeometryContext ctx = line.Open())
            {
                ctx.BeginFigure(points[0], false, false);
                for (int index = 1; index < points.Count; index = index + 1)
                {
                    double midX = (points[index - 1].X + points[index].X) / 2;
                    // Both control points share the midpoint x and take the y of their own end,
                    // giving flat tangents at every sample, so the curve's y stays between
                    // neighbouring values and never overshoots them.
                    ctx.BezierTo(new Point(midX, points[index - 1].Y), new Point(midX, points[index].Y), points[index], true, true);
                }
            }
            line.Freeze();
            // fading gradient fill
            if (Fill)
            {
                StreamGeometry area = new StreamGeometry();
                using (StreamGeometryContext areaCtx = area.Open())
                {
                    // The fill shape starts on the plot floor under the first point, rises to it,
                    // follows the same curves unstroked, then drops back to the floor and closes.
                    areaCtx.BeginFigure(new Point(points[0].X, top + plotHeight), true, true);
                    areaCtx.LineTo(points[0], false, false);
                    for (int index = 1; index < points.Count; index = index + 1)
                    {
                        double midX = (points[index - 1].X + points[index].X) / 2;
                        areaCtx.BezierTo(new Point(midX, points[index - 1].Y), new Point(midX, points[index].Y), points[index], false, true);
                    }
                    areaCtx.LineTo(new Point(points[points.Count - 1].X, top + plotHeight), false, false);
                }
                area.Freeze();
                // Angle 90 runs the gradient from top to bottom, from alpha 90 of the line colour
                // to fully transparent.
                LinearGradientBrush areaBrush = new LinearGradientBrush(Color.FromArgb(90, LineColor.R, LineColor.G, LineColor.B), Color.FromArgb(0, LineColor.R, LineColor.G, LineColor.B), 90);
                areaBrush.Freeze();
                dc.DrawGeometry(areaBrush, null, area);
            }
            // Angle 0 runs the stroke gradient left to right, from the darker to the lighter base
            // colour, so the newest end gets the lighter one.
            LinearGradientBrush lineBrush = new LinearGradientBrush(AppLook.Tint(Color.FromRgb(109, 40, 217)), AppLook.Tint(Color.FromRgb(196, 181, 253)), 0d); lineBrush.Freeze();
            dc.DrawGeometry(null, new Pen(lineBrush, LineWidth) { LineJoin = PenLineJoin.Round, StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round }, line);
            // Without labels the mean line, badge and hover tooltip are all skipped.
            if (!Labels)
            {
                return;
            }
            // average line with label
            double mean = samples.Average();
            double meanY = Math.Round(toY(mean)) + 0.5;
            Pen meanPen = new Pen(Tinted(150, 167, 139, 250), 1d) { DashStyle = new DashStyle(new double[] { 6, 4 }, 0) };
            // The mean line starts at the oldest point, not the plot's left edge, so it covers
            // only the span that has data.
            dc.DrawLine(meanPen, new Point(points[0].X, meanY), new Point(left + plotWidth, meanY));
            FormattedText meanText = Text(aba.ahi.MZ() + Math.Round(mean).ToString() + Unit, 10.5, Tinted(220, 167, 139, 250));
            // Its label sits 2 px above the line unless that would cross the top of the plot; in
            // that case it goes 2 px below.
            double meanTextY = meanY - meanText.Height - 2 < top ? meanY + 2 : meanY - meanText.Height - 2;
            dc.DrawText(meanText, new Point(Math.Max(points[0].X, left) + 4, meanTextY));
            // newest value marker
            Point last = points[points.Count - 1];
            dc.DrawEllipse(Raw(60, LineColor.R, LineColor.G, LineColor.B), null, last, 9, 9);
            dc.DrawEllipse(Tinted(255, 196, 181, 253), new Pen(Raw(255, 18, 16, 26), 2), last, 4.5, 4.5);
            FormattedText lastText = Text(Math.Round(samples[samples.Count - 1]).ToString() + Unit, 12.5, Brushes.White, true);
            // The badge sits in the right margin, 10 px past the plot, vertically centred on the
            // newest point. It is clamped to stay between the element's top and bottom edges.
            Rect badge = new Rect(left + plotWidth + 10, Math.Max(0, Math.Min(height - lastText.Height - 6, last.Y - (lastText.Height + 6) / 2)), lastText.Width + 14, lastText.Height + 6);
            dc.DrawRoundedRectangle(Tinted(255, 109, 40, 217), null, badge, 7, 7);
            dc.DrawText(lastText, new Point(badge.X + 7, badge.Y + 3));
            // hover value
            if (hover.HasValue && hover.Value.X >= points[0].X - step / 2 && hover.Value.X <= left + plotWidth + 2)
            {
                // The hover range above runs from half a step before the oldest point to 2 px past
                // the plot. The nearest sample is found by rounding: with the first point at 340
                // and a step of 10, x 367 gives 2.7, so index 3; clamping catches the edges.
                int hoverIndex = (int)Math.Round((hover.Value.X - points[0].X) / step);
                hoverIndex = Math.Max(0, Math.Min(points.Count - 1, hoverIndex));
                Point hoverPoint = points[hoverIndex];
                Pen hoverPen = new Pen(Tinted(110, 196, 181, 253), 1d);
                dc.DrawLine(hoverPen, new Point(Math.Round(hoverPoint.X) + 0.5, top), new Point(Math.Round(hoverPoint.X) + 0.5, top + plotHeight));
                dc.DrawEllipse(Tinted(255, 196, 181, 253), new Pen(Raw(255, 18, 16, 26), 2), hoverPoint, 4, 4);
                // Age counts samples back from the newest: with 30 samples, index 3 is 26 samples
                // old, which is 26 seconds at one sample per second. Zero uses a separate text.
                int secondsAgo = (int)Math.Round((points.Count - 1 - hoverIndex) * SampleSeconds);
                FormattedText valueText = Text(Math.Round(samples[hoverIndex]).ToString() + Unit, 13, Brushes.White, true);
                FormattedText timeText = Text(secondsAgo == 0 ? aba.ahi.mA() : secondsAgo.ToString() + aba.ahi.Mz(), 10.5, Raw(255, 142, 138, 163));
                double tipWidth = Math.Max(valueText.Width, timeText.Width) + 18, tipHeight = valueText.Height + timeText.Height + 10;
                // The tooltip goes 12 px right of the point, or flips to the left when it would
                // run past the plot's right edge.
                double tipX = hoverPoint.X + 12 + tipWidth > left + plotWidth ? hoverPoint.X - 12 - tipWidth : hoverPoint.X + 12;
                // Vertically it is centred on the point and clamped inside the plot.
                double tipY = Math.Max(top, Math.Min(top + plotHeight - tipHeight, hoverPoint.Y - tipHeight / 2));
                dc.DrawRoundedRectangle(Raw(245, 22, 19, 33), new Pen(Raw(255, 58, 44, 102), 1d), new Rect(tipX, tipY, tipWidth, tipHeight), 8, 8);
                dc.DrawText(valueText, new Point(tipX + 9, tipY + 4));
                dc.DrawText(timeText, new Point(tipX + 9, tipY + 5 + valueText.Height));
            }
        }
    }
}
