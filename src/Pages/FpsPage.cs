/*
 * Shows live frame-rate figures for whatever process App.Fps reports, edits the performance
 * overlay settings, runs timed benchmarks, and keeps a before/after proof pair and a capped run
 * history in App.Set. Build creates every control once. Tick then refreshes the readouts from
 * App.Fps.Latest, shows a countdown while a benchmark runs, and hands control to FinishMeasure
 * once App.Fps reports BenchDone during a run this page started. StartMeasure takes an extra
 * App.UseFps reference and locks the other buttons, and ResetButtons releases that reference and
 * unlocks them. FinishMeasure turns BenchResult into a BenchRecord, saves it, judges whether it is
 * plausible, and redraws the proof and history panels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Rendara.Controls;
using Rendara.Core;
using Rendara.Overlays;
using Lc = Rendara.Loc.Strings;

namespace Rendara.Pages;

/// <summary>Performance: FPS overlay + frametime intelligence, in-game graph & an A/B benchmark.</summary>
public sealed class FpsPage : KPage
{
    public override string Key => Lc.PgFpsK;
    public override string Title => Lc.PgFpsT;
    public override string Subtitle => Lc.PgFpsS;
    public override string Icon => Lc.PgFpsI;

    /// <summary>
    /// These controls are assigned only in Build, so Build must run before Tick or any button
    /// handler touches them.
    /// </summary>
    private TextBlock _fpsText = null!, _gameText = null!, _avg = null!, _low1 = null!, _low01 = null!, _frame = null!;
    private SparkGraph _graph = null!;
    private TextBlock _graphInfo = null!, _benchState = null!, _proofState = null!;
    private StackPanel _results = null!, _proofResults = null!, _historyBody = null!;
    private Button _measureBtn = null!, _proofNowBtn = null!, _proofAftBtn = null!;
    /// <summary>
    /// _duration follows the duration pills. _benchDuration copies it when a run starts, so the
    /// frame-count check in FinishMeasure uses the length the run was actually started with, even
    /// if the pill changes mid-run.
    /// </summary>
    private int _duration = 60;
    private int _benchDuration = 60;
    /// <summary>
    /// Remembers which button started the current run, because BenchResult does not carry it.
    /// FinishMeasure compares it with Lc.BenchProofBefore and Lc.BenchProofAfter, and any other
    /// value is labelled as a plain measurement.
    /// </summary>
    private string _benchMode = Lc.Blank;
    /// <summary>
    /// True while StartMeasure holds its own App.UseFps(true). This keeps the UseFps(false) in
    /// ResetButtons balanced with it, and it gates FinishMeasure in Tick so a BenchDone is only
    /// consumed for a run started here.
    /// </summary>
    private bool _fpsHeld;

    public override void Build()
    {
        Header();

        _fpsText = new TextBlock
        {
            Text = Lc.DashDash, FontSize = 64, FontWeight = FontWeights.Bold,
            FontFamily = Ui.Res<FontFamily>(Lc.FontMono), Foreground = Ui.Res<Brush>(Lc.ResAccent),
            LineHeight = 64,
        };
        _gameText = Ui.Muted(Lc.FpsNoGame, 12.5);
        var headline = Ui.Stack(Ui.Section(Lc.FpsHeadline), Ui.M(_fpsText, top: 2), _gameText);

        _avg = Stat(); _low1 = Stat(); _low01 = Stat();
        _frame = Stat();
        var grid = new UniformGrid { Columns = 4, VerticalAlignment = VerticalAlignment.Center };
        grid.Children.Add(Stat(Lc.FpsAvg, _avg));
        grid.Children.Add(Stat(Lc.FpsLow1Label, _low1));
        grid.Children.Add(Stat(Lc.FpsLow01, _low01));
        grid.Children.Add(Stat(Lc.FtTitle, _frame));

        Root.Children.Add(Ui.Hero(Ui.Weighted(20, new[] { 1, 1.7 }, headline, grid)));

        _graph = new SparkGraph { Labels = false, Height = 150, Max = 0, Slots = 240, Margin = new Thickness(0, 14, 0, 0), LineWidth = 1.5 };
        _graphInfo = Ui.Muted(Lc.FpsGraphEmpty, 12);
        Root.Children.Add(Ui.M(Ui.Card(Ui.Stack(Ui.H2(Lc.FtTitle), Ui.M(_graphInfo, top: 3), _graph)), top: 14));

        // ---- Overlay setup ----
        Root.Children.Add(Ui.M(Ui.Section(Lc.OvSectionSetup), left: 4, top: 28, bottom: 10));
        Root.Children.Add(OverlaySetup());

        // ---- Benchmark ----
        Root.Children.Add(Ui.M(Ui.Section(Lc.BenchSection), left: 4, top: 28, bottom: 10));

        _benchState = Ui.M(Ui.Muted(Lc.BenchHint, 12.5), top: 3, bottom: 14);

        // Every bench button routes through StartMeasure, which also works as Stop while a run is
        // active.
        _measureBtn = Ui.Btn(Lc.BenchStart, Lc.BtnAccent, () => StartMeasure(Lc.Blank));
        // The pill values are the fixed strings shown, so int.Parse cannot fail, and the default
        // "60" matches the initial _duration.
        WrapPanel dur = Ui.Pills(Lc.BenchDuration, new[] { "30", "60", "120" }, "60", v => _duration = int.Parse(v),
            new[] { Lc.BenchDur30, Lc.BenchDur60, Lc.BenchDur120 });
        var measure = Ui.Card(Ui.Stack(Ui.H2(Lc.BenchMeasure), _benchState,
            Ui.HStack(Ui.VC(dur), Ui.M(_measureBtn, left: 10)),
            Ui.M(_results = new StackPanel(), top: 14)));

        _proofNowBtn = Ui.Btn(Lc.BenchCaptureNow, Lc.BtnNormal, () => StartMeasure(Lc.BenchProofBefore));
        _proofAftBtn = Ui.Btn(Lc.BenchTryTweak, Lc.BtnAccent, () => StartMeasure(Lc.BenchProofAfter));
        _proofState = Ui.M(Ui.Muted(Lc.Blank, 12.5), top: 3, bottom: 14);
        var proof = Ui.Card(Ui.Stack(Ui.H2(Lc.ProofTitle), _proofState,
            Ui.Wrap(Ui.M(_proofNowBtn, right: 8, bottom: 6), Ui.M(_proofAftBtn, bottom: 6)),
            Ui.M(_proofResults = new StackPanel(), top: 10)));

        Root.Children.Add(Ui.Columns(14, measure, proof));

        // ---- History ----
        _historyBody = new StackPanel();
        Root.Children.Add(Ui.M(Ui.Card(Ui.Stack(
            Ui.Add(Ui.Cols(Lc.ColStar, Lc.ColAuto), Ui.H2(Lc.BenchHistory),
                Ui.At(Ui.Btn(Lc.BenchClear, Lc.BtnGhost, () =>
                {
                    // Clearing asks for confirmation first and empties only the history list.
                    // App.Set.ProofBefore is kept, so the proof panel and the After button still
                    // work.
                    if (App.Win.Ask(Lc.BenchClearAsk, Lc.BenchClearTitle)) { App.Set.Benchmarks.Clear(); App.Set.Save(); BuildHistory(); }
                }), 1, 0)),
            Ui.M(_historyBody, top: 12))), top: 14));

        UpdateProofState();
        BuildHistory();
        // The After run needs a saved Before record to compare against, so the button starts
        // disabled until one exists.
        _proofAftBtn.IsEnabled = App.Set.ProofBefore != null;
        if (App.Set.ProofBefore != null) ShowProof(null);
    }

    private static TextBlock Stat() => new TextBlock
    {
        Text = Lc.DashDash, FontSize = 24, FontWeight = FontWeights.SemiBold, Foreground = Ui.B(Lc.ResText),
    };

    private static UIElement Stat(string label, TextBlock value) =>
        Ui.Stack(Ui.Muted(label.ToUpperInvariant(), 10.5), Ui.M(value, top: 4));

    private FrameworkElement OverlaySetup()
    {
        var s = App.Set.Overlay;
        // Each option change persists the settings and refreshes the overlay. The on/off toggle
        // instead calls OverlayManager.SetPerf with the new state.
        Action save = () => { App.Set.Save(); OverlayManager.Refresh(); };
        var toggle = Ui.Toggle(s.On, v => { s.On = v; App.Set.Save(); OverlayManager.SetPerf(v); });
        var head = Ui.Add(Ui.Cols(Lc.ColStar, Lc.ColAuto), Ui.Stack(Ui.H2(Lc.OvTitle), Ui.M(Ui.Muted(Lc.OvDesc, 12.5), top: 3, right: 30)),
            Ui.At(Ui.VC(toggle), 1, 0));

        var pos = Ui.Pills(Lc.OvCorner, new[] { "tr", "tl", "br", "bl" }, s.Corner, v => { s.Corner = v; save(); },
            new[] { Lc.OvPosTR, Lc.OvPosTL, Lc.OvPosBR, Lc.OvPosBL });
        // Scale ranges from 70 to 160 and opacity from 30 to 100, in steps of 5. The slider value
        // is cast to int, which truncates any fraction.
        var sizeRow = Ui.SliderRow(70, 160, s.Scale, 5, v => v + Lc.Pct, v => { s.Scale = (int)v; save(); });
        var alphaRow = Ui.SliderRow(30, 100, s.Opacity, 5, v => v + Lc.Pct, v => { s.Opacity = (int)v; save(); });

        var rows = new WrapPanel();
        // Local helper: each checkbox writes through its own setter, then calls save so the
        // overlay picks up the change at once.
        void AddCheck(string label, bool val, Action<bool> set) { var t = Ui.Check(label, val, v => { set(v); save(); }); t.Margin = new Thickness(0, 0, 20, 10); rows.Children.Add(t); }
        AddCheck(Lc.FpsLabelFps, s.ShowFps, v => s.ShowFps = v);
        AddCheck(Lc.FpsLow1, s.ShowLows, v => s.ShowLows = v);
        AddCheck(Lc.FtTitle, s.ShowFrameTime, v => s.ShowFrameTime = v);
        AddCheck(Lc.OvGraph, s.ShowGraph, v => s.ShowGraph = v);
        AddCheck(Lc.LblCpu, s.ShowCpu, v => s.ShowCpu = v);
        AddCheck(Lc.LblGpu, s.ShowGpu, v => s.ShowGpu = v);
        AddCheck(Lc.LblTemps, s.ShowTemps, v => s.ShowTemps = v);
        AddCheck(Lc.Ram, s.ShowRam, v => s.ShowRam = v);
        AddCheck(Lc.OvVram, s.ShowVram, v => s.ShowVram = v);
        AddCheck(Lc.OvHoriz, s.Horizontal, v => s.Horizontal = v);

        var body = Ui.Columns(24,
            Ui.Stack(Ui.M(Ui.Muted(Lc.OvPosition, 12), bottom: 8), pos, Ui.M(Ui.Muted(Lc.OvWhat, 12), top: 10, bottom: 8), rows),
            Ui.Stack(Ui.M(Ui.Muted(Lc.OvSize, 12), bottom: 4), sizeRow, Ui.M(Ui.Muted(Lc.OvOpacity, 12), top: 12, bottom: 4), alphaRow));
        return Ui.Card(Ui.Stack(head, Ui.M(body, top: 18)));
    }

    /// <summary>
    /// Showing and hiding the page take and release one App.UseFps reference. A running benchmark
    /// holds a separate one through _fpsHeld.
    /// </summary>
    public override void OnShow() { App.UseFps(true); }
    public override void OnHide() { App.UseFps(false); }

    public override void Tick()
    {
        var d = App.Fps.Latest;
        // Matches only a non-null sample with Pid above zero. A null sample or one with no process
        // falls through to the placeholder branch.
        if (d is { Pid: > 0 })
        {
            _fpsText.Text = d.Fps.ToString();
            _gameText.Text = d.App + Lc.FpsPid + d.Pid;
            _avg.Text = d.Avg.ToString(Lc.Fx1);
            _low1.Text = d.Low1.ToString(Lc.Fx1);
            _low01.Text = d.Low01.ToString(Lc.Fx1);
            _frame.Text = d.FrameMs.ToString(Lc.Fx2) + Lc.UnitMs;
            // 1% low turns red when it falls below half the average. For example, with an average
            // of 120 and a 1% low of 55, 55 is under 60, so it shows CBad.
            _low1.Foreground = Ui.B(d.Low1 < d.Avg * 0.5 ? Lc.CBad : Lc.ResText);

            _graph.Set(d.Hist);
            // Max throws on an empty sequence, so the caption is only updated when Hist has
            // values. It shows the largest entry of Hist.
            if (d.Hist.Length > 0) _graphInfo.Text = Lc.FpsGraph + d.Hist.Max().ToString(Lc.Fx2) + Lc.FpsWorst;
        }
        else
        {
            _fpsText.Text = Lc.DashDash;
            _avg.Text = _low1.Text = _low01.Text = _frame.Text = Lc.DashDash;
            // Message priority is an error from the sample first, then overlay safe mode, then the
            // plain no-game text. The ?. handles a null sample.
            _gameText.Text = d?.Error != null ? Lc.ErrPrefix + d.Error
                : OverlayManager.SafeMode ? Lc.FpsSafePrefix + OverlayManager.SafeGame + Lc.FpsSafeSuffix
                : Lc.FpsNoGame;
        }

        var f = App.Fps;
        // While a run is active only the countdown updates. Completion is handled only when this
        // page holds the FPS reference it took in StartMeasure.
        if (f.BenchRunning)
        {
            // Math.Ceiling rounds the remaining time up, so 4.2 seconds left displays as 5.
            _benchState.Text = (f.BenchWaiting ? Lc.BenchWaiting : Lc.BenchTesting + f.BenchApp + Lc.CommaSp
                + Math.Ceiling(f.BenchLeft) + Lc.BenchSecondsTail);
            _benchState.Foreground = Ui.B(Lc.CAccent);
        }
        else if (f.BenchDone && _fpsHeld)
            FinishMeasure();
    }

    private void StartMeasure(string mode)
    {
        // An After run without a saved Before only shows a toast and changes no state.
        if (mode == Lc.BenchProofAfter && App.Set.ProofBefore == null)
        {
            App.Toast(Lc.BenchNeedBefore);
            return;
        }
        // Only the button that started the run is enabled during it, so clicking it cancels the
        // run, releases the hold and restores every button.
        if (App.Fps.BenchRunning)
        {
            App.Fps.CancelBench();
            ResetButtons();
            _benchState.Text = Lc.BenchCancelled;
            _benchState.Foreground = Ui.B(Lc.CMuted);
            return;
        }

        _benchMode = mode;
        // The reference is taken only once, even across repeated starts, so ResetButtons releases
        // exactly one.
        if (!_fpsHeld) { App.UseFps(true); _fpsHeld = true; }
        // Assigning inside the call records the duration this run uses for the later plausibility
        // check.
        App.Fps.StartBench(_benchDuration = _duration);

        // All three buttons are disabled, then the one matching the mode is re-enabled and
        // relabelled Stop.
        _measureBtn.IsEnabled = _proofNowBtn.IsEnabled = _proofAftBtn.IsEnabled = false;
        var active = mode == Lc.BenchProofBefore ? _proofNowBtn : mode == Lc.BenchProofAfter ? _proofAftBtn : _measureBtn;
        active.IsEnabled = true;
        active.Content = Lc.BenchStop;
        _benchState.Text = Lc.BenchStarting + _duration + Lc.BenchStartingTail;
        App.Toast(Lc.BenchLaunchHint);
    }

    private void ResetButtons()
    {
        if (_fpsHeld) { App.UseFps(false); _fpsHeld = false; }
        _measureBtn.Content = Lc.BenchStart;
        _proofNowBtn.Content = Lc.BenchCaptureNow;
        _proofAftBtn.Content = Lc.BenchTryTweak;
        _measureBtn.IsEnabled = _proofNowBtn.IsEnabled = true;
        _proofAftBtn.IsEnabled = App.Set.ProofBefore != null;
        UpdateProofState();
    }

    private void FinishMeasure()
    {
        // Reads the result and clears BenchDone before anything else, so the next Tick does not
        // call FinishMeasure a second time. ResetButtons also clears _fpsHeld, which closes that
        // path too.
        var r = App.Fps.BenchResult;
        App.Fps.BenchDone = false;
        // Copies the mode before clearing it, because the rest of the method still branches on it.
        var mode = _benchMode;
        _benchMode = Lc.Blank;
        ResetButtons();

        // A null result adds no record, leaves the proof untouched and shows the no-data state.
        if (r == null)
        {
            _benchState.Text = Lc.BenchNoData;
            _benchState.Foreground = Ui.B(Lc.CBad);
            return;
        }

        // The result array is read by position: average, 1% low, 0.1% low, min, max, frame count.
        // The frame count is truncated to int.
        var rec = new BenchRecord
        {
            Date = DateTime.Now, App = App.Fps.BenchApp,
            Label = mode == Lc.BenchProofBefore ? Lc.LabelBefore : mode == Lc.BenchProofAfter ? Lc.LabelAfter : Lc.BenchMeasure,
            Avg = r[0], Low1 = r[1], Low01 = r[2], Min = r[3], Max = r[4], Frames = (int)r[5],
        };
        // Newest records go first. Only one is inserted per run, so dropping the last entry once
        // keeps the list at no more than 40.
        App.Set.Benchmarks.Insert(0, rec);
        if (App.Set.Benchmarks.Count > 40) App.Set.Benchmarks.RemoveAt(App.Set.Benchmarks.Count - 1);

        // tooFew: with an average of 100 FPS over 60 seconds, about 6000 frames are expected, so
        // fewer than 3000 is suspect. spiky: with an average of 100, a 1% low under 10 is suspect.
        // Any run under 300 frames is also flagged, and the message picks too-few first, then
        // stutter, then short.
        bool tooFew = rec.Frames < rec.Avg * _benchDuration * 0.5;
        bool spiky = rec.Avg > 0 && rec.Low1 < rec.Avg * 0.1;
        if (tooFew | spiky || rec.Frames < 300)
        {
            _benchState.Text = Lc.BenchDoneHead + rec.App + Lc.BenchSuspect
                + (tooFew ? Lc.BenchTooFew : spiky ? Lc.BenchStutter : Lc.BenchShort) + Lc.BenchSuspectTail;
            _benchState.Foreground = Ui.B(Lc.CWarn);
        }
        else
        {
            _benchState.Text = Lc.BenchDoneHead + rec.App + Lc.DotSep + rec.Frames.ToString(Lc.FmtCount) + Lc.BenchFramesTail;
            _benchState.Foreground = Ui.B(Lc.CGood);
        }

        // The Measure card shows only the latest run, without a baseline.
        _results.Children.Clear();
        _results.Children.Add(Compare(rec, null));

        // A Before run replaces any earlier saved Before record. An After run is compared only if
        // a Before still exists.
        if (mode == Lc.BenchProofBefore)
        {
            App.Set.ProofBefore = rec;
            App.Toast(Lc.ProofSavedToast);
            ShowProof(null);
        }
        else if (mode == Lc.BenchProofAfter && App.Set.ProofBefore != null)
        {
            ShowProof(rec);
            App.Win.Navigate(Lc.PgFpsK, null);
            App.Toast(Lc.ProofDoneToast);
        }

        // Saved once, after both the history list and the proof record have changed.
        App.Set.Save();
        UpdateProofState();
        BuildHistory();
    }

    private void UpdateProofState()
    {
        var b = App.Set.ProofBefore;
        _proofState.Text = b == null ? Lc.ProofNone
            : Lc.ProofSaved + b.App + Lc.DotSep + b.Avg.ToString(Lc.Fx1) + Lc.ProofAvgTail + b.Date.ToString(Lc.ProofDateFmt) + Lc.ProofTail;
    }

    /// <summary>
    /// With a null argument this shows just the saved Before figures. With an After record it shows
    /// percentage changes and a cell-by-cell comparison.
    /// </summary>
    private void ShowProof(BenchRecord? after)
    {
        _proofResults.Children.Clear();
        var before = App.Set.ProofBefore;
        if (before == null) return;
        if (after == null)
        {
            _proofResults.Children.Add(Compare(before, null));
            return;
        }

        var box = new StackPanel();
        // Percent change relative to Before: 100 to 112 gives +12.0. A zero baseline yields 0
        // instead of dividing by zero. The plus sign is added by hand because negative values
        // already format with a minus.
        double dAvg = before.Avg > 0 ? (after.Avg - before.Avg) / before.Avg * 100 : 0;
        double dLow = before.Low1 > 0 ? (after.Low1 - before.Low1) / before.Low1 * 100 : 0;
        box.Children.Add(new TextBlock
        {
            Text = (dAvg >= 0 ? Lc.Plus : Lc.Blank) + dAvg.ToString(Lc.Fx1) + Lc.ProofAvgDelta,
            FontSize = 34, FontWeight = FontWeights.Bold, FontFamily = Ui.Res<FontFamily>(Lc.FontMono),
            Foreground = dAvg >= 0 ? Ui.Res<Brush>(Lc.ResAccent) : Ui.B(Lc.CBad),
        });
        box.Children.Add(Ui.Text((dLow >= 0 ? Lc.Plus : Lc.Blank) + dLow.ToString(Lc.Fx1) + Lc.ProofLowDelta + after.App,
            13, dLow >= 0 ? Lc.CGood : Lc.CBad, true, true));
        box.Children.Add(Ui.M(Compare(after, before), top: 14));

        _proofResults.Children.Add(new Border
        {
            Background = Ui.Res<Brush>(Lc.ResCardAlt), BorderBrush = Ui.B(Lc.CBorder),
            BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(14), Padding = new Thickness(18),
            Child = box,
        });
        Ui.FadeIn(_proofResults, 10, 360, 0);
    }

    /// <summary>
    /// Builds four cells: average, 1% low, 0.1% low and max. With a baseline, each cell adds an
    /// arrow, the absolute difference and the baseline value, and a difference of exactly zero
    /// counts as up and good. Without one, the 0 passed as prev is never shown.
    /// </summary>
    private static FrameworkElement Compare(BenchRecord rec, BenchRecord? baseline)
    {
        var grid = new UniformGrid { Columns = 4 };
        UIElement Cell(string label, double val, double prev)
        {
            var st = Ui.Stack(Ui.Muted(label.ToUpperInvariant(), 10.5), Ui.Text(val.ToString(Lc.Fx1), 20, Lc.ResText, true, false));
            if (baseline != null)
            {
                double diff = val - prev;
                st.Children.Add(Ui.Text((diff >= 0 ? Lc.ArrowUp : Lc.ArrowDown) + Math.Abs(diff).ToString(Lc.Fx1)
                    + Lc.VsPrefix + prev.ToString(Lc.Fx1) + Lc.CloseParen, 11.5, diff >= 0 ? Lc.CGood : Lc.CBad, false, true));
            }
            return st;
        }
        grid.Children.Add(Cell(Lc.FpsAvg, rec.Avg, baseline?.Avg ?? 0));
        grid.Children.Add(Cell(Lc.FpsLow1Label, rec.Low1, baseline?.Low1 ?? 0));
        grid.Children.Add(Cell(Lc.FpsLow01, rec.Low01, baseline?.Low01 ?? 0));
        grid.Children.Add(Cell(Lc.BenchMax, rec.Max, baseline?.Max ?? 0));
        return grid;
    }

    /// <summary>
    /// Rebuilds the table from scratch on every call. Only the newest 12 of up to 40 stored records
    /// are listed.
    /// </summary>
    private void BuildHistory()
    {
        _historyBody.Children.Clear();
        if (App.Set.Benchmarks.Count == 0)
        {
            _historyBody.Children.Add(Ui.Muted(Lc.BenchNoHistory, 12.5));
            return;
        }

        // The header and every row use the same six column definitions, so the cells line up.
        var head = Ui.Cols(Lc.ColDate, Lc.ColStar, Lc.ColNum, Lc.ColNum, Lc.ColNum, Lc.ColNum);
        int col = 0;
        foreach (var h in new[] { Lc.HistDate, Lc.HistGame, Lc.HistAvg, Lc.FpsLow1Label, Lc.FpsLow01, Lc.HistLabel })
            head.Children.Add(Ui.At(Ui.Muted(h.ToUpperInvariant(), 10.5), col++, 0));
        _historyBody.Children.Add(Ui.M(head, bottom: 8));

        foreach (var b in App.Set.Benchmarks.Take(12))
        {
            var row = Ui.Cols(Lc.ColDate, Lc.ColStar, Lc.ColNum, Lc.ColNum, Lc.ColNum, Lc.ColNum);
            row.Margin = new Thickness(0, 0, 0, 7);
            // The label column is coloured good for After records and muted for the rest.
            Ui.Add(row,
                Ui.Text(b.Date.ToString(Lc.HistDateFmt), 12.5, Lc.CDim, false, false),
                Ui.At(Ui.Text(b.App, 12.5, null, true, false), 1, 0),
                Ui.At(Ui.Text(b.Avg.ToString(Lc.Fx1), 12.5, Lc.ResText, true, false), 2, 0),
                Ui.At(Ui.Text(b.Low1.ToString(Lc.Fx1), 12.5, null, false, false), 3, 0),
                Ui.At(Ui.Text(b.Low01.ToString(Lc.Fx1), 12.5, null, false, false), 4, 0),
                Ui.At(Ui.Text(b.Label, 12.5, b.Label == Lc.LabelAfter ? Lc.CGood : Lc.CMuted, false, false), 5, 0));
            _historyBody.Children.Add(row);
        }
    }
}
