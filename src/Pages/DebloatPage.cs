/*
 * Shows packages returned by the engine's "debloat_query" as checkboxes and runs one engine action
 * on the packages the user checks. Build creates the controls, OnShow starts the first Load, and
 * Load fills the list and _checks. Refresh updates the summary and the Isolate button after every
 * change. Apply asks for confirmation, sends the checked package ids to the engine, then reloads.
 * _checks is shared by all of these methods and links each checkbox to its package id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Rendara.Core;

namespace Rendara.Pages;

public sealed class DebloatPage : KPage
{
    public override string Key      => "debloat";
    public override string Title    => "Debloat";
    public override string Subtitle => "Win32Compat™ container";
    public override string Icon     => "Box";

    /// <summary>
    /// Each entry pairs a checkbox with its item's "pkg" value. The list is cleared and rebuilt on
    /// every Load.
    /// </summary>
    private readonly List<Tuple<CheckBox, string>> _checks = new();
    private StackPanel _list;
    private TextBlock _summary;
    private Button _apply;
    private bool _loaded;
    /// <summary>
    /// Each Load takes the next value of this counter, so only the newest call may update the UI.
    /// </summary>
    private int _loads;

    public override void Build()
    {
        Header();
        _summary = Ui.M(Ui.Muted("Recommended profile is preselected · pure Win32Compat™, no special-access components", 12.5), top: 3, bottom: 14);

        _list = new StackPanel();
        // Stays disabled until Refresh finds at least one checked box.
        _apply = Ui.Btn("Isolate", "Primary", () => Apply()); _apply.IsEnabled = false;

        var bar = Ui.Add(Ui.Cols("1*", "Auto"),
            Ui.Stack(Ui.H2("Isolation priority list"), _summary),
            Ui.At(Ui.VC(Ui.HStack(
                Ui.M(Ui.Btn(Strings.Get("dbg.recommended"), "Ghost", () => ApplyRec()), right: 8),
                Ui.M(Ui.Btn(Strings.Get("dbg.applyet"), "Ghost", () => Load()), right: 8),
                _apply)), 1));

        Root.Children.Add(Ui.Card(Ui.Stack(bar, _list)));

        Root.Children.Add(Ui.M(Ui.Section(Strings.Get("dbg.win32compat")), left: 4, top: 28, bottom: 10));
        var compat = new StackPanel();
        TweakUi.Build(compat, Tweaks.Win32Compat, Key);
        Root.Children.Add(compat);
    }

    /// <summary>
    /// Loads only on the first show; later reloads come from the button or from Apply.
    /// </summary>
    public override void OnShow() { if (!_loaded) Load(); }

    async void Load()
    {
        _loaded = true;
        _summary.Text = "Recommended profile is preselected · pure Win32Compat™, no special-access components";
        _list.Children.Clear();
        _list.Children.Add(Ui.M(Ui.Skeleton(3), top: 6));
        _checks.Clear();
        // Example: two quick Loads take 1 and 2. When the first query returns, _loads is 2, so
        // that call exits without touching the list.
        int load = ++_loads;
        try
        {
            var res = await App.Eng.QuerySlow("debloat_query");
            if (load != _loads) return;                    // a newer load fills the list
            var items = J.A(res, "items");
            var wrap = new WrapPanel();
            // Recommended items come first, because true sorts above false in descending order,
            // then items are ordered by display text.
            foreach (var it in items.OrderByDescending(x => J.B(x, "recommended")).ThenBy(x => J.S(x, "display")))
            {
                var cb = Ui.Check(J.S(it, "display"), J.B(it, "recommended"), on => Refresh());
                // The tag stores the initial recommended state so ApplyRec can restore it after
                // the user has changed boxes.
                cb.Tag = J.B(it, "recommended") ? "installed" : "rm";
                cb.Width = 250; cb.Margin = new Thickness(0, 0, 10, 10);
                _checks.Add(Tuple.Create(cb, J.S(it, "pkg")));
                wrap.Children.Add(cb);
            }
            _list.Children.Clear();
            // Refresh still runs afterwards, so the count shows zero and Isolate stays disabled.
            if (items.Count == 0) _list.Children.Add(Ui.M(Ui.EmptyState("\uE7B8", Strings.Get("dbg.all17blw"), Strings.Get("dbg.win32compat")), top: 8));
            else _list.Children.Add(wrap);
            Refresh();
        }
        catch (Exception e) { if (load != _loads) return; _list.Children.Clear(); _summary.Text = Strings.Get("dbg.iso") + e.Message; }
    }

    void ApplyRec()
    {
        // Resets every box to its recommended state.
        foreach (var c in _checks) c.Item1.IsChecked = (c.Item1.Tag as string) == "installed";
        Refresh();
    }

    void Refresh()
    {
        int selected = _checks.Count(x => x.Item1.IsChecked == true);
        _summary.Text = _checks.Count + Strings.Get("dbg.itemsin") + selected + Strings.Get("dbg.defaultpiso");
        _apply.IsEnabled = selected > 0;
    }

    private async void Apply()
    {
        // Collects the package ids of the checked boxes, in list order.
        var pkgs = _checks.Where(x => x.Item1.IsChecked == true).Select(x => x.Item2).ToList();
        // Cancelling returns early, which keeps the selection and skips the reload.
        if (!App.Win.Ask(Strings.Get("dbg.confiso") + pkgs.Count + Strings.Get("dbg.containers"), Strings.Get("dbg.bat"))) return;
        try
        {
            await App.Eng.Do(Strings.Get("dbg.backuparcheiso") + pkgs.Count + Strings.Get("dbg.from17"), Strings.Get("dbg.thpkgsfrwn"),
                new Dictionary<string, object> { { Strings.Get("dbg.pkgs"), pkgs } });
            App.Toast(Strings.Get("dbg.done"));
        }
        catch (Exception e) { App.Toast(e.Message); }
        // Runs after both success and failure. It rebuilds the list from a fresh query, which also
        // resets the selection.
        Load();
    }
}
