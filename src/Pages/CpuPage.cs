/*
 * Processor page: Build reads the model name and rated clock from the registry once, lays out a
 * hero with a ring gauge, four value tiles, an empty per-core grid and the processor tweaks. Tick
 * reads the latest snapshot (App.TickSnap, or App.St.Latest) and updates the ring, the load,
 * temperature, clock and parked-core tiles and one bar per logical processor. BuildGrid creates
 * the bars lazily on the first snapshot that carries per-core loads and rebuilds them only when
 * the core count changes. Tick returns early until Build has created the ring.
 */
namespace Rendara.Pages;

using System;
using System.Collections.Generic;
using Rendara;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Rendara.Core;
using Rendara.Controls;

/// <summary>The processor page: model, load, temperature, clock and parked cores, a ring gauge, a per-core
/// grid and the processor tweaks.</summary>
public sealed class CpuPage : KPage
{
    public override string Key { get => aba.ahi.BD(); }
    public override string Title { get => aba.ahi.BB(); }
    public override string Subtitle { get => aba.ahi.Oj(); }
    public override string Icon { get => aba.ahi.EF(); }

    private RingGauge _ring;
    private TextBlock _model_tb, _sub, _load_tb, _temp_tb, _clock_tb, _parked_tb;
    private UniformGrid _grid;
    private readonly List<Border> _bars = new List<Border>();
    private readonly List<TextBlock> _labels = new List<TextBlock>();
    /// <summary>
    /// Rated clock in MHz from the registry; it stays 0 when the read fails, and Tick then shows
    /// the fallback text instead of a clock.
    /// </summary>
    private int _max_mhz;

    private const double _bar_height_max = 46;

