/*
 * Live stutter view over the shared App.Det detective: a hero row with a calibrate button and an
 * on/off toggle, four stat cells, cards for top suspects and correlated factors, and a list of
 * recent stutter events. Build wires the controls and subscribes to the detective's Changed event,
 * which only marks the page dirty. Refresh is the single redraw path, called from Build, OnShow,
 * Tick, the toggle and Reset. It always updates the toggle, hero text and elapsed time, but
 * rebuilds the three lists only when the page is dirty or the detective's count has changed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rendara.Core;
using Rendara.Controls;
using Rendara.Lang;

namespace Rendara.Pages;

/// <summary>Stutter detective — correlates frame-time spikes with process growth, disk/GPU bursts, new GPU apps and hangs.</summary>
public sealed class StutterPage : KPage
{
    public override string Key => Language.P_StutterPage;
    public override string Title => Language.N_Stutter;
    public override string Subtitle => Language.N_Stutter_sub;
    public override string Icon => Icons.Stutter;

    private CheckBox _toggle = null!;
    private TextBlock _hero = null!, _sHangs = null!, _sWorst = null!, _sGame = null!, _sElapsed = null!;
    private StackPanel _suspectsPanel = null!, _factorsPanel = null!, _eventsPanel = null!;
    /// <summary>
    /// Starts true, and _lastCount starts at -1, so the first Refresh always draws the lists.
    /// </summary>
    private bool _dirty = true;
    private int _lastCount = -1;

    public override void Build()
    {
        Header();
        _hero = Ui.M(Ui.Muted(Language.N_empty_usage_DPHgMZ, 12.5), 0, 4, 0, 0);
        _toggle = Ui.Toggle(App.Det.Active, v => Toggle(v));
        var heroGrid = Ui.Cols(Sz.Auto, Sz.Star, Sz.Auto);
        var actionsCell = Ui.At(Ui.VC(Ui.HStack(
            Ui.M(Ui.Btn(Language.N_Name_calibrate, "accent", Reset), 0, 0, 14, 0),
            _toggle)), 2, 0);
        Ui.Add(heroGrid,
            Ui.At(new Border // icon
            {
                Width = 54, Height = 54, CornerRadius = new CornerRadius(15),
                Background = Ui.Res<Brush>("CardHover"),
                Child = Ui.Glyph(Icons.Stutter, 22, "Accent"),
                Margin = new Thickness(0, 0, 18, 0),
            }, 0, 0),
            Ui.At(Ui.VC(Ui.Stack(Ui.Text(Language.N_Stutter_live, 19, bold: true), _hero)), 1, 0),
            actionsCell);

        _sHangs = Stat(); _sWorst = Stat(); _sGame = Stat(); _sElapsed = Stat();
        var stats = new System.Windows.Controls.Primitives.UniformGrid { Columns = 4, Margin = new Thickness(0, 20, 0, 0) };
        stats.Children.Add(StatCell(Language.P_AppHangs, _sHangs));
        stats.Children.Add(StatCell(Language.P_Worst, _sWorst));
        stats.Children.Add(StatCell(Language.P_Game, _sGame));
        stats.Children.Add(StatCell(Language.P_Monitoring, _sElapsed));

        Root.Children.Add(Ui.Hero(Ui.Stack(heroGrid, stats)));

        // suspects + factors, events
        _suspectsPanel = new StackPanel();
        _factorsPanel = new StackPanel();
        _eventsPanel = new StackPanel();
        var cards = Ui.Weighted(14, new[] { 1.6, 1 }, new UIElement[] {
            Ui.Card(Ui.Stack(Ui.H2(Language.N_Stutter_suspects), Ui.M(Ui.Muted(Language.N_Stutter_suspects_meta, 12.5), 0, 3, 0, 14), _suspectsPanel), Sz.Auto),
            Ui.Card(Ui.Stack(Ui.H2(Language.N_Stutter_correlations), Ui.M(Ui.Muted(Language.N_Stutter_correlations_meta, 12.5), 0, 3, 0, 14), _factorsPanel), Sz.Auto) });
        Root.Children.Add(Ui.M(cards, 0, 14, 0, 0));
        Root.Children.Add(Ui.M(Ui.Card(Ui.Stack(Ui.H2(Language.N_Stutter_flow), Ui.M(_eventsPanel, 0, 12, 0, 0)), Sz.Auto), 0, 14, 0, 0));

        // The handler only sets the flag; the lists are redrawn on the next Refresh, such as the
        // next Tick.
        App.Det.Changed += () => _dirty = true;
        Refresh();
    }

    private static TextBlock Stat()
    {
        return new TextBlock { Text = Language.N_Language_separator, FontSize = 22, FontWeight = FontWeights.SemiBold, Foreground = Ui.B(Tokens.TextPrimary), TextTrimming = TextTrimming.CharacterEllipsis };
    }

    private static UIElement StatCell(string label, TextBlock tb)
    {
        return Ui.Stack(Ui.Muted(label.ToUpperInvariant(), 10.5), Ui.M(tb, 0, 4, 10, 0));
    }

    /// <summary>
    /// Forces a full redraw whenever the page is shown.
    /// </summary>
    public override void OnShow() { _dirty = true; Refresh(); }

    /// <summary>
    /// Calls Refresh on every tick; the dirty and count check limits the work to the hero and
    /// elapsed text when nothing new was recorded.
    /// </summary>
    public override void Tick()
    {
        Refresh();
    }

    private void Toggle(bool v)
    {
        // Starting and stopping go through App; marking the page dirty then redraws at once
        // instead of waiting for a Changed event or a tick.
        if (v) App.StartDetective(); else App.StopDetective();
        _dirty = true;
        Refresh();
    }

    private void Reset()
    {
        App.Det.Reset();
        _dirty = true;
        Refresh();
    }

    private void Refresh()
    {
        var d = App.Det;
        bool on = d.Active;
        _toggle.IsChecked = on;
        _hero.Text = !on ? Language.N_Init
            : (App.Fps.Latest is { Pid: > 0 } f ? Language.N_Prefix + f.App + Language.N_Suffix + f.Fps + Language.N_settings_osd_help_sub
                : Language.N_Stutter_wait);
        _sElapsed.Text = on ? Fmt(DateTime.Now - d.StartedAt) : Language.N_Language_separator;

        // Skip the redraw when nothing changed since the last one.
        if (!_dirty && d.Count == _lastCount) return;
        // The drawn count is remembered so that a later Refresh with the same count and no dirty
        // flag can return early.
        _dirty = false; _lastCount = d.Count;

        _sHangs.Text = d.Count.ToString();
        // Worst is shown with one decimal, so 83.46 becomes "83.5" plus the unit; zero or less
        // shows the placeholder.
        _sWorst.Text = d.Worst > 0 ? d.Worst.ToString("0.0") + Language.N_settings_help_3 : Language.N_Language_separator;
        _sGame.Text = string.IsNullOrEmpty(d.GameName) ? Language.N_Language_separator : d.GameName;

        // suspects
        _suspectsPanel.Children.Clear();
        var sus = d.TopSuspects();
        // With no suspects, the message tells apart having no stutters at all from having stutters
        // but not enough data to rank.
        if (sus.Count == 0) _suspectsPanel.Children.Add(Ui.Muted(d.Count == 0 ? Language.N_no_data_yet : Language.N_not_enough_data, 12.5));
        int max = sus.Count > 0 ? sus.Max(s => s.Count) : 1;
        foreach (var s in sus)
        {
            var r = Ui.Cols(Sz.Star, Sz.Auto);
            Ui.Add(r, Ui.Text(s.Name, 13.5, bold: true),
                Ui.At(Ui.Text(s.Count + Language.N_language_settings_6 + s.AvgJump.ToString("0.0") + Language.N_RYler4, 12, color: "Red", bold: true), 1, 0));
            // Each bar is scaled to the top suspect: counts 6 and 3 with a max of 6 give bars of
            // 1.0 and 0.5. Math.Max guards the division.
            var bar = new Bar((double)s.Count / System.Math.Max(1, max)) { Brush = Ui.Res<Brush>("Red"), Margin = new Thickness(0, 6, 0, 6) };
            _suspectsPanel.Children.Add(Ui.M(Ui.Stack(r, bar, Ui.Muted(StutterDetective.Advice(s.Name), 12)), 0, 0, 0, 16));
        }

        // factors
        _factorsPanel.Children.Clear();
        var fac = d.TopFactors();
        if (fac.Count == 0) _factorsPanel.Children.Add(Ui.Muted(Language.N_startup_not_enough_data_RqOOHh, 12.5));
        foreach (var fp in fac)
        {
            var fr = Ui.Cols(Sz.Star, Sz.Auto);
            fr.Margin = new Thickness(0, 0, 0, 4);
            Ui.Add(fr, Ui.Text(fp.Key, 13, bold: true, wrap: false), Ui.At(Ui.Text(fp.Value + Language.N_settings_active, 12.5, color: "Red", bold: true), 1, 0));
            _factorsPanel.Children.Add(fr);
            // Each factor row is followed by an explanation that Factor picks from the key's
            // prefix.
            _factorsPanel.Children.Add(Ui.M(Ui.Muted(Factor(fp.Key), 12), 0, 0, 0, 14));
        }

        // recent events
        _eventsPanel.Children.Clear();
        var recent = d.RecentEvents();
        if (recent.Count == 0) _eventsPanel.Children.Add(Ui.Muted(Language.N_no_stutters_detected, 12.5));
        foreach (var e in recent)
        {
            var row = Ui.Cols(Sz.Px(96), Sz.Px(210), Sz.Star);
            Ui.Add(row,
                Ui.Text(e.When.ToString(Language.N_tpkl5u), 12.5, "Muted"),
                Ui.At(Ui.Text(e.Ms.ToString("0.0") + Language.N_settings_help_3, 12.5, e.Ms > 50 ? "Red" : "Yellow", bold: true), 1, 0),
                Ui.At(Ui.Text(string.Join(Language.N_kMoC, e.Causes), 12.5, wrap: true), 2, 0));
            _eventsPanel.Children.Add(Ui.M(row, 0, 0, 0, 7));
        }
    }

    private static string Fmt(TimeSpan t)
    {
        // From one hour upward only whole hours and minutes are shown, so 1 h 25 min 40 s gives 1
        // and 25. Under an hour it gives minutes and seconds, such as 4 and 7.
        if (t.TotalHours >= 1) return ((int)t.TotalHours) + Language.N_h + t.Minutes + Language.N_min;
        return t.Minutes + Language.N_settings_help + t.Seconds + Language.N_sec;
    }

    private static string Factor(string f)
    {
        // Prefixes are checked in this order and the first match wins; keys that match none get
        // the generic text.
        if (f.StartsWith(Language.N_Process)) return Language.N_not_much_data;
        if (f.StartsWith(Language.N_Disk)) return Language.N_and_writing_that_begins_together;
        if (f.StartsWith(Language.N_GPU)) return Language.N_graphics_jobs;
        if (f.StartsWith(Language.N_new_GPU_app)) return Language.N_tied_to_the_moment_a_new_program;
        return Language.N_startup_unless_dedicated_values_COOZXW;
    }
}
