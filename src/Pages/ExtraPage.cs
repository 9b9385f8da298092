/*
 * Builds a settings page whose root list shows eight entries, each opening a sub-view that
 * replaces the list inside the same page. Sub clears the shared detail panel, adds a back button
 * that rebuilds the root list, then dispatches on the entry key to one builder method. Builders
 * read and write the shared App.Set objects, and most save and refresh overlays on every change.
 * The storage view scans folders on a background task, tagging each scan with its own cancellation
 * source so that only the newest scan's results are shown. The tools and updates views query
 * App.Eng asynchronously, show a placeholder first and then replace it with the result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Rendara.Core;
using Rendara.Overlays;

namespace Rendara.Pages;

/// <summary>One page that lists the settings windows and opens each of them as a sub-view.</summary>
public sealed class ExtraPage : KPage
{
    /// <summary>
    /// Holds the most recently constructed page, so the static OpenSub can reach it.
    /// </summary>
    static ExtraPage? _instance;
    StackPanel _root = null!;
    StackPanel _detail = null!;
    Canvas? _preview;
    /// <summary>
    /// Consumed once by Build, which clears it before opening the entry, so a later rebuild does
    /// not reopen it.
    /// </summary>
    static string? _pendingSub;   // which entry to open once built (set externally)
    /// <summary>
    /// Folder currently shown by the storage view; it starts empty, which Directory.Exists rejects,
    /// so the first storage visit falls back to a drive.
    /// </summary>
    string _drive = "";
    /// <summary>
    /// Source of the scan in progress; each new scan cancels it before replacing it.
    /// </summary>
    System.Threading.CancellationTokenSource? _scanCts;
    StackPanel _stor = null!;
    private TextBlock _storTxt = null!, _storStatus = null!;
    public override string Key => T.BM;
    public override string Title => T.ob;
    public override string Subtitle => T.oC;
    public override string Icon => T.oc;
    public ExtraPage() => _instance = this;

    // Opens one entry directly, or remembers it until the page is built.
    public static void OpenSub(string key)
    {
        // Before the first Build, or during a rebuild, the key is only stored and Build opens it
        // at its end.
        if (_instance != null && _instance.Built) _instance.Sub(key);
        else _pendingSub = key;
    }

    /// <summary>
    /// Build is also called by the back button after Root is cleared, so it creates fresh panels
    /// every time and leaves no references to older ones.
    /// </summary>
    public override void Build()
    {
        _root = new StackPanel();
        _detail = new StackPanel { Visibility = Visibility.Collapsed };
        Root.Children.Add(_root);
        Root.Children.Add(_detail);

        _root.Children.Add(Ui.H1(Title));
        _root.Children.Add(Ui.M(Ui.Muted(Subtitle, 13.5), 0, 5, 0, 20));

        // The badge functions are evaluated once while each row is created, so a row reflects the
        // settings as they were when the list was built.
        var wins = new StackPanel();
        Ui.AddRow(wins, Win(T.oD, T.bi, T.od, T.bJ, () => App.Set.Crosshair.On));
        Ui.AddRow(wins, Win(T.eF, T.bf, T.oE, T.bK, () => App.Set.Keys.On));
        Ui.AddRow(wins, Win(T.Ep, T.oe, T.oF, T.of, () => !App.Set.Display.IsDefault));
        Ui.AddRow(wins, Win(T.EH, T.oG, T.og, T.oH, () => !string.IsNullOrEmpty(App.Set.App.BgImage)));
        Ui.AddRow(wins, Win(T.oh, T.oI, T.oi, T.lt, null));
        Ui.AddRow(wins, Win(T.eE, T.bV, T.oJ, T.bv, null));
        Ui.AddRow(wins, Win(T.Ed, T.bW, T.oj, T.bw, null));
        Ui.AddRow(wins, Win(T.Bu, T.oK, T.ok, T.bx, null));
        _root.Children.Add(wins);

        // The pending key is copied and cleared before Sub runs, so it opens exactly once.
        if (_pendingSub != null) { var p = _pendingSub; _pendingSub = null; Sub(p); }
    }

    // One settings window: Open button, plus a state badge while it's on.
    Border Win(string icon, string name, string desc, string key, Func<bool>? on)
    {
        // Each row's Open button passes its own key to Sub, and that key must match a case in
        // Sub's switch.
        var open = Ui.Btn(T.md, T.OZ, () => Sub(key));
        // With a null function, or one returning false, no badge is added.
        return Ui.Row(icon, name, desc, open,
                      on != null && on() ? Ui.Badge(T.oL, T.Co) : null);
    }

    public override void OnShow() { }

    void Sub(string? key)
    {
        // Only Crosshair sets _preview again; nulling it here stops RenderPreview from drawing
        // into a canvas left from an earlier visit.
        _detail.Children.Clear();
        _preview = null;
        var back = Ui.Btn(T.ol, T.OZ, () =>
        {
            _detail.Visibility = Visibility.Collapsed;
            _root.Visibility = Visibility.Visible;
            // Root and _root are cleared before Build, because Build adds new panels to Root;
            // otherwise the old ones would stay next to the new ones.
            _root.Children.Clear();
            Built = false;          // rebuild so badges + previews reflect changes
            Root.Children.Clear();
            Build();
            Built = true;
            Ui.FadeIn(_root);
        });
        back.HorizontalAlignment = HorizontalAlignment.Left;
        back.FontFamily = Ui.Res<FontFamily>(T.fG);
        _detail.Children.Add(Ui.M(back, 0, 0, 0, 16));

        // A key with no case leaves the detail view showing only the back button.
        switch (key)
        {
            case T.bJ: Crosshair(); break;
            case T.bK: Keys(); break;
            case T.lt: Storage(); break;
            case T.oH: Appearance(); break;
            case T.of: Display(); break;
            case T.bv: Mouse(); break;
            case T.bw: Tools(); break;
            case T.bx: Updates(); break;
        }

        // The list is hidden only after the builder has filled _detail; the async builders keep
        // adding content after this point.
        _root.Visibility = Visibility.Collapsed;
        _detail.Visibility = Visibility.Visible;
        Ui.FadeIn(_detail);
        Scroller?.ScrollToTop();
    }

    // Pack editor + live preview. Updated whenever a value changes.
    void Crosshair()
    {
        var ch = App.Set.Crosshair;
        // Every control below calls this helper, so each change is saved, pushed to the overlay
        // and redrawn in the preview straight away.
        void Save() { App.Set.Save(); OverlayManager.Refresh(); RenderPreview(); }

        _detail.Children.Add(Ui.Add(Ui.Cols(T.Bf, T.BF),
            Ui.Stack(Ui.H1(T.bi), Ui.M(Ui.Muted(T.oM, 13.5), 0, 5, 30, 20)),
            Ui.At(Ui.Toggle(ch.On, v => { ch.On = v; App.Set.Save(); OverlayManager.SetCrosshair(v); }), 1)));

        void Pick(string p) { ch.Pack = p; Save(); }
        void Col(string c) { ch.Color = c; Save(); }

        // live preview
        _preview = new Canvas { Width = 260, Height = 200, ClipToBounds = true };
        var wrap = new Border
        {
            CornerRadius = new CornerRadius(14), Width = 260, Height = 200, ClipToBounds = true,
            Background = new LinearGradientBrush(Color.FromRgb(42, 58, 74), Color.FromRgb(74, 94, 58), 90),
            Child = _preview
        };

        var packs = Ui.Pills(T.om, CrosshairOverlay.Styles, ch.Pack, p => Pick(p), CrosshairOverlay.StyleNames);

        var controls = Ui.Stack(
            Ui.M(Ui.Muted(T.oN, 12), 0, 0, 0, 8),
            packs,
            Ui.M(Ui.Muted(T.on, 12), 0, 10, 0, 8),
            Ui.Swatches(ch.Color, c => Col(c)),
            Ui.Columns(20,
                Ui.Stack(
                    Ui.M(Ui.Muted(T.oO, 12), 0, 6, 0, 2),
                    Ui.SliderRow(2, 40, ch.Size, 1, v => v.ToString(T.cl), v => { ch.Size = (int)v; Save(); }),
                    Ui.M(Ui.Muted(T.oo, 12), 0, 6, 0, 2),
                    Ui.SliderRow(0, 20, ch.Gap, 1, v => v.ToString(T.cl), v => { ch.Gap = (int)v; Save(); })),
                Ui.Stack(
                    Ui.M(Ui.Muted(T.oP, 12), 0, 6, 0, 2),
                    Ui.SliderRow(1, 8, ch.Thick, 1, v => v.ToString(T.cl), v => { ch.Thick = (int)v; Save(); }),
                    Ui.M(Ui.Muted(T.op, 12), 0, 6, 0, 2),
                    Ui.SliderRow(20, 100, ch.Opacity, 5, v => v.ToString() + T.aO, v => { ch.Opacity = (int)v; Save(); }))),
            Ui.Wrap(
                Ui.M(Ui.Check(T.oQ, ch.Outline, v => { ch.Outline = v; Save(); }), 0, 10, 22, 0),
                Ui.M(Ui.Check(T.oq, ch.Dot, v => { ch.Dot = v; Save(); }), 0, 10, 22, 0)),
            MonitorRow(ch.Monitor, m => { ch.Monitor = m; Save(); }));

        _detail.Children.Add(Ui.Card(Ui.Add(Ui.Cols(T.BF, T.Bf),
            Ui.Stack(wrap, Ui.M(Ui.Muted(T.oR, 11.5), 0, 8, 0, 0)),
            Ui.At(Ui.M(controls, 26, 0, 0, 0), 1)), T.Oz));

        // per-game "hide in" chips - turns the overlay off while these are in front
        var games = new WrapPanel();
        // One check box per game preset; the captured nm keeps each handler tied to its own
        // preset.
        foreach (var p in GamePreset.All)
        {
            var nm = p.Name;
            games.Children.Add(Ui.M(Ui.Check(nm, ch.OffIn.Contains(nm), v =>
            {
                // The name is always removed first and added back only when checked, so OffIn
                // never holds it twice, however often the box is clicked.
                ch.OffIn.Remove(nm);
                if (v)
                {
                    ch.OffIn.Add(nm);
                }

                // Only saved; OverlayManager is not refreshed and the preview is not redrawn here.
                App.Set.Save();
            }), 0, 0, 22, 10));
        }

        _detail.Children.Add(Ui.M(Ui.Card(Ui.Stack(
            Ui.H2(T.@or), Ui.M(Ui.Muted(T.oS, 12.5), 0, 3, 0, 14), games,
            Ui.M(Ui.Text(T.os, 12.5, T.aq, sel: true), 0, 4, 0, 0)), T.Oz), 0, 14, 0, 0));

        RenderPreview();
    }

    void RenderPreview()
    {
        // When no crosshair view is open this does nothing, so Save can call it in any order.
        if (_preview != null)
        {
            CrosshairOverlay.Render(_preview, App.Set.Crosshair, 260, 200, 1.6);
        }
    }

    // Monitor picker pills, only when there's more than one screen. ------
    static FrameworkElement MonitorRow(int value, Action<int> set)
    {
        var screens = System.Windows.Forms.Screen.AllScreens;
        // With a single screen an empty Border is returned, so callers can still place the result
        // in their stacks.
        if (screens.Length < 2)
        {
            return new Border();
        }

        // Labels number the screens from 1 and mark the primary one; tags stay zero-based, and the
        // set callback parses them back to an index.
        var labels = Enumerable.Range(0, screens.Length)
                               .Select(i => T.Zd + (i + 1).ToString() + (screens[i].Primary ? T.ZE : T.a))
                               .ToList();
        var tags = Enumerable.Range(0, screens.Length).Select(i => i.ToString()).ToList();
        return Ui.Stack(
            Ui.M(Ui.Muted(T.oT, 12), 0, 12, 0, 8),
            Ui.Pills(T.ot, tags, Math.Min(value, screens.Length - 1).ToString(),
                     t => set(int.Parse(t)), labels));
    }

    void Keys()
    {
        var ks = App.Set.Keys;

        _detail.Children.Add(Ui.Add(Ui.Cols(T.Bf, T.BF),
            Ui.Stack(Ui.H1(T.bf), Ui.M(Ui.Muted(T.oU, 13.5), 0, 5, 30, 20)),
            Ui.At(Ui.Toggle(ks.On, v => { ks.On = v; App.Set.Save(); OverlayManager.SetKeys(v); }), 1)));

        // Keys changes only save and refresh the overlays; this view has no preview.
        void Refresh() { App.Set.Save(); OverlayManager.Refresh(); }

        var controls = Ui.Stack(
            Ui.M(Ui.Muted(T.ou, 12), 0, 0, 0, 8),
            Ui.Pills(T.oV, new[] { T.ov, T.LJ, T.oW, T.ow, T.oX, T.ox },
                     ks.Layout, v => { ks.Layout = v; Refresh(); },
                     new[] { T.ov, T.oY, T.oy, T.oZ, T.oz, T.PA }),
            Ui.M(Ui.Muted(T.Pa, 12), 0, 10, 0, 8),
            Ui.Swatches(ks.Color, v => { ks.Color = v; Refresh(); }),
            Ui.Columns(20,
                Ui.Stack(Ui.M(Ui.Muted(T.PB, 12), 0, 6, 0, 2),
                         Ui.SliderRow(24, 60, ks.KeySize, 2, v => v.ToString(T.cl), v => { ks.KeySize = (int)v; Refresh(); })),
                Ui.Stack(Ui.M(Ui.Muted(T.op, 12), 0, 6, 0, 2),
                         Ui.SliderRow(30, 100, ks.Opacity, 5, v => v.ToString() + T.aO, v => { ks.Opacity = (int)v; Refresh(); }))),
            Ui.Wrap(
                Ui.M(Ui.Check(T.Pb, ks.Mouse, v => { ks.Mouse = v; Refresh(); }), 0, 10, 22, 0),
                Ui.M(Ui.Check(T.PC, ks.Locked, v => { ks.Locked = v; Refresh(); }), 0, 10, 22, 0)),
            Ui.M(Ui.HStack(Ui.Btn(T.Pc, T.OZ, () =>
                { ks.X = -1; ks.Y = -1; Refresh(); })), 0, 14, 0, 0),
            MonitorRow(ks.Monitor, m => { ks.Monitor = m; ks.X = -1; ks.Y = -1; Refresh(); }));

        _detail.Children.Add(Ui.Card(controls, T.Oz));
    }

    // Storage: scan a folder, show how much each subfolder uses as a share
    // of the scanned total. ---------------------------------------------
    void Storage()
    {
        _detail.Children.Add(Ui.H1(T.oI));
        _detail.Children.Add(Ui.M(Ui.Muted(T.PD, 13.5), 0, 5, 0, 16));

        // Only fixed, ready drives are offered; they are listed once per visit to this view, not
        // again on each scan.
        var drives = DriveInfo.GetDrives()
                              .Where(dr => dr.DriveType == DriveType.Fixed && dr.IsReady)
                              .Select(dr => dr.Name).ToList();
        // If the remembered folder no longer exists, the first drive is used, or T.Pd when no
        // drive qualifies.
        if (_drive == null || !Directory.Exists(_drive))
        {
            _drive = drives.FirstOrDefault() ?? T.Pd;
        }

        // The pill for the current folder's drive is selected; if that root is not in the list,
        // the first drive is.
        var root = Path.GetPathRoot(_drive)!;
        var pills = Ui.Pills(T.lt, drives, drives.Contains(root) ? root : drives.FirstOrDefault(),
                     dr => Storage(dr), drives.Select(dr =>
                     {
                         var d = new DriveInfo(dr);
                         return dr.TrimEnd('\\') + T.yz + Ui.Size(d.AvailableFreeSpace) +
                                T.ZA + Ui.Size(d.TotalSize);
                     }).ToList());

        _storTxt = Ui.Text(T.a, 13, null, true);
        _storStatus = Ui.Muted(T.a, 12);
        var actions = Ui.Add(Ui.Cols(T.BF, T.Bf, T.BF),
            Ui.M(Ui.Btn(T.PE, T.dJ, () =>
            {
                // Trimming the trailing separator makes a subfolder go up one level; on a drive
                // root the parent is null, so the button does nothing there.
                var up = Path.GetDirectoryName(_drive.TrimEnd('\\'));
                if (!string.IsNullOrEmpty(up)) Storage(up);
            }), 0, 0, 10, 0),
            Ui.At(Ui.VC(Ui.Stack(_storTxt, _storStatus)), 1),
            Ui.At(Ui.VC(Ui.Btn(T.Pe, T.OZ, () => Actions.OpenUrl(_drive))), 2));

        _stor = new StackPanel { Margin = new Thickness(0, 14, 0, 0) };
        _detail.Children.Add(Ui.Card(Ui.Stack(pills, Ui.M(actions, 0, 6, 0, 0), _stor), T.Oz));

        // The first scan starts as soon as the view is built.
        Storage(_drive);
    }

    // Recursive size that never dies on a permission error or a reparse point.
    static long DirSize(string path, CancellationToken ct, ref long files)
    {
        long total = 0;
        try
        {
            // Skipping reparse points keeps the walk from following junctions or links;
            // inaccessible entries are skipped instead of throwing.
            var options = new EnumerationOptions { IgnoreInaccessible = true, RecurseSubdirectories = true, AttributesToSkip = FileAttributes.ReparsePoint };
            var root = new DirectoryInfo(path);
            foreach (var fi in root.EnumerateFiles(T.Bf, options))
            {
                // Checked once per file, so a cancelled scan stops quickly and returns only a
                // partial total, which its caller then discards.
                if (ct.IsCancellationRequested)
                {
                    break;
                }

                total += fi.Length;
                files++;
            }
        }
        catch { /* a locked or protected folder - show what we can */ }
        // After a failure the size counted so far is returned rather than zero.
        return total;
    }

    /// <summary>
    /// Scans path on a worker thread and lists the loose files plus each subfolder, sorted by size;
    /// folder rows call this method again to go deeper.
    /// </summary>
    async void Storage(string path)
    {
        _scanCts?.Cancel();
        // The local cts stays tied to this call, so an older scan that finishes later sees its own
        // source cancelled and returns without touching the UI.
        var cts = _scanCts = new CancellationTokenSource();
        _drive = path;
        _storTxt.Text = path;
        _storStatus.Text = T.Of;

        _stor.Children.Clear();
        _stor.Children.Add(Ui.Skeleton(6));
        long filesCounted = 0;
        // Every 400 ms the status line shows the running file count, which the worker threads
        // update only through Interlocked.
        var tick = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        tick.Tick += (_, _) => _storStatus.Text = T.Ze +
            Interlocked.Read(ref filesCounted).ToString(T.Lg) + T.ZF;
        tick.Start();

        var sizes = await Task.Run(() =>
        {
            var bag = new ConcurrentBag<Tuple<string, long, bool>>();   // (path, bytes, it's a folder)
            try
            {
                var parent = new DirectoryInfo(path);
                long loose = 0;
                var options = new EnumerationOptions { IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint };
                // This listing does not recurse, so only the files directly in path count toward
                // the loose entry.
                foreach (var fi in parent.EnumerateFiles(T.Bf, options))
                {
                    loose += fi.Length;
                    Interlocked.Increment(ref filesCounted);
                }

                // Loose files form one entry marked as not a folder, so it cannot be clicked; an
                // empty total adds no entry.
                if (loose > 0)
                {
                    bag.Add(Tuple.Create(T.Zf, loose, false));
                }

                // Subfolders are sized at most four at a time; each writes to its own local
                // counter and then adds it atomically.
                Parallel.ForEach(parent.EnumerateDirectories(T.Bf, options), new ParallelOptions { MaxDegreeOfParallelism = 4 },
                    dir =>
                    {
                        // Folders that start after cancellation are skipped without an entry.
                        if (!cts.IsCancellationRequested)
                        {
                            long files = 0;
                            long size = DirSize(dir.FullName, cts.Token, ref files);
                            Interlocked.Add(ref filesCounted, files);
                            bag.Add(Tuple.Create(dir.FullName, size, true));
                        }
                    });
            }
            catch { /* the drive itself or its listing failed */ }
            // Whatever reached the bag before a failure is still returned, sorted with the largest
            // first.
            return bag.OrderByDescending(t => t.Item2).ToList();
        });

        tick.Stop();
        // A cancelled scan leaves the panels to the newer one that cancelled it.
        if (cts.IsCancellationRequested || _stor == null)
        {
            return;
        }

        _stor.Children.Clear();
        var grand = sizes.Sum(s => s.Item2);
        _storStatus.Text = Ui.Size(grand) + T.zA + Interlocked.Read(ref filesCounted).ToString(T.Lg) +
                        T.za;
        if (sizes.Count == 0)
        {
            _stor.Children.Add(Ui.EmptyState(T.SK, T.zB, T.zb));
        }
        else
        {
            // After sorting, the first entry is the largest; at least 1 is used so that a folder
            // of empty files does not divide by zero.
            var max = Math.Max(1, sizes[0].Item2);
            var list = new StackPanel();
            // At most 30 rows are drawn; the note below gives the full count.
            foreach (var e in sizes.Take(30))
            {
                var p = e.Item1;
                var folder = e.Item3;
                string name = folder ? Path.GetFileName(p.TrimEnd('\\')) : p;
                var bar = new Grid { Width = 160, Height = 5, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 16, 0) };
                bar.Children.Add(new Border { CornerRadius = new CornerRadius(2.5), Background = Ui.B(T.zC) });
                // The bar is scaled against the largest entry: with a 10 GB maximum, a 2.5 GB
                // entry is 160 × 2.5 / 10 = 40 px, and any entry gets at least 2 px.
                bar.Children.Add(new Border
                {
                    CornerRadius = new CornerRadius(2.5),
                    Background = Ui.Res<Brush>(T.aQ),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Width = Math.Max(2, 160.0 * e.Item2 / max)
                });
                var sizeText = Ui.Text(Ui.Size(e.Item2), 13, null, true);
                sizeText.MinWidth = 76;
                sizeText.TextAlignment = TextAlignment.Right;

                var row = Ui.Row(folder ? T.SK : T.Fh, name,
                    grand > 0 ? System.Math.Round(e.Item2 * 100.0 / grand) + T.zc : T.a,
                    Ui.HStack(bar, Ui.VC(sizeText)));
                if (folder)
                {
                    row.Cursor = Cursors.Hand;
                    row.ToolTip = T.zD + name;
                    // Clicking a folder row starts a new scan of that folder and cancels the
                    // current one.
                    row.MouseLeftButtonUp += (_, _) => Storage(p);
                }
                Ui.AddRow(list, row);
            }
            _stor.Children.Add(list);
            if (sizes.Count > 30)
            {
                _stor.Children.Add(Ui.M(Ui.Muted(T.zd + sizes.Count.ToString() + T.zE, 12), 6, 8, 0, 0));
            }
        }
    }

    // Background image, card opacity and accent colour.
    void Appearance()
    {
        var look = App.Set.App;
        _detail.Children.Add(Ui.H1(T.oG));
        _detail.Children.Add(Ui.M(Ui.Muted(T.PF, 13.5), 0, 5, 0, 20));
        void Apply() { App.Set.Save(); AppLook.Apply(); }

        string current = string.IsNullOrEmpty(look.BgImage) ? T.fD : Path.GetFileName(look.BgImage);
        var list = new StackPanel();
        Ui.AddRow(list, Ui.Row(T.Pf, T.PG, current, Ui.HStack(
            Ui.M(Ui.Btn(T.Pg, T.OZ, () =>
            {
                var dlg = new OpenFileDialog { Title = T.ZG, Filter = T.Zg };
                if (dlg.ShowDialog(App.Win) == true)
                {
                    look.BgImage = dlg.FileName;
                    Apply();
                    // Reopening this view rebuilds it, so the row shows the new file name.
                    Sub(T.oH);
                }
            }), 0, 0, 6, 0),
            Ui.Btn(T.PH, T.OZ, () =>
            {
                // The stored path is cleared, and the Build check then no longer shows the
                // background badge.
                look.BgImage = T.a;
                Apply();
                Sub(T.oH);
            }))));
        Ui.AddRow(list, Ui.Row(T.Ph, T.PI, T.Pi,
            Ui.SliderRow(5, 100, look.BgStrength, 5, v => v.ToString(T.cl) + T.aO,
                v => { look.BgStrength = (int)v; Apply(); })));
        Ui.AddRow(list, Ui.Row(T.PJ, T.Pj, T.PK,
            Ui.SliderRow(30, 100, look.CardOpacity, 5, v => v.ToString(T.cl) + T.aO,
                v => { look.CardOpacity = (int)v; Apply(); })));
        _detail.Children.Add(Widgets.Cards.Card(list));

        _detail.Children.Add(Ui.M(Ui.Section(T.Pa), 4, 26, 0, 10));
        var accents = new WrapPanel();
        // This is only assigned after the loop, but the swatch handlers read it when clicked, by
        // which time it is set.
        Border restart = null!;
        foreach (var (name, _, hex) in AppLook.Accents)
        {
            bool selected = App.Set.Accent == name;
            var color = (Color)ColorConverter.ConvertFromString(hex);
            Border swatch = null!;
            swatch = new Border
            {
                Width = 34, Height = 34, CornerRadius = new CornerRadius(17),
                Background = new SolidColorBrush(color),
                BorderBrush = selected ? Brushes.White : Brushes.Transparent,
                BorderThickness = new Thickness(2.5),
                Margin = new Thickness(0, 0, 10, 0),
                Cursor = Cursors.Hand,
                ToolTip = name
            };
            var item = Ui.Stack(swatch, Ui.Muted(name, 11));
            // This relies on Ui.Stack keeping its arguments in order, with the name label second.
            var label = (TextBlock)item.Children[1];
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.Margin = new Thickness(0, 5, 10, 0);
            item.Margin = new Thickness(0, 0, 8, 8);
            swatch.MouseLeftButtonUp += (_, _) =>
            {
                App.Set.Accent = name;
                App.Set.Save();
                // Every swatch is unmarked except the clicked one; this relies on each item being
                // a stack whose first child is the swatch.
                foreach (var child in accents.Children)
                {
                    if (child is StackPanel sp && sp.Children[0] is Border b)
                    {
                        b.BorderBrush = b == swatch ? Brushes.White : Brushes.Transparent;
                    }
                }
                // The accent is only saved here, and the notice offers a restart to show it.
                restart.Visibility = Visibility.Visible;
            };
            accents.Children.Add(item);
        }

        restart = new Border
        {
            Visibility = Visibility.Collapsed,
            Margin = new Thickness(0, 6, 0, 0),
            Child = Ui.HStack(Ui.VC(Ui.Muted(T.Pk, 12.5)),
                              Ui.M(Ui.Btn(T.PL, T.cd, App.Restart), 14, 0, 0, 0))
        };
        _detail.Children.Add(Ui.Card(Ui.Stack(accents, restart), T.Pl));
    }

    // Brightness, contrast, gamma and (where the driver allows) vibrance.
    void Display()
    {
        var d = App.Set.Display;
        _detail.Children.Add(Ui.H1(T.oe));
        _detail.Children.Add(Ui.M(Ui.Muted(T.PM, 13.5), 0, 5, 0, 20));

        var status = Ui.Muted(T.a, 12);
        // ApplyRamp's result decides the status line: empty on success, T.ZH on failure.
        void Apply() { App.Set.Save(); status.Text = DisplayColor.ApplyRamp(d) ? T.a : T.ZH; }

        var list = new StackPanel();
        Ui.AddRow(list, Ui.Row(T.Ph, T.Pm, T.PN,
            Ui.SliderRow(-50, 50, d.Brightness, 1, v => (v > 0 ? T.Qm : T.a) + v.ToString(T.cl),
                v => { d.Brightness = (int)v; Apply(); })));
        Ui.AddRow(list, Ui.Row(T.Pn, T.PO, T.Po,
            Ui.SliderRow(50, 150, d.Contrast, 1, v => v.ToString(T.cl) + T.aO,
                v => { d.Contrast = (int)v; Apply(); })));
        Ui.AddRow(list, Ui.Row(T.Ep, T.PP, T.Pp,
            Ui.SliderRow(50, 200, d.Gamma, 5, v => (v / 100).ToString(T.ck),
                v => { d.Gamma = (int)v; Apply(); })));

        bool vibrance = DisplayColor.VibranceAvailable;
        // Without vibrance support, a badge takes the slider's place.
        FrameworkElement vib = vibrance
            ? Ui.SliderRow(50, 100, d.Vibrance, 1, v => v.ToString(T.cl) + T.aO, v =>
              {
                  d.Vibrance = (int)v;
                  App.Set.Save();
                  // Vibrance is sent through SetVibrance on its own, not through the ramp.
                  status.Text = DisplayColor.SetVibrance(d.Vibrance) ? T.a : T.Zh;
              })
            : Ui.Badge(T.PQ, T.Ej);
        Ui.AddRow(list, Ui.Row(T.Ee, T.Pq, vibrance ? T.Pr : T.PR, vib));
        _detail.Children.Add(Widgets.Cards.Card(list));

        _detail.Children.Add(Ui.M(Ui.HStack(
            Ui.Btn(T.PS, T.dA, () =>
            {
                // The defaults are written into the settings first, so that the saved values, the
                // ramp and the rebuilt sliders all agree.
                d.Brightness = 0;
                d.Contrast = 100;
                d.Gamma = 100;
                d.Vibrance = 50;
                App.Set.Save();
                DisplayColor.ApplyRamp(d);
                if (DisplayColor.VibranceAvailable)
                {
                    DisplayColor.SetVibrance(50);
                }
                // Reopening the view recreates the sliders at the reset values.
                Sub(T.of);
                App.Toast(T.ZI);
            }),
            Ui.M(Ui.VC(status), 14, 0, 0, 0)), 0, 16, 0, 0));
    }

    void Mouse()
    {
        _detail.Children.Add(Ui.H1(T.bV));
        _detail.Children.Add(Ui.M(Ui.Muted(T.Ps, 13.5), 0, 5, 0, 20));

        var list = new StackPanel();
        Ui.AddRow(list, Ui.Row(T.eE, T.PT, T.Pt,
            Ui.SliderRow(1, 20, Native.MouseSpeed, 1, v => v.ToString(T.cl),
                v => Native.MouseSpeed = (int)v)));

        Ui.AddRow(list, Ui.Row(T.PU, T.Pu, T.PV,
            Ui.Toggle(Native.MouseAccel, v => App.SetTweaks(new[] { T.ed }, !v, null)),
            Native.MouseAccel ? Ui.Badge(T.Pv, T.CO) : Ui.Badge(T.EJ, T.Co)));

        Ui.AddRow(list, Ui.Row(T.eF, T.PW, T.Pw,
            Ui.SliderRow(0, 3, Native.KeyDelay, 1, v => v.ToString(T.cl),
                v => Native.KeyDelay = (int)v)));
        Ui.AddRow(list, Ui.Row(T.eF, T.PX, T.Px,
            Ui.SliderRow(0, 31, Native.KeyRate, 1, v => v.ToString(T.cl),
                v => Native.KeyRate = (int)v)));

        _detail.Children.Add(list);
    }

    // Engine-backed options, their pills initialised from the engine's state.
    async void Tools()
    {
        _detail.Children.Add(Ui.H1(T.bW));
        _detail.Children.Add(Ui.M(Ui.Muted(T.Zp, 13.5), 0, 5, 0, 20));

        var holder = new StackPanel();
        _detail.Children.Add(holder);
        // A placeholder stays until the engine answers, and is then cleared.
        holder.Children.Add(Ui.Muted(T.ZQ, 12.5));

        int purge = 0, trim = 0;
        try
        {
            var st = await App.Eng.QuerySlow(T.Zq);
            purge = (int)J.D(st, T.ZR);
            trim = (int)J.D(st, T.Zr);
        }
        catch { }

        holder.Children.Clear();
        // Zero maps to T.cl, which is the last tag in both pill lists; any other value becomes its
        // decimal string.
        static string Rate(int v) => v == 0 ? T.cl : v.ToString();

        var tools = new StackPanel();
        Ui.AddRow(tools, Ui.Row(T.Ee, T.ZS, T.Zs,
            Ui.Pills(T.ZT, new[] { T.Xn, T.b, T.Zt, T.pI, T.cl },
                Rate(trim),
                v => Fire(T.pA, v),
                new[] { T.ZU, T.Zu, T.ZV, T.Zv, T.ZW })));
        Ui.AddRow(tools, Ui.Row(T.EW, T.Zw, T.ZX,
            Ui.Pills(T.Zx, new[] { T.Zt, T.pI, T.ow, T.cl },
                Rate(purge),
                v => Fire(T.pa, v),
                new[] { T.ZV, T.Zv, T.ZY, T.ZW })));
        Ui.AddRow(tools, Ui.Row(T.Ed, T.Zy, T.ZZ,
            Ui.HStack(Ui.M(Ui.Btn(T.Zz, T.OZ,
                    () => App.Eng.Fire(T.Za, T.ZB, null, r => App.Toast(T.Zb))),
                0, 0, 6, 0), Ui.Btn(T.To, T.OZ,
                () => App.Eng.Fire(T.ZC, T.Zc, null, r => App.Toast(T.ZD))))));
        holder.Children.Add(tools);
    }

    async void Updates()
    {
        _detail.Children.Add(Ui.H1(T.oK));
        _detail.Children.Add(Ui.M(Ui.Muted(T.Zi, 13.5), 0, 5, 0, 20));

        var holder = new StackPanel(); // card renders into this
        _detail.Children.Add(holder);
        // The placeholder card is replaced by the result, or by the error message.
        holder.Children.Add(Ui.Card(Ui.Muted(T.ZJ, 12.5), T.Oz));

        try
        {
            var st = await App.Eng.QuerySlow(T.Zj);
            holder.Children.Clear();
            var latest = J.A(st, T.ZK);
            holder.Children.Add(Ui.Hero(Ui.Text(J.S(st, T.Zk), 14,
                latest.Count == 0 ? T.Bm : T.Dm, true, true)));

            if (latest.Count > 0)
            {
                var recs = new StackPanel { Margin = new Thickness(0, 14, 0, 0) };
                foreach (var r in latest)
                {
                    var kind = J.S(r, T.ZL);
                    // Kinds with no listed match get the T.Eq icon and, below, the T.Eb badge.
                    string icon = kind switch
                    {
                        T.Zl => T.EF,
                        T.Lc => T.Ee,
                        T.ZM => T.Zm,
                        _ => T.Eq
                    };
                    Ui.AddRow(recs, Ui.Row(icon, J.S(r, T.ZN), J.S(r, T.Zn), Ui.Muted(J.S(r, T.ZO), 12),
                        Ui.Badge(kind == T.Zl ? T.Rz
                                : kind == T.Lc ? T.qT
                                : kind == T.ZM ? T.Zo : T.Eb,
                            kind == T.ZP ? T.CO : T.ap)));
                }
                holder.Children.Add(recs);
            }
        }
        catch (Exception e)
        {
            holder.Children.Clear();
            // The exception text is shown to the user in a selectable text block.
            holder.Children.Add(Ui.Card(Ui.Text(e.Message, 13, T.aR, sel: true), T.Oz));
        }
    }

    /// <summary>
    /// Sends name and an integer value to the engine with no reply callback; value must be a
    /// numeric pill tag, or int.Parse throws.
    /// </summary>
    static void Fire(string name, string value)
    {
        App.Eng.Fire(T.PY, T.Py,
            new Dictionary<string, object?> { [T.PZ] = name, [T.Pz] = int.Parse(value) }, null);
    }
}
