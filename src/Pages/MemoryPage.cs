/*
 * Shows a memory dashboard: Build lays out a ring gauge, four stat readouts, a leak notice,
 * auto-purge settings and a list of top processes. Tick repaints the readouts from App.St.Latest
 * and rebuilds the process list once three seconds have passed since the last rebuild. OnShow asks
 * the engine for the auto-purge state, and the toggle is only enabled after that answer arrives.
 * Flipping the toggle, or picking a threshold pill while it is on, sends an enable or disable
 * action that carries _threshold and then reloads the state. Each process row offers a kill that
 * must be confirmed first.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Rendara.Controls;
using Rendara.Core;
using static Rendara.Lang.Sx;

namespace Rendara.Pages;

public sealed class MemoryPage : KPage
{
    public override string Key => Ux.Memory;
    public override string Title => O.PageMemory;
    public override string Subtitle => O.PageMemorySub;
    public override string Icon => KIcon.Memory;

    private RingGauge _ring = null!;
    private TextBlock _usedText = null!, _cachedText = null!, _freeText = null!, _handlesText = null!, _leakText = null!;
    private StackPanel _procList = null!;
    private StackPanel _hwList = null!;
    private CheckBox _autoPurge = null!;
    private WrapPanel _threshPills = null!;

    /// <summary>
    /// Holds a tab key from Ux; any value other than ByHandles or ByCpu sorts the list by working
    /// set.
    /// </summary>
    private string _sort = Ux.ByMemory;
    /// <summary>
    /// Sent as ThresholdKB; the default of 100000 matches the pill that starts selected.
    /// </summary>
    private int _threshold = 100000;

    /// <summary>
    /// Shows "—" until the first Tick fills in a value.
    /// </summary>
    private static TextBlock Stat() => new() { Text = "—", FontSize = 20, FontWeight = FontWeights.SemiBold, Foreground = Ui.B(T.TextA) };
    private static UIElement Stat(string label, TextBlock value) => Ui.Stack(Ui.Muted(label.ToUpperInvariant(), 10.5), Ui.M(value, top: 4));

    public override void Build()
    {
        Header(null);

        _ring = new RingGauge { Width = 120, Height = 120, Thickness = 10, TextSize = 26, Caption = O.MemUsed };

        _usedText = Stat(); _cachedText = Stat(); _freeText = Stat(); _handlesText = Stat();
        var stats = new UniformGrid { Columns = 4, VerticalAlignment = VerticalAlignment.Center };
        stats.Children.Add(Stat(O.MemUsed, _usedText));
        stats.Children.Add(Stat(O.MemCached, _cachedText));
        stats.Children.Add(Stat(O.MemFree, _freeText));
        stats.Children.Add(Stat(O.MemHandles, _handlesText));

        _leakText = Ui.M(Ui.Muted(O.MemLeakIdle, 12.5), top: 10);
        var actions = Ui.Wrap(
            Ui.M(Ui.Btn(O.BtnStandby, O.BtnStandbySub, () => Actions.FreeRam()), right: 8),
            Ui.Btn(O.BtnGameBoost, O.BtnGameBoostSub, () => Actions.GameBoost()));

        var mainCol = Ui.VC(Ui.M(Ui.Stack(stats, _leakText, Ui.M(actions, top: 14)), left: 26));

        Root.Children.Add(Ui.Hero(Ui.Add(Ui.Cols("Auto", "1*"), _ring, Ui.At(mainCol, 1))));

        // Auto purge
        _autoPurge = Ui.Toggle(false, v => SetAutoPurge(v));
        // Stays disabled until LoadAuto reads the engine's real state, so a click cannot act on
        // the default false.
        _autoPurge.IsEnabled = false;
        _hwList = new StackPanel();
        _threshPills = Ui.Pills("Threshold", new[] { "50000", "100000", "150000" }, "100000",
            OnThreshold, new[] { "50 MB", "100 MB", "150 MB" });

        var autoRow = UiKit.SettingRow(O.MemAutoPurge, O.MemAutoPurgeSub, O.MemAutoPurgeHint, _autoPurge);
        Root.Children.Add(Ui.M(Ui.Card(Ui.Stack(autoRow,
            Ui.HStack(Ui.M(Ui.VC(Ui.Muted("Trim when ≥", 12.5)), right: 12), _threshPills),
            Ui.M(_hwList, top: 12)), O.InfoAuto), top: 14));

        // Processes
        _procList = new StackPanel();
        var tabs = Ui.Tabs(new[] { Ux.ByMemory, Ux.ByHandles, Ux.ByCpu }, Ux.ByMemory, s => { _sort = s; RefreshProcList(true); });
        Root.Children.Add(Ui.M(Ui.Add(Ui.Cols("1*", "Auto"), Ui.VC(Ui.Section(O.MemTopProcs)), Ui.At(tabs, 1)), left: 4, top: 28, bottom: 10));
        Root.Children.Add(_procList);
    }

    public override void OnShow() { LoadAuto(); RefreshProcList(true); }

    public override void Tick()
    {
        var s = App.St.Latest;
        if (s is null) return;
        _ring.Animate(s.RamPct, System.Math.Round(s.RamPct) + "%");
        _usedText.Text = s.RamUsedGB.ToString("F1") + O.UnitGB;
        _cachedText.Text = s.CachedGB.ToString("F1") + O.UnitGB;
        _freeText.Text = s.FreeGB.ToString("F1") + O.UnitGB;
        _handlesText.Text = s.Handles.ToString("N0");
        // The total handle count turns red above 300000.
        _handlesText.Foreground = Ui.B(s.Handles > 300000 ? T.Red : T.TextA);
        // Names the top handle holder only above 50000 handles; for example, 62000 handles shows
        // "⚠️ name (62,000)".
        _leakText.Text = s.TopHandleCount > 50000
            ? $"⚠️ {s.TopHandleName} ({s.TopHandleCount:N0})"
            : O.MemLeakIdle;
        _leakText.Foreground = Ui.B(s.TopHandleCount > 50000 ? T.Amber : T.TextD);
        // Limits rebuilds from Tick to one every three seconds; tab changes and OnShow rebuild at
        // once.
        if ((System.DateTime.Now - _lastProcRefresh).TotalSeconds >= 3) RefreshProcList(false);
    }

    private async void LoadAuto()
    {
        try
        {
            var r = await App.Eng.QuerySlow(S.Memory.QueryAutoPurge);
            // the threshold the running purge uses, before the switch (a pill picked while it is on re-sends it)
            int saved = (int)J.D(r, "ThresholdKB", 0);
            // A value of zero or a missing value keeps the current selection. Pills are matched by
            // string tag, so a saved 75000 checks no pill but still becomes the threshold.
            if (saved > 0)
            {
                _threshold = saved;
                foreach (var pill in _threshPills.Children.OfType<RadioButton>()) pill.IsChecked = (string)pill.Tag == saved.ToString();
            }
            _autoPurge.IsChecked = J.B(r, JK.Enabled);
            // If the query fails before this point, the catch leaves the toggle disabled.
            _autoPurge.IsEnabled = true;
            // Cleared first so that repeated loads do not stack duplicate entries.
            _hwList.Children.Clear();
            var hw = J.A(r, JK.Hardware);
            if (hw.Count > 0)
            {
                _hwList.Children.Add(Ui.M(Ui.Muted(O.MemHwFeatures, 11.5), bottom: 4));
                // JSON strings are unquoted through GetString; other kinds are shown as raw JSON
                // text.
                foreach (var h in hw) _hwList.Children.Add(Ui.Text(h.ValueKind == System.Text.Json.JsonValueKind.String ? h.GetString()! : h.ToString(), 12, T.TextB, false, true));
            }
        }
        catch (System.Exception ex)
        {
            // The error message replaces the hardware list.
            _hwList.Children.Clear();
            _hwList.Children.Add(Ui.Text(ex.Message, 12, T.Red, false, true));
        }
    }
    private async void SetAutoPurge(bool v)
    {
        // Blocks further clicks while the action runs; LoadAuto enables the toggle again once its
        // query succeeds.
        _autoPurge.IsEnabled = false;
        // The threshold is only sent when enabling; disabling passes no arguments.
        try { await App.Eng.Do(v ? O.MemPurgeStarted : O.MemPurgeStopped, v ? S.Memory.ActEnablePurge : S.Memory.ActDisablePurge, v ? new Dictionary<string, object> { ["ThresholdKB"] = _threshold } : null); }
        catch (System.Exception ex) { App.Toast(ex.Message); }
        // Reloads whether or not the action failed, so the toggle and pills reflect what the
        // engine reports.
        LoadAuto();
    }

    private void OnThreshold(string v)
    {
        _threshold = int.Parse(v);
        // Re-enabling sends the new threshold to a purge that is already on; while off, the value
        // is only kept for the next enable.
        if (_autoPurge.IsChecked == true) SetAutoPurge(true);
    }

    private System.DateTime _lastProcRefresh = System.DateTime.MinValue;

    private void RefreshProcList(bool force)
    {
        // Needs a snapshot with a process list; without one, the current list and timestamp are
        // left unchanged.
        if (App.St.Latest is not { Processes: not null } s) return;
        _lastProcRefresh = System.DateTime.Now;

        // Drops PIDs 4 and below.
        var procs = s.Processes.Where(p => p.Pid > 4);
        // CPU counts as 0 when there is no CPU map or the PID is missing from it.
        double Cpu(ProcInfo p) => s.ProcCpu is not null && s.ProcCpu.TryGetValue(p.Pid, out var c) ? c : 0;
        var ordered = _sort switch
        {
            var x when x == Ux.ByHandles => procs.OrderByDescending(p => p.Handles),
            var x when x == Ux.ByCpu => procs.OrderByDescending(Cpu),
            _ => procs.OrderByDescending(p => p.WorkingSet),
        };
        // Only the top 14 entries are shown after sorting.
        var list = ordered.Take(14).ToList();

        var holder = new StackPanel();
        foreach (var p in list)
        {
            var row = Ui.HStack(
                Ui.M(Ui.VC(Ui.Text(Ui.Size(p.WorkingSet), 12.5, _sort == Ux.ByMemory ? T.Teal : null)), right: 18),
                Ui.M(Ui.VC(Ui.Text($"{p.Handles:N0} {O.MemHandles.ToLowerInvariant()}", 12.5, p.Handles > 50000 ? T.Red : _sort == Ux.ByHandles ? T.Teal : T.TextB)), right: 18),
                Ui.M(Ui.VC(Ui.Text($"{Cpu(p):F1}%", 12.5, _sort == Ux.ByCpu ? T.Teal : T.TextB)), right: 18),
                Ui.Btn(O.BtnCloseProc, O.BtnCloseProcT, () => KillProc(p)));
            // Only direct TextBlock children get the minimum width and right alignment.
            foreach (var u in row.Children)
                if (u is TextBlock tb) { tb.MinWidth = 64; tb.TextAlignment = TextAlignment.Right; }
            var procRow = Ui.Row(null, p.Name, O.PidPrefix + p.Pid + O.Bullet + p.Threads + O.ThreadsSuffix, row);
            procRow.Padding = new System.Windows.Thickness(18, 9, 18, 9);
            // A divider goes in before every row, including the first.
            Widgets.Cards.AddDivider(holder);
            holder.Children.Add(procRow);
        }
        // The new card is built in full before it replaces the old one, so the list is swapped in
        // one step.
        _procList.Children.Clear();
        _procList.Children.Add(Widgets.Cards.Card(holder));
    }

    private void KillProc(ProcInfo p)
    {
        // Returns without any action if the user declines.
        if (!App.Win.Ask(O.CfmKillProcess(p.Name, p.Pid), O.CfmKillProcessT)) return;
        // A failure, such as a process that has already exited, shows an error toast and skips the
        // success toast.
        try { using var proc = Process.GetProcessById(p.Pid); proc.Kill(); }
        catch (System.Exception ex) { App.Toast(O.ToastErrSimple(ex.Message)); return; }
        App.Toast(O.ToastStopped(p.Name));
    }
}
