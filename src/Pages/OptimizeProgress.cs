using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Rendara.Pages;

/// <summary>
/// Show sets Current to this overlay. Close, or Finish while hidden, clears it only if it still
/// points here.
/// </summary>
public sealed class OptimizeProgress
{
    // full-screen overlay shown while the optimize steps run: an animated spinner, a counter and bar
    // that advance as each step is applied, then a summary of the result.
    private readonly List<Item> items = [];
    private readonly Grid overlay;
    private readonly Grid spinner;
    private readonly TextBlock titleText;
    private readonly TextBlock detailText;
    private readonly TextBlock counterText;
    private readonly Border barFill;
    private readonly Grid barTrack;
    private readonly StackPanel failList;
    private readonly RotateTransform spinRotation = new();
    private readonly Button closeButton;
    private Item current;
    private readonly Button hideButton;
    private bool finished;
    private string finishDetail;
    private string finishText;

    public static OptimizeProgress Current { get; private set; }
    public bool Hidden { get; private set; }

    public OptimizeProgress()
    {
        overlay = new Grid { Background = Ui.B(aba.ahi.dQ()), Opacity = 0 };
        // The high Z-index and row 2 of the host grid put the overlay over the page area.
        Panel.SetZIndex(overlay, 1000);
        // Clicks are swallowed so the page underneath cannot be used while steps run.
        Grid.SetRow(overlay, 2); overlay.MouseDown += static (_, e) => e.Handled = true;
        spinner = new Grid { Width = 132, Height = 132, HorizontalAlignment = HorizontalAlignment.Center };
        spinner.Children.Add(new System.Windows.Shapes.Ellipse { Stroke = Ui.B(aba.ahi.dq()), StrokeThickness = 6 });
        spinner.Children.Add(new System.Windows.Shapes.Path { Stroke = Ui.Res<Brush>(aba.ahi.aQ()), StrokeThickness = 6, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Data = Geometry.Parse(aba.ahi.dR()), RenderTransformOrigin = new Point(.5, .5), RenderTransform = spinRotation });
        titleText = new TextBlock { FontFamily = Ui.Res<FontFamily>(aba.ahi.DO()), FontSize = 26, FontWeight = FontWeights.Bold, Foreground = Ui.B(aba.ahi.dr()), TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap, MaxWidth = 640, Margin = new Thickness(0, 34, 0, 0), Text = aba.ahi.dS() };
        detailText = new TextBlock { FontSize = 14, Foreground = Ui.B(aba.ahi.ds()), TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap, MaxWidth = 560, Margin = new Thickness(0, 12, 0, 0), Text = aba.ahi.a(), Visibility = Visibility.Collapsed };
        barTrack = new Grid { Width = 260, Height = 3, Margin = new Thickness(0, 30, 0, 0) };
        barTrack.Children.Add(new Border { CornerRadius = new CornerRadius(1.5), Background = Ui.B(aba.ahi.dq()) });
        barFill = new Border { CornerRadius = new CornerRadius(1.5), Background = Ui.Res<Brush>(aba.ahi.aQ()), HorizontalAlignment = HorizontalAlignment.Left, Width = 0 };
        barTrack.Children.Add(barFill);
        counterText = new TextBlock { FontSize = 11.5, Foreground = Ui.B(aba.ahi.BX()), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 10, 0, 0) };
        failList = new StackPanel { MaxWidth = 620, Margin = new Thickness(0, 22, 0, 0), Visibility = Visibility.Collapsed };
        closeButton = Ui.Btn(aba.ahi.dT(), aba.ahi.DZ(), Close);
        closeButton.HorizontalAlignment = HorizontalAlignment.Center; closeButton.MinWidth = 140; closeButton.Margin = new Thickness(0, 26, 0, 0); closeButton.Visibility = Visibility.Collapsed;
        hideButton = Ui.Btn(aba.ahi.dt(), aba.ahi.Bg(), Minimize); hideButton.HorizontalAlignment = HorizontalAlignment.Center; hideButton.Margin = new Thickness(0, 24, 0, 0); hideButton.ToolTip = aba.ahi.dU();
        var content = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
        content.Children.Add(spinner);
        content.Children.Add(titleText);
        content.Children.Add(detailText);
        content.Children.Add(barTrack);
        content.Children.Add(counterText); content.Children.Add(hideButton); content.Children.Add(new ScrollViewer { Content = failList, MaxHeight = 220, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }); content.Children.Add(closeButton);
        // DownOnly shrinks the content on small windows but never enlarges it.
        overlay.Children.Add(new Viewbox { Child = content, Stretch = System.Windows.Media.Stretch.Uniform, StretchDirection = StretchDirection.DownOnly, Margin = new Thickness(20) });
    }

    private static Grid Host() => App.Win.pageHost.Parent as Grid;
    /// <summary>
    /// Has no effect after Finish, so the summary cannot be hidden. Collapsing leaves the steps
    /// running and Current set.
    /// </summary>
    public void Minimize() { if (Hidden || finished) return; Hidden = true; overlay.Visibility = Visibility.Collapsed; }
    /// <summary>
    /// Fades the overlay back in from full transparency.
    /// </summary>
    public void Restore() { if (!Hidden) return; Hidden = false; overlay.Visibility = Visibility.Visible; Ui.FadeIn(overlay, 0, 180); }

    /// <summary>
    /// Keys must be added before Set is called for them, because Set ignores unknown keys.
    /// </summary>
    public void Add(string key, string label, bool child = false) { items.Add(new Item { Key = key, Label = label, IsChild = child }); UpdateCounter(); }

    public void Show()
    {
        Current = this;
        // Call this once per instance: WPF throws when the same element is added a second time.
        Host().Children.Add(overlay);
        overlay.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, TimeSpan.FromMilliseconds(220)));
        // Spins until the animation is cleared with null in Finish or OnFadedOut.
        spinRotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever });
    }

    public void Close()
    {
        // Removal waits for the fade to finish in OnFadedOut, while Current is cleared at once.
        var fadeOut = new DoubleAnimation(0, TimeSpan.FromMilliseconds(180));
        fadeOut.Completed += OnFadedOut;
        overlay.BeginAnimation(UIElement.OpacityProperty, fadeOut);
        if (Current == this) Current = null;
    }

    public void Set(string key, string state, string note = null)
    {
        // A null note keeps the previous note.
        var it = items.FirstOrDefault(b => b.Key == key); if (it == null) return;
        it.State = state; if (note != null) it.Note = note;
        if (state == aba.ahi.du())
        {
            // A running child takes the title over its parent, and a parent that starts does not
            // take the title from a running child.
            if (this.current == null || this.current.State != aba.ahi.du() || it.IsChild || !this.current.IsChild)
            {
                this.current = it; titleText.Text = it.Label; Ui.FadeIn(titleText, 6, 180);
            }
        }
        else if (this.current == it)
        {
            // When the titled step leaves the running state, another running child is preferred,
            // then any running step. With none left, the old label stays.
            var still = items.FirstOrDefault(static x => x.State == aba.ahi.du() && x.IsChild) ?? items.FirstOrDefault(static x => x.State == aba.ahi.du());
            if (still != null) { this.current = still; titleText.Text = still.Label; }
        }
        UpdateCounter();
    }

    private void UpdateCounter()
    {
        // Three states count as done. The counter shows the step in progress, done + 1, capped at
        // total: 3 of 5 done shows "4", and 5 of 5 shows "5".
        int total = items.Count, done = items.Count(d => d.State == aba.ahi.ao() || d.State == aba.ahi.NV() || d.State == aba.ahi.nh());
        counterText.Text = total == 0 ? aba.ahi.a() : aba.ahi.dV() + Math.Min(total, done + 1) + aba.ahi.dv() + total;
        // The track is 260 wide, so 3 of 5 done animates the fill to 156.
        double w = total == 0 ? 0 : barTrack.Width * done / total;
        barFill.BeginAnimation(FrameworkElement.WidthProperty, new DoubleAnimation(w, TimeSpan.FromMilliseconds(250)));
    }

    /// <summary>
    /// Hidden at finish means no summary: a toast, the spinner stopped, and the overlay removed
    /// without a fade.
    /// </summary>
    public void Finish(string text, string detail = null)
    {
        this.finishDetail = detail;
        this.finished = true;
        this.finishText = text;
        hideButton.Visibility = Visibility.Collapsed;
        if (Hidden)
        {
            int failedCount = items.Count(static d => d.State == aba.ahi.nh());
            App.Toast(aba.ahi.dW() + text + (failedCount > 0 ? aba.ahi.dw() : aba.ahi.Dv()));
            spinRotation.BeginAnimation(RotateTransform.AngleProperty, null);
            Host().Children.Remove(overlay);
            if (Current == this) Current = null;
            return;
        }
        spinRotation.BeginAnimation(RotateTransform.AngleProperty, null);
        var failed = items.Where(static d => d.State == aba.ahi.nh()).ToList();
        spinner.Children.Clear();
        spinner.Children.Add(new System.Windows.Shapes.Ellipse { Stroke = failed.Count == 0 ? Ui.Res<Brush>(aba.ahi.aQ()) : Ui.B(aba.ahi.aq()), StrokeThickness = 6 });
        var glyph = Ui.Glyph(failed.Count == 0 ? aba.ahi.BV() : aba.ahi.Bu(), 46, failed.Count == 0 ? aba.ahi.dX() : aba.ahi.aq());
        glyph.HorizontalAlignment = HorizontalAlignment.Center; glyph.VerticalAlignment = VerticalAlignment.Center;
        spinner.Children.Add(glyph);
        Ui.FadeIn(spinner, 0, 250);
        titleText.Text = text;
        // Only child steps are counted as skipped.
        int skipped = items.Count(static d => d.State == aba.ahi.NV() && d.IsChild);
        // Failures win, then the caller's detail, then the skipped count, else aba.ahi.a().
        detailText.Text = failed.Count <= 0 ? finishDetail ?? (skipped > 0 ? skipped + aba.ahi.dx() : aba.ahi.a()) : failed.Count + aba.ahi.dY();
        // Collapsed when no detail text was chosen.
        detailText.Visibility = detailText.Text == aba.ahi.a() ? Visibility.Collapsed : Visibility.Visible;
        counterText.Text = aba.ahi.a();
        barTrack.Visibility = Visibility.Collapsed;
        failList.Children.Clear();
        foreach (var it in failed)
        {
            failList.Children.Add(Ui.Text(aba.ahi.dy() + it.Label, 13, aba.ahi.aR(), true, true));
            var note = Ui.Text(it.Note, 12, aba.ahi.ds(), false, true);
            note.Margin = new Thickness(22, 2, 0, 10);
            failList.Children.Add(note);
        }

        failList.Visibility = failed.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        closeButton.Visibility = Visibility.Visible;
        closeButton.Focus();
    }

    private sealed class Item { public string Key; public string Label; public string State = aba.ahi.a(); public string Note = aba.ahi.a(); public bool IsChild; }

    private void OnFadedOut(object sender, EventArgs e)
    {
        // Stops the endless spin before the overlay is detached.
        spinRotation.BeginAnimation(RotateTransform.AngleProperty, null);
        Host().Children.Remove(overlay);
    }
}
