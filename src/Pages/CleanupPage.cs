/*
 * Shows the engine's cleanup catalog (App.CleanItems) as checkable rows with sizes the engine
 * reports, and keeps a running total of the checked items. Load asks the engine for a path-to-size
 * map, rebuilds every row and the _rows list, then calls RecalcTotal, which sets the total, the
 * subtitle and whether the clean button is enabled. CleanSelected sends the checked paths to the
 * engine and then runs Load again. Load runs the first time the page is shown with a non-empty
 * catalog, on each App.CatalogLoaded event, from the refresh button and after each cleanup.
 */
namespace Rendara.Pages;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>Junk-file cleanup. Lists the engine's cleanup catalog with the sizes the engine reports and asks
/// the engine to delete the selected items.</summary>
public sealed class CleanupPage : KPage
{
    public override string Key { get => aba.ahi.bT(); }
    public override string Title { get => aba.ahi.Od(); }
    public override string Subtitle { get => aba.ahi.OE(); }
    public override string Icon { get => aba.ahi.Oe(); }

    /// <summary>(checkbox, path, size-in-bytes) rows built from the engine catalog.</summary>
    private readonly List<System.Tuple<CheckBox, string, double>> _rows = new List<System.Tuple<CheckBox, string, double>>();
    private StackPanel _list;
    private TextBlock _total, _sub;
    private Button _clean;
    /// <summary>
    /// Set at the start of every Load, so OnShow starts at most one automatic load; later reloads
    /// come from the catalog event, the refresh button or a cleanup.
    /// </summary>
    private bool _loaded;

