/*
 * Shows frame-rate and system readings from App.Fps.Latest and App.St.Latest in a rounded card.
 * Apply reads App.Set.Overlay, builds new labels and a new graph, lays out the enabled items
 * horizontally or vertically, then refreshes and repositions the window. A 250 ms DispatcherTimer
 * calls Update, which only rewrites the texts and the graph data. Position anchors the window to a
 * corner of the bounds from OverlayManager.Screen(-1).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rendara.Controls;
using Rendara.Core;

namespace Rendara.Overlays;

public sealed class PerfOverlay : OverlayWindow
{
    private readonly Border _card = new()
    {
        CornerRadius = new CornerRadius(10),
        Padding = new Thickness(12, 9, 12, 10)
    };

    // Named references so each tick only updates the texts and the graph
    private TextBlock _tbFps, _tbLow, _tbFrame, _tbCpu, _tbGpu, _tbRam, _tbVram, _tbApp;
    private SparkGraph _graph;

    /// <summary>
    /// Ticks four times a second on the dispatcher thread, so Update can touch the controls
    /// directly; the timer stops when the window closes.
    /// </summary>
    private System.Windows.Threading.DispatcherTimer _timer = new() { Interval = TimeSpan.FromMilliseconds(250) };

    public PerfOverlay()
    {
        Content = _card;
        Apply();

        _timer.Tick += (_, _) => Update();
        _timer.Start();
        Closed += (_, _) => _timer.Stop();
    }

    /// <summary>
    /// The 10-unit right margin spaces items in the horizontal layout; the vertical layout
    /// overwrites it.
    /// </summary>
    private static TextBlock Lbl(double size, string color, bool bold = true) => new()
    {
        FontSize = size,
        Foreground = Ui.B(color),
        FontWeight = bold ? FontWeights.SemiBold : FontWeights.Normal,
        Margin = new Thickness(0, 0, 10, 0),
        VerticalAlignment = VerticalAlignment.Center
    };

    public override void Apply()
    {
        var o = App.Set.Overlay;

        // Alpha is Opacity times 2.2 cast to a byte; for example, Opacity 100 gives 220.
        _card.Background = new SolidColorBrush(Color.FromArgb((byte)(o.Opacity * 2.2), 12, 12, 16));
        _card.BorderBrush = new SolidColorBrush(Color.FromArgb(96, 217, 180, 86));
        _card.BorderThickness = new Thickness(1);
        // Scale is a percentage, so 125 enlarges the card 1.25 times through layout, and
        // SizeToContent then resizes the window.
        _card.LayoutTransform = new System.Windows.Media.ScaleTransform(o.Scale / 100.0, o.Scale / 100.0);

        // Labels and graph are recreated on every Apply, so the fields always point at the
        // controls in the current panel, which replaces the old one on _card.Child.
        _tbFps = Lbl(26, aba.ahi.Dm());
        _tbFps.FontFamily = Ui.Res<FontFamily>(aba.ahi.DO());
        _tbFps.FontWeight = FontWeights.Bold;
        _tbLow = Lbl(12, aba.ahi.XF());
        _tbFrame = Lbl(12, aba.ahi.XF());
        _tbCpu = Lbl(12, aba.ahi.XF());
        _tbGpu = Lbl(12, aba.ahi.XF());
        _tbRam = Lbl(12, aba.ahi.XF());
        _tbVram = Lbl(12, aba.ahi.XF());
        _tbApp = Lbl(10.5, aba.ahi.CH(), bold: false);

        _graph = new SparkGraph { Labels = false, Height = 34, Width = 190, Max = 0, Slots = 120, Grid = false, LineWidth = 1.2, Margin = new Thickness(0, 4, 0, 2) };

        FrameworkElement panel;
        if (o.Horizontal)
        {
            var sp = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            _tbFps.FontSize = 18;
            if (o.ShowFps) sp.Children.Add(_tbFps);
            if (o.ShowLows) sp.Children.Add(_tbLow);
            if (o.ShowFrameTime) sp.Children.Add(_tbFrame);
            if (o.ShowCpu) sp.Children.Add(_tbCpu);
            if (o.ShowGpu) sp.Children.Add(_tbGpu);
            if (o.ShowRam) sp.Children.Add(_tbRam);
            if (o.ShowVram) sp.Children.Add(_tbVram);
            if (o.ShowGraph)
            {
                _graph.Width = 110;
                _graph.Height = 22;
                _graph.Margin = new Thickness(0);
                sp.Children.Add(_graph);
            }
            panel = sp;
        }
        else
        {
            var sp = new StackPanel();
            if (o.ShowFps)
            {
                var header = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                header.Children.Add(_tbFps);
                header.Children.Add(new TextBlock { Text = aba.ahi.pr(), FontSize = 11, Foreground = Ui.B(aba.ahi.BG()), VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(-6, 0, 0, 5), FontWeight = FontWeights.Bold });
                sp.Children.Add(header);
            }
            if (o.ShowLows) sp.Children.Add(_tbLow);
            if (o.ShowFrameTime) sp.Children.Add(_tbFrame);
            if (o.ShowGraph) sp.Children.Add(_graph);
            if (o.ShowCpu) sp.Children.Add(_tbCpu);
            if (o.ShowGpu) sp.Children.Add(_tbGpu);
            if (o.ShowRam) sp.Children.Add(_tbRam);
            if (o.ShowVram) sp.Children.Add(_tbVram);
            sp.Children.Add(_tbApp);
            // Every child's margin is reset to a 1-unit bottom gap, replacing Lbl's right margin
            // and the graph's own margin.
            foreach (UIElement ch in sp.Children)
                if (ch is FrameworkElement fe) fe.Margin = new Thickness(0, 0, 0, 1);
            panel = sp;
        }

        _card.Child = panel;
        // Update fills the new labels at once instead of waiting for the next tick. Position does
        // nothing while Hwnd is still zero, as it is during the constructor.
        Update();
        Position();
    }

    private void Update()
    {
        var o = App.Set.Overlay;
        var f = App.Fps.Latest;
        var s = App.St.Latest;

        // A missing sample or a non-positive Pid shows placeholder texts, and the graph keeps its
        // last data.
        bool hasFps = f != null && f.Pid > 0;
        _tbFps.Text = hasFps ? f.Fps.ToString() : aba.ahi.an();
        _tbLow.Text = hasFps ? aba.ahi.xe() + f.Low1.ToString(aba.ahi.cl()) + aba.ahi.xF() + f.Low01.ToString(aba.ahi.cl()) : aba.ahi.xE();
        _tbFrame.Text = hasFps ? f.FrameMs.ToString(aba.ahi.pv()) + aba.ahi.pW() : aba.ahi.xf();
        if (hasFps && o.ShowGraph)
        {
            // Keeps the newest 120 samples to match the graph's 120 slots: 300 samples skip the
            // first 180, while 50 samples are all kept.
            var data = f.Hist.Skip(Math.Max(0, f.Hist.Length - 120)).ToArray();
            _graph.Set(data);
        }
        _tbApp.Text = hasFps ? f.App : aba.ahi.xG();

        // Without a system sample, the CPU, GPU, RAM and VRAM lines keep their previous text.
        if (s != null)
        {
            // CPU temperature needs ShowTemps and a non-NaN reading. On the GPU line, a negative
            // load shows the placeholder, temperature needs ShowTemps and a positive value, and
            // the core clock appears only in the vertical layout.
            _tbCpu.Text = aba.ahi.Bp() + Math.Round(s.Cpu) + aba.ahi.aO() + (o.ShowTemps && !double.IsNaN(s.CpuTemp) ? aba.ahi.xg() + Math.Round(s.CpuTemp) + aba.ahi.xH() : aba.ahi.a());
            _tbGpu.Text = aba.ahi.xh() + (s.Gpu >= 0 ? Math.Round(s.Gpu) + aba.ahi.aO() : aba.ahi.an()) + (o.ShowTemps && s.GpuTemp > 0 ? aba.ahi.xg() + s.GpuTemp + aba.ahi.xH() : aba.ahi.a()) + (s.GpuCoreMHz > 0 && !o.Horizontal ? aba.ahi.xg() + s.GpuCoreMHz + aba.ahi.qv() : aba.ahi.a());
            _tbRam.Text = aba.ahi.xI() + s.RamUsedGB.ToString(aba.ahi.pv()) + aba.ahi.qW() + s.RamTotalGB.ToString(aba.ahi.cl()) + aba.ahi.cL();
            // A VRAM total of zero shows the placeholder instead of the used and total values.
            _tbVram.Text = aba.ahi.xi() + (s.VramTotalGB > 0 ? s.VramUsedGB.ToString(aba.ahi.pv()) + aba.ahi.qW() + s.VramTotalGB.ToString(aba.ahi.cl()) + aba.ahi.cL() : aba.ahi.an());
        }
    }

    protected override void Position()
    {
        if (Hwnd == IntPtr.Zero) return;
        var b = OverlayManager.Screen(-1).Bounds;
        PhysSize(out var w, out var h);
        // A 14-unit margin converted to physical pixels, for example 21 at Scale 1.5.
        int m = (int)(14 * Scale);
        string c = App.Set.Overlay.Corner;
        // Corner's suffix selects the right edge and its prefix the bottom edge. A bottom
        // placement lifts the window a further 40 units, so at Scale 1 y is b.Bottom - h - 54.
        int x = c.EndsWith(aba.ahi.xJ()) ? b.Right - w - m : b.Left + m;
        int y = c.StartsWith(aba.ahi.xj()) ? b.Bottom - h - m - (int)(40 * Scale) : b.Top + m;
        Native.Place(Hwnd, x, y, w, h);
    }
}
