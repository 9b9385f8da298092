/*
 * Builds the settings screen as a stack of sections inside Root: license key, options, advanced
 * and alert settings, engine actions, change history, file shortcuts and a banner. Each toggle,
 * pill set and slider callback writes its value into App.Set.App and calls App.Set.Save at once.
 * Refresh and SetUninstall query or change state through App.Eng asynchronously and write the
 * results back into controls that Build created. Build must run before OnShow, Refresh or
 * SetUninstall, because those use the fields Build assigns. The history list is rebuilt whenever
 * App raises HistoryChanged or StatesChanged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rendara.Core;
using Rendara.Licensing;

namespace Rendara.Pages;

/// Options + handling of the license key.
public sealed class SettingsPage : KPage
{
    /// <summary>
    /// Each of these four overrides calls into aba.ahi again on every read; none of them caches its
    /// text.
    /// </summary>
    public override string Key => aba.ahi.q();
    public override string Title { get { return aba.ahi.vP(); } }
    public override string Subtitle { get { return aba.ahi.vp(); } }
    public override string Icon { get { return aba.ahi.ax(); } }

    /// <summary>
    /// These start as null! and are assigned in Build. Refresh and SetUninstall use _uninstToggle
    /// and _driverInfo without checks, while RenderKey and RebuildHistory return early on null.
    /// </summary>
    private CheckBox _uninstToggle = null!;
    private TextBlock _driverInfo = null!;
    private StackPanel _keyPanel = null!;
    private StackPanel _histPanel = null!;
    /// <summary>
    /// Caps how many history entries are drawn. It starts at 25 and grows by 50 on each click of
    /// the more button, so with 130 entries 25 show first, then 75, then all 130.
    /// </summary>
    private int _histShow = 25;

    public override void Build()
    {
        Header();

        // license key
        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.VV()), 4, 0, 0, 10));
        // The panel is assigned before RenderKey runs, because RenderKey does nothing while
        // _keyPanel is null.
        _keyPanel = new StackPanel();
        Root.Children.Add(_keyPanel);
        RenderKey();

        // --- options ---
        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.WA()), 4, 26, 0, 10));
        var opts = new StackPanel();
        // The toggle starts unchecked and disabled; Refresh sets its real state and enables it
        // once the engine query succeeds.
        _uninstToggle = Ui.Toggle(false, v => SetUninstall(v));
        _uninstToggle.IsEnabled = false;
        Ui.AddRow(opts, Ui.Row(aba.ahi.Eq(), aba.ahi.bZ(), aba.ahi.Wa(), _uninstToggle));
        Ui.AddRow(opts, Ui.Row(aba.ahi.eI(), aba.ahi.WB(), aba.ahi.Wb(),
            Ui.Toggle(App.Set.App.Tray, b => { App.Set.App.Tray = b; App.Set.Save(); })));
        Ui.AddRow(opts, Ui.Row(aba.ahi.Er(), aba.ahi.WC(), aba.ahi.Wc(),
            Ui.Toggle(App.Set.App.Animations, b => { App.Set.App.Animations = b; App.Animations = b; App.Set.Save(); })));
        // The subtitle puts the text for the detected version between two fixed parts, while the
        // selected pill follows App.Win11Now(). The callback passes true only when the chosen
        // value equals the aba.ahi.SQ() option.
        Ui.AddRow(opts, Ui.Row(aba.ahi.WD(), aba.ahi.Wd(), aba.ahi.WE() + (App.DetectedWin11 ? aba.ahi.SQ() : aba.ahi.Sp()) + aba.ahi.We(),
            Ui.Pills(aba.ahi.WF(), new[] { aba.ahi.Sp(), aba.ahi.SQ() }, App.Win11Now() ? aba.ahi.SQ() : aba.ahi.Sp(), v => App.SetWinVersion(v == aba.ahi.SQ()), null)));
        Root.Children.Add(opts);

        // --- Advanced (auto-optimization) ---
        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.Wf()), 4, 26, 0, 10));
        var adv = new StackPanel();
        var s = App.Set.App;
        Ui.AddRow(adv, Ui.Row(aba.ahi.Ef(), aba.ahi.WG(), aba.ahi.Wg(),
            Ui.Toggle(s.AutoClean, v => { s.AutoClean = v; if (v && s.LastAutoClean.Year < 2000) s.LastAutoClean = System.DateTime.Now; App.Set.Save(); })));
        // The starting pill maps AutoCleanDays into three bands: 1 or less picks the first, 30 or
        // more the third, anything between the middle. For example 7 selects the middle pill. The
        // chosen value is parsed back into the day count.
        Ui.AddRow(adv, Ui.Row(aba.ahi.WH(), aba.ahi.Wh(), aba.ahi.WI(),
            Ui.Pills(aba.ahi.Wi(), new[] { aba.ahi.WJ(), aba.ahi.Wj(), aba.ahi.pI() },
                s.AutoCleanDays <= 1 ? aba.ahi.WJ() : s.AutoCleanDays >= 30 ? aba.ahi.pI() : aba.ahi.Wj(),
                v => { s.AutoCleanDays = int.Parse(v); App.Set.Save(); }, new[] { aba.ahi.WK(), aba.ahi.Wk(), aba.ahi.WL() })));
        Ui.AddRow(adv, Ui.Row(aba.ahi.eK(), aba.ahi.Wl(), aba.ahi.WM(),
            Ui.Toggle(s.AutoRam, v => { s.AutoRam = v; App.Set.Save(); })));
        // The slider spans 60 to 95 in steps of 1, and the value is cast to int before it is
        // stored.
        Ui.AddRow(adv, Ui.Row(aba.ahi.EF(), aba.ahi.Wm(), aba.ahi.WN(),
            Ui.SliderRow(60, 95, s.AutoRamPct, 1, v => v.ToString(aba.ahi.cl()) + aba.ahi.aO(), v => { s.AutoRamPct = (int)v; App.Set.Save(); })));
        Ui.AddRow(adv, Ui.Row(aba.ahi.Ed(), aba.ahi.Wn(), aba.ahi.WO(),
            Ui.Toggle(App.Set.App.BoostAggressive, v => { App.Set.App.BoostAggressive = v; App.Set.Save(); })));
        Root.Children.Add(adv);

        // --- Alerts (temperatures, RAM) ---
        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.Wo()), 4, 26, 0, 10));
        var al = new StackPanel();
        var a = App.Set.App;
        Ui.AddRow(al, Ui.Row(aba.ahi.WP(), aba.ahi.Wp(), aba.ahi.WQ(),
            Ui.Toggle(a.AlertsOn, v => { a.AlertsOn = v; App.Set.Save(); })));
        Ui.AddRow(al, Ui.Row(aba.ahi.Ee(), aba.ahi.Wq(), aba.ahi.WR(),
            Ui.SliderRow(60, 100, a.AlertGpuTemp, 1, v => v.ToString(aba.ahi.cl()) + aba.ahi.OT(), v => { a.AlertGpuTemp = (int)v; App.Set.Save(); })));
        Ui.AddRow(al, Ui.Row(aba.ahi.EF(), aba.ahi.Wr(), aba.ahi.WS(),
            Ui.SliderRow(60, 105, a.AlertCpuTemp, 1, v => v.ToString(aba.ahi.cl()) + aba.ahi.OT(), v => { a.AlertCpuTemp = (int)v; App.Set.Save(); })));
        Ui.AddRow(al, Ui.Row(aba.ahi.eK(), aba.ahi.Ws(), aba.ahi.WT(),
            Ui.SliderRow(70, 99, a.AlertRam, 1, v => v.ToString(aba.ahi.cl()) + aba.ahi.aO(), v => { a.AlertRam = (int)v; App.Set.Save(); })));
        Root.Children.Add(al);

        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.Wt()), 4, 26, 0, 10));
        var drv = new StackPanel();
        _driverInfo = Ui.Muted(aba.ahi.a(), 12.5);
        // When the engine call completes, a toast is shown and Refresh reloads the driver text
        // below the section.
        Ui.AddRow(drv, Ui.Row(aba.ahi.FK(), aba.ahi.WU(), aba.ahi.Wu(), Ui.Btn(aba.ahi.WV(), aba.ahi.OZ(), () =>
            App.Eng.Fire(aba.ahi.cm(), aba.ahi.cN(), null, _ =>
            {
                App.Toast(aba.ahi.Nm());
                Refresh();
            }))));
        Ui.AddRow(drv, Ui.Row(aba.ahi.vr(), aba.ahi.by(), aba.ahi.Wv(), Ui.Btn(aba.ahi.sC(), aba.ahi.OZ(), Actions.RevertAll)));
        Ui.AddRow(drv, Ui.Row(aba.ahi.eu(), aba.ahi.WW(), aba.ahi.Ww(), Ui.Btn(aba.ahi.aY(), aba.ahi.OZ(), () =>
        {
            // With UseShellExecute the shell opens the target; any exception is swallowed, so a
            // failed launch leaves the page unchanged.
            try { Process.Start(new ProcessStartInfo(aba.ahi.aar()) { UseShellExecute = true }); } catch { }
        })));
        Root.Children.Add(drv);
        Root.Children.Add(Ui.M(_driverInfo, 6, 4, 0, 0));

        // --- history ---
        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.WX()), 4, 26, 0, 10));
        _histPanel = new StackPanel();
        Root.Children.Add(_histPanel);
        RebuildHistory();
        // BeginInvoke queues the rebuild on the application dispatcher, so it runs on the UI
        // thread whichever thread raised the event.
        App.HistoryChanged += () => System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(RebuildHistory));
        App.StatesChanged += () => System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(RebuildHistory));

        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.Wx()), 4, 26, 0, 10));
        var files = new StackPanel();
        Ui.AddRow(files, Ui.Row(aba.ahi.Fh(), aba.ahi.WY(), aba.ahi.Wy(), Ui.Btn(aba.ahi.aY(), aba.ahi.OZ(), () =>
        {
            try { Process.Start(new ProcessStartInfo(aba.ahi.aaS(), aba.ahi.az() + Log.Path + aba.ahi.az()) { UseShellExecute = true }); } catch { }
        })));
        Ui.AddRow(files, Ui.Row(aba.ahi.WZ(), aba.ahi.Wz(), aba.ahi.wA(), Ui.Btn(aba.ahi.aY(), aba.ahi.OZ(), () => Actions.OpenUrl(Assets.DataDir))));
        Root.Children.Add(files);

        // The banner image is 54 by 54 with a right margin that separates it from the title and
        // text stacked beside it.
        var heroImg = new System.Windows.Controls.Image
        {
            Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(aba.ahi.Fm())),
            Width = 54, Height = 54, Margin = new Thickness(0, 0, 18, 0)
        };
        RenderOptions.SetBitmapScalingMode(heroImg, BitmapScalingMode.HighQuality);
        var heroTitle = new TextBlock { Text = aba.ahi.wa(), FontSize = 22, FontWeight = FontWeights.Bold, FontFamily = Ui.Res<FontFamily>(aba.ahi.DO()), Foreground = Ui.Res<Brush>(aba.ahi.OF()) };
        var heroText = Ui.Stack(heroTitle, Ui.Muted(aba.ahi.wB(), 12.5));
        var hero = Ui.Add(Ui.Cols(aba.ahi.BF(), aba.ahi.Bf()), heroImg, Ui.At(Ui.VC(heroText), 1, 0));
        Root.Children.Add(Ui.M(Ui.Hero(hero), 0, 26, 0, 0));
    }

    /// <summary>
    /// Clears and redraws the history list from App.Set.History, showing at most _histShow entries
    /// in stored order, or an empty state when there are none.
    /// </summary>
    private void RebuildHistory()
    {
        if (_histPanel == null) return;
        _histPanel.Children.Clear();
        var items = App.Set.History;
        if (items.Count == 0)
        {
            _histPanel.Children.Add(Ui.EmptyState(aba.ahi.eu(), aba.ahi.vQ(), aba.ahi.vq(), null, null));
            return;
        }
        var pnl = new StackPanel();
        foreach (var h in System.Linq.Enumerable.Take(items, _histShow))
        {
            // Each entry is matched to its tweak by Id; an entry whose tweak no longer exists gets
            // null here.
            var tw = System.Linq.Enumerable.FirstOrDefault(App.Tweaks, x => x.Id == h.Id);
            // Timestamps from today or yesterday get their own prefix plus a short time format;
            // older ones use a full date format.
            var when = h.At.Date == System.DateTime.Today ? aba.ahi.Rn() + h.At.ToString(aba.ahi.RO()) :
                       h.At.Date == System.DateTime.Today.AddDays(-1) ? aba.ahi.Ro() + h.At.ToString(aba.ahi.RO()) :
                       h.At.ToString(aba.ahi.QL());
            UIElement act;
            // The reverse button appears only while the tweak is shown, not busy, and its Active
            // flag still equals the recorded On value. Otherwise muted text is shown, with
            // different text when the tweak is missing.
            if (tw == null || !tw.Show || tw.Busy || tw.Active != h.On)
                act = Ui.VC(Ui.Muted(tw == null ? aba.ahi.a() : aba.ahi.vR(), 11.5));
            else
            {
                // The button applies the opposite of the recorded state to this one tweak Id,
                // reversing that entry.
                act = Ui.Btn(aba.ahi.ND(), aba.ahi.OZ(), () => App.SetTweaks(new[] { h.Id }, !h.On));
            }
            Ui.AddRow(pnl, Ui.Row(h.On ? aba.ahi.BV() : aba.ahi.vr(), h.Name,
                (h.On ? aba.ahi.vs() : aba.ahi.vS()) + aba.ahi.bB() + when, act));
        }
        _histPanel.Children.Add(pnl);
        // The more button shows the count still hidden, for example 130 minus 25 gives 105.
        if (items.Count > _histShow)
            _histPanel.Children.Add(Ui.M(Ui.Btn(aba.ahi.vT() + (items.Count - _histShow) + aba.ahi.fk(), aba.ahi.OZ(),
                () => { _histShow += 50; RebuildHistory(); }), 0, 8, 0, 0));
    }

    public override void OnShow()
    {
        Refresh();
    }

    /// <summary>
    /// Redraws the key panel, then queries the engine twice in order. Any exception from either
    /// query replaces the driver text with its message, and the toggle stays disabled if the first
    /// query failed.
    /// </summary>
    private async void Refresh()
    {
        RenderKey();
        try
        {
            var st = await App.Eng.QuerySlow(aba.ahi.OC());
            _uninstToggle.IsChecked = J.B(J.P(st, aba.ahi.Oc()), aba.ahi.BF());
            _uninstToggle.IsEnabled = true;
            var r = await App.Eng.QuerySlow(aba.ahi.aat());
            // Builds the driver line from a text field with a fallback and a numeric field that
            // defaults to 0.
            _driverInfo.Text = J.S(r, aba.ahi.aaU(), aba.ahi.a()) + aba.ahi.FP() + J.D(r, aba.ahi.aau(), 0) + aba.ahi.aaV();
        }
        catch (System.Exception ex) { _driverInfo.Text = ex.Message; }
    }

    /// <summary>
    /// Disabling the toggle first keeps a second change from starting while this one runs.
    /// </summary>
    private async void SetUninstall(bool on)
    {
        _uninstToggle.IsEnabled = false;
        var exe = Environment.ProcessPath!;
        try
        {
            // Turning on passes the current executable path to the engine; turning off sends no
            // parameters.
            if (on)
                await App.Eng.Do(aba.ahi.aaw(), aba.ahi.aaX(), new Dictionary<string, object> { [aba.ahi.aax()] = exe });
            else
                await App.Eng.Do(aba.ahi.aav(), aba.ahi.aaW(), null);
        }
        catch (System.Exception ex) { App.Toast(ex.Message); }
        // Refresh runs after success or failure, re-reading the real state and enabling the toggle
        // again when the query succeeds.
        Refresh();
    }

    // ---------- license key ----------

    private void RenderKey()
    {
        if (_keyPanel == null) return;
        _keyPanel.Children.Clear();

        // Without a stored key, only an empty state is shown and no buttons are added.
        if (!License.HasKey)
        {
            _keyPanel.Children.Add(Ui.EmptyState(aba.ahi.a(), aba.ahi.vG(), aba.ahi.vg(), null, null));
            return;
        }

        var panel = new StackPanel();
        var (state, tag) = Statuses(License.LicenceStatus, License.IsTrial);

        var key = string.IsNullOrEmpty(License.KeyHint) ? aba.ahi.vv() : aba.ahi.vu() + License.KeyHint + aba.ahi.vV();
        // With an expiry date, the prefix depends on IsLifetime and the remaining time is appended
        // when TimeLeftText has a value; without a date, the text depends on IsTrial.
        var exp = License.ExpiresAtLocal is { } end
            ? (License.IsLifetime ? aba.ahi.vw() : aba.ahi.al()) + end.ToString(aba.ahi.aM()) +
              (License.TimeLeftText is { } left ? aba.ahi.th() + left + aba.ahi.fk() : aba.ahi.a())
            : (License.IsTrial ? aba.ahi.Vw() : aba.ahi.vW());
        var (dc, dmax) = License.Devices;
        // The device count is added only when a maximum exists, so (2, 3) appends both numbers
        // while (0, 0) adds nothing.
        if (dmax > 0) exp += aba.ahi.FP() + dc + aba.ahi.dv() + dmax + aba.ahi.vX();
        Ui.AddRow(panel, Ui.Row(aba.ahi.a(), key, exp, null, Ui.Badge(state, tag)));

        var buttons = Ui.HStack();
        buttons.Children.Add(Ui.Btn(aba.ahi.vx(), aba.ahi.OZ(), CopySupportCode));
        buttons.Children.Add(Ui.M(Ui.Btn(aba.ahi.vY(), aba.ahi.OZ(), ConfirmDeactivate), 8, 0, 0, 0));
        Ui.AddRow(panel, Ui.Row(aba.ahi.a(), aba.ahi.vy(), aba.ahi.vZ(), buttons));

        _keyPanel.Children.Add(panel);
    }

    /// <summary>
    /// Maps the license status to a badge label and tag. Trial takes priority over any status, four
    /// known values have their own pairs, and any other value falls through to the last pair.
    /// </summary>
    private static (string State, string Tag) Statuses(string status, bool trial)
    {
        if (trial) return (aba.ahi.aL(), aba.ahi.BY());
        if (status == aba.ahi.vt()) return (aba.ahi.vB(), aba.ahi.Co());
        if (status == aba.ahi.Vy()) return (aba.ahi.vA(), aba.ahi.CO());
        if (status == aba.ahi.VZ()) return (aba.ahi.va(), aba.ahi.ap());
        if (status == aba.ahi.Vz()) return (aba.ahi.fo(), aba.ahi.ap());
        return (aba.ahi.vU(), aba.ahi.Cn());
    }

    // ---------- actions ----------

    private async void CopySupportCode()
    {
        var (ok, code, error) = await License.SupportCodeAsync();
        // A clipboard ExternalException is ignored, so the toast still shows the code for manual
        // copying.
        if (ok) try { Clipboard.SetText(code); } catch (System.Runtime.InteropServices.ExternalException) { }
        App.Toast(ok ? aba.ahi.aas() + code + aba.ahi.aaT() : error);
    }

    private void ConfirmDeactivate()
    {
        // If the user declines the prompt, nothing changes.
        if (!App.Win.Ask(aba.ahi.vz(), aba.ahi.vY())) return;
        _ = DeactivateAndExit();
    }

    private async System.Threading.Tasks.Task DeactivateAndExit()
    {
        // Shutdown runs only after deactivation completes; if DeactivateAsync throws, the
        // exception stays in the task that ConfirmDeactivate discards and the app keeps running.
        await License.DeactivateAsync();
        System.Windows.Application.Current.Shutdown();
    }
}