    public override void Build()
    {
        Header(null);
        // Its text is replaced by RecalcTotal after each load with the formatted size of the
        // checked rows.
        _total = new TextBlock { Text = aba.ahi.an(), FontSize = 40, FontWeight = System.Windows.FontWeights.Bold, FontFamily = Ui.Res<FontFamily>(aba.ahi.DO()), Foreground = Ui.Res<Brush>(aba.ahi.OF()) };
        _sub = Ui.Muted(aba.ahi.Of(), 12.5);
        _clean = Ui.Btn(aba.ahi.OG(), aba.ahi.DZ(), () => CleanSelected());
        // Stays disabled until RecalcTotal finds at least one checked row.
        _clean.IsEnabled = false;
        var hero = Ui.Add(Ui.Cols(aba.ahi.Bf(), aba.ahi.BF()),
            Ui.Stack(Ui.Section(aba.ahi.Og()), _total, _sub),
            Ui.At(Ui.VC(Ui.HStack(Ui.M(Ui.Btn(aba.ahi.OH(), aba.ahi.Bg(), () =>
            { App.Win.Navigate(aba.ahi.BM(), null); ExtraPage.OpenSub(aba.ahi.lt()); }), 0, 0, 8, 0),
                    Ui.M(Ui.Btn(aba.ahi.Oh(), aba.ahi.dA(), () => Load()), 0, 0, 8, 0), _clean)), 1, 0));
        Root.Children.Add(Ui.Hero(hero));
        _list = new StackPanel { Margin = new System.Windows.Thickness(0, 14, 0, 0) };
        Root.Children.Add(_list);
        // BeginInvoke queues the reload on the WPF dispatcher, so the event may be raised from any
        // thread; no load happens while App.Win is null.
        App.CatalogLoaded += () => System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { if (App.Win != null) Load(); }));
    }
    /// <summary>
    /// When the catalog is still empty, the first load is left to the CatalogLoaded handler added
    /// in Build.
    /// </summary>
    public override void OnShow() { if (!_loaded && App.CleanItems.Count > 0) Load(); }

    private async void Load()
    {
        _loaded = true;
        _sub.Text = aba.ahi.Of();
        _clean.IsEnabled = false;
        // The skeleton appears only before any rows exist, so a reload leaves the previous rows on
        // screen until they are cleared below.
        if (_rows.Count == 0) { _list.Children.Clear(); _list.Children.Add(Ui.Skeleton(6)); }
        var sizes = new Dictionary<string, double>();
        string? failed = null;
        try
        {
            // The reply is read as an object of path-to-size pairs; a value that is not a number
            // is stored as -1, and a non-object reply leaves the map empty.
            var res = await App.Eng.QuerySlow(aba.ahi.yS(), null);
            var root = Rendara.Core.J.P(res, aba.ahi.ys());
            if (root.ValueKind == JsonValueKind.Object)
                foreach (var p in root.EnumerateObject())
                    sizes[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetDouble() : -1;
        }
        catch (Exception ex) { failed = aba.ahi.yT() + ex.Message; }
        _list.Children.Clear(); _rows.Clear();
        var groups = new StackPanel();
        foreach (var it in App.CleanItems)
        {
            // -1 means the engine reported no size for this item.
            string path = Rendara.Core.J.S(it, aba.ahi.mF(), aba.ahi.a());
            double size;
            if (!sizes.TryGetValue(path, out size)) size = -1;
            var cb = new CheckBox { Style = Ui.St(aba.ahi.Cl()), IsChecked = Rendara.Core.J.B(it, aba.ahi.mH()),
                VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(0, 0, 14, 0) };
            cb.Click += delegate { RecalcTotal(); };
            // 500 * 1024 * 1024 = 524,288,000 bytes; only rows larger than that get the extra
            // brush, and a size of -1 shows the fallback text instead of a formatted size.
            var size_tb = Ui.Text(size < 0 ? aba.ahi.an() : Ui.Size(size), 13, size > 500 * 1024 * 1024 ? aba.ahi.BG() : null, true, false);
            var row = Ui.Row(null, Rendara.Core.J.S(it, aba.ahi.DG(), aba.ahi.a()), Rendara.Core.J.S(it, aba.ahi.mG(), aba.ahi.a()), size_tb,
                Rendara.Core.J.B(it, aba.ahi.mH()) ? Ui.Badge(aba.ahi.Ve(), aba.ahi.Co()) : Ui.Badge(aba.ahi.yt(), aba.ahi.CO()));
            ((Grid)row.Child).Children.Add(cb);
            ((Grid)row.Child).ColumnDefinitions[0].Width = System.Windows.GridLength.Auto;
            Widgets.Cards.AddDivider(groups);
            groups.Children.Add(row);
            // CleanSelected and RecalcTotal both read these tuples: the checkbox for the
            // selection, the path for the engine call and the name lookup, and the size for the
            // totals.
            _rows.Add(System.Tuple.Create(cb, path, size));
        }
        _list.Children.Add(Ui.Card(groups));
        RecalcTotal();
        // Comes after RecalcTotal because RecalcTotal overwrites _sub.Text.
        if (failed != null) _sub.Text = failed;
    }

    private void RecalcTotal()
    {
        // Only checked rows with a positive size are summed, so unknown (-1) sizes add nothing;
        // the count below still includes them, so Clean can be enabled while the total shows zero.
        double total = System.Linq.Enumerable.Sum(
            System.Linq.Enumerable.Where(_rows, delegate(System.Tuple<CheckBox, string, double> r) { return r.Item1.IsChecked == true && r.Item3 > 0; }),
            delegate(System.Tuple<CheckBox, string, double> r) { return r.Item3; });
        int selected = System.Linq.Enumerable.Count(_rows, delegate(System.Tuple<CheckBox, string, double> r) { return r.Item1.IsChecked == true; });
        _total.Text = Ui.Size(total);
        _sub.Text = selected + aba.ahi.dv() + _rows.Count + aba.ahi.OI();
        _clean.IsEnabled = selected > 0;
        // Point out the biggest unselected items so the user can see what more could be freed.
        var big = System.Linq.Enumerable.ToList(
            System.Linq.Enumerable.OrderByDescending(
                System.Linq.Enumerable.Where(_rows, delegate(System.Tuple<CheckBox, string, double> r) { return r.Item1.IsChecked != true && r.Item3 >= 50 * 1024 * 1024; }),
                delegate(System.Tuple<CheckBox, string, double> r) { return r.Item3; }));
        double big_total = System.Linq.Enumerable.Sum(big, delegate(System.Tuple<CheckBox, string, double> r) { return r.Item3; });
        // Example: 100 MB checked, and unchecked rows of 300 MB, 80 MB and 20 MB; the 20 MB row is
        // under the 50 * 1024 * 1024 = 52,428,800-byte cutoff, so big_total is 380 MB, which
        // exceeds 100 MB, and the hint is appended.
        if (big_total > total && big.Count > 0)
        {
            // At most the three largest rows are named, each found by matching its path against
            // the catalog entries with the same field call Load uses to read paths.
            string names = string.Join(aba.ahi.DU(), System.Linq.Enumerable.Select(System.Linq.Enumerable.Take(big, 3),
                delegate(System.Tuple<CheckBox, string, double> r) { return Rendara.Core.J.S(System.Linq.Enumerable.FirstOrDefault(App.CleanItems, delegate(JsonElement c) { return Rendara.Core.J.S(c, aba.ahi.mF(), aba.ahi.a()) == r.Item2; }), aba.ahi.DG(), aba.ahi.a()); }));
            _sub.Text += aba.ahi.bB() + Ui.Size(big_total) + aba.ahi.Oi() + names + aba.ahi.OJ();
        }
    }

    private async void CleanSelected()
    {
        var paths = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(
            System.Linq.Enumerable.Where(_rows, delegate(System.Tuple<CheckBox, string, double> r) { return r.Item1.IsChecked == true; }),
            delegate(System.Tuple<CheckBox, string, double> r) { return r.Item2; }));
        try
        {
            // The first argument includes the number of paths, and the whole list goes under a
            // single dictionary key.
            var r = await App.Eng.Do(aba.ahi.yq() + paths.Count + aba.ahi.yR(), aba.ahi.nk(), new System.Collections.Generic.Dictionary<string, object> { { aba.ahi.mu(), paths } });
            // On failure the exception text is shown as a toast and no size is reported.
            App.Toast(aba.ahi.yr() + Ui.Size(Rendara.Core.J.D(r, aba.ahi.nL(), 0)) + aba.ahi.Dv());
        }
        catch (Exception ex) { App.Toast(ex.Message); }
        // Always reloads, even after a failure; the new checkboxes take their checked state from
        // the catalog again, so the user's selections are not kept.
        Load();
    }
}