    public override void Build()
    {
        Header(null);
        string model = aba.ahi.a();
        // Any exception, including a value Convert.ToInt32 cannot handle, leaves model empty and
        // _max_mhz at 0.
        try { model = (Registry.GetValue(aba.ahi.Fn(), aba.ahi.FO(), aba.ahi.a()) as string ?? aba.ahi.a()).Trim(); _max_mhz = Convert.ToInt32(Registry.GetValue(aba.ahi.Fn(), aba.ahi.OK(), 0) ?? 0); }
        catch { /* registry value with a type we cannot coerce: leave the default */ }
        // The first substring is tested before the second, so a model containing both reports the
        // first; neither gives an empty brand and no suffix in the subtitle.
        string brand = model.IndexOf(aba.ahi.Ok(), StringComparison.OrdinalIgnoreCase) >= 0 ? aba.ahi.Ok()
            : (model.IndexOf(aba.ahi.OL(), StringComparison.OrdinalIgnoreCase) >= 0 ? aba.ahi.OL() : aba.ahi.a());
        _ring = new RingGauge { Width = 80, Height = 80, Thickness = 7, TextSize = 20, Caption = aba.ahi.BB(), Fill = Ui.Res<Brush>(aba.ahi.OF()) };
        _model_tb = Ui.Text(string.IsNullOrEmpty(model) ? aba.ahi.Ol() : model, 17, null, true, true);
        _model_tb.FontFamily = Ui.Res<FontFamily>(aba.ahi.DO());
        _sub = Ui.Muted(Environment.ProcessorCount + aba.ahi.OM() + (brand != aba.ahi.a() ? aba.ahi.bB() + brand : aba.ahi.a()), 12);
        var model_block = Ui.M(Ui.Stack(_model_tb, _sub), 20, 0, 0, 0);
        var hero = Ui.Add(Ui.Cols(aba.ahi.BF(), aba.ahi.Bf()), _ring, Ui.At(Ui.VC(model_block), 1, 0));
        Root.Children.Add(Ui.Hero(hero));

        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.Om()), 4, 18, 0, 10));
        var tiles = new StackPanel();
        // Each tile starts with the same text and is filled in by Tick.
        _load_tb = Tile(); _temp_tb = Tile(); _clock_tb = Tile(); _parked_tb = Tile();
        Ui.AddRow(tiles, Ui.Row(aba.ahi.eK(), aba.ahi.ON(), aba.ahi.a(), _load_tb));
        Ui.AddRow(tiles, Ui.Row(aba.ahi.On(), aba.ahi.OO(), aba.ahi.a(), _temp_tb));
        Ui.AddRow(tiles, Ui.Row(aba.ahi.Ed(), aba.ahi.Oo(), aba.ahi.a(), _clock_tb));
        Ui.AddRow(tiles, Ui.Row(aba.ahi.EF(), aba.ahi.OP(), aba.ahi.Op(), _parked_tb));
        Root.Children.Add(tiles);

        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.OQ()), 4, 26, 0, 10));
        _grid = new UniformGrid();
        Root.Children.Add(Ui.Card(_grid, aba.ahi.Oq()));

        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.OR()), 4, 26, 0, 10));
        var tweaks = new StackPanel();
        // The page Key is passed through, presumably to pick this page's tweaks.
        TweakUi.Build(tweaks, aba.ahi.BB(), Key);
        Root.Children.Add(tweaks);
        Root.Children.Add(Ui.M(Ui.Muted(aba.ahi.Or(), 12), 4, 16, 0, 0));
    }

    private static TextBlock Tile() { return Ui.Text(aba.ahi.OS(), 13, null, false, true); }

    private void BuildGrid(int count)
    {
        // Returning when the count matches keeps the existing bars and labels, so per-tick updates
        // do not recreate controls.
        if (_bars.Count == count) return;
        _grid.Children.Clear(); _bars.Clear(); _labels.Clear();
        // Works out to min(count, 16): 8 cores give 8 columns, 24 give 16 (two rows), 2 give
        // min(2, 4) = 2.
        _grid.Columns = Math.Min(count, count > 16 ? 16 : Math.Max(4, count));
        for (int i = 0; i < count; i++)
        {
            // The fill sits at the bottom of the 46-pixel track, so changing its Height in Tick
            // draws a bar growing upward.
            var fill = new Border { Height = 2, CornerRadius = new CornerRadius(3),
                Background = Ui.Res<Brush>(aba.ahi.OF()), VerticalAlignment = VerticalAlignment.Bottom };
            var track = new Border { Height = _bar_height_max, CornerRadius = new CornerRadius(4), Background = Ui.B(aba.ahi.Os()), Child = fill };
            var lbl = Ui.Muted(i.ToString(), 10.5); lbl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lbl.Margin = new System.Windows.Thickness(0, 5, 0, 0);
            var col = new StackPanel { Margin = new System.Windows.Thickness(3, 3, 3, 6) };
            col.Children.Add(track); col.Children.Add(lbl);
            _grid.Children.Add(col);
            _bars.Add(fill); _labels.Add(lbl);
        }
    }

    public override void Tick()
    {
        var s = App.TickSnap ?? App.St.Latest;
        // _ring is null until Build has run.
        if (s == null || _ring == null) return;
        _ring.Animate(s.Cpu, ((int)Math.Round(s.Cpu)).ToString());
        _load_tb.Text = ((int)Math.Round(s.Cpu)).ToString() + aba.ahi.aO();
        // NaN temperature shows fallback text. For the clock below, 3600 rated MHz at 110%
        // performance gives 3600 * 110 / 100000 = 3.96; without a performance value, 3600 / 1000.0
        // = 3.6 with the other unit suffix.
        _temp_tb.Text = double.IsNaN(s.CpuTemp) ? aba.ahi.Ot() : ((int)Math.Round(s.CpuTemp)).ToString() + aba.ahi.OT();
        // Effective clock = rated MHz x the reported processor performance %; without it, the rated clock.
        if (!double.IsNaN(s.CpuPerfPct) && s.CpuPerfPct > 0 && _max_mhz > 0)
            _clock_tb.Text = (_max_mhz * s.CpuPerfPct / 100000.0).ToString(aba.ahi.ck()) + aba.ahi.OU();
        else
            _clock_tb.Text = _max_mhz > 0 ? (_max_mhz / 1000.0).ToString(aba.ahi.ck()) + aba.ahi.OV() : aba.ahi.Ou();
        // Counts logical processors from the snapshot's per-core loads when present, so the parked
        // figure matches the grid.
        int logical = s.CoreLoads != null ? s.CoreLoads.Length : Environment.ProcessorCount;
        // A negative ParkedCores means no reading and shows the fallback text; for example 16
        // logical with 4 parked shows 12 of 16 in the warning brush.
        if (s.ParkedCores >= 0)
        {
            _parked_tb.Text = (logical - s.ParkedCores).ToString() + aba.ahi.dv() + logical.ToString();
            _parked_tb.Foreground = Ui.B(s.ParkedCores > 0 ? aba.ahi.aq() : aba.ahi.Bm());
        }
        else _parked_tb.Text = aba.ahi.Ou();
        // Without per-core loads the grid keeps its last bars and heights.
        if (s.CoreLoads == null) return;
        BuildGrid(s.CoreLoads.Length);
        double cap = 100;
        for (int i = 0; i < _bars.Count; i++)
        {
            double v = s.CoreLoads[i];
            // With the cap of 100, a load of 50 gives 46 * 50 / 100 = 23 pixels; very small loads
            // are held at the 2-pixel minimum.
            _bars[i].Height = Math.Max(2, _bar_height_max * v / cap);
            // Cores above 85% are drawn fully opaque, all others at 0.75.
            _bars[i].Opacity = v > 85 ? 1.0 : 0.75;
            _labels[i].ToolTip = aba.ahi.Ov() + i + aba.ahi.av() + ((int)Math.Round(v)) + aba.ahi.aO();
        }
    }
}
