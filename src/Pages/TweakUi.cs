/*
 * Builds one row per tweak of a category inside WPF panels and keeps those rows in step with the
 * app's tweak state. Build records each panel with its category and page, then BuildRows fills it.
 * On the first Build call, handlers are attached to App.StatesChanged, which runs Update, and to
 * App.CatalogLoaded, which rebuilds every recorded panel. Rows and Panels are static lists shared
 * by every page. Update reads each tweak's current state by Id and sets the toggle, exclude
 * button, badges and visibility under Filter.
 */
using System.Windows;
using System.Windows.Controls;
using static Rendara.Ui;

namespace Rendara.Pages;
public static class TweakUi
{
    /// <summary>
    /// Maps a tweak Id to an icon that replaces its category icon. The initializer calls Add for
    /// each pair, so a repeated key throws when the type is first used; repeated values are fine.
    /// </summary>
    static Dictionary<string, string> IconOverrides = new()
    {
        { aba.ahi.Eo(), aba.ahi.Ed() },
        { aba.ahi.EP(), aba.ahi.Ep() },
        { aba.ahi.EQ(), aba.ahi.Eq() },
        { aba.ahi.ER(), aba.ahi.Er() },
        { aba.ahi.ES(), aba.ahi.ay() },
        { aba.ahi.Es(), aba.ahi.ET() },
        { aba.ahi.Et(), aba.ahi.EU() },
        { aba.ahi.Eu(), aba.ahi.EV() },
        { aba.ahi.Ev(), aba.ahi.EW() },
        { aba.ahi.Ew(), aba.ahi.EX() },
        { aba.ahi.Ex(), aba.ahi.EY() },
        { aba.ahi.Ey(), aba.ahi.EF() },
        { aba.ahi.EZ(), aba.ahi.Ez() },
        { aba.ahi.eA(), aba.ahi.ea() },
        { aba.ahi.eB(), aba.ahi.EE() },
        { aba.ahi.eb(), aba.ahi.eC() },
        { aba.ahi.ec(), aba.ahi.eD() },
        { aba.ahi.ed(), aba.ahi.eE() },
        { aba.ahi.ee(), aba.ahi.eF() },
        { aba.ahi.ef(), aba.ahi.eG() },
        { aba.ahi.eg(), aba.ahi.Er() },
        { aba.ahi.eH(), aba.ahi.Ee() },
        { aba.ahi.eh(), aba.ahi.eI() },
        { aba.ahi.ei(), aba.ahi.eJ() },
        { aba.ahi.ej(), aba.ahi.eK() },
        { aba.ahi.ek(), aba.ahi.eL() },
        { aba.ahi.el(), aba.ahi.Eg() },
        { aba.ahi.eM(), aba.ahi.em() },
        { aba.ahi.eN(), aba.ahi.en() },
        { aba.ahi.eO(), aba.ahi.eo() },
        { aba.ahi.eP(), aba.ahi.eI() },
        { aba.ahi.ep(), aba.ahi.eQ() },
        { aba.ahi.eq(), aba.ahi.dh() },
        { aba.ahi.eR(), aba.ahi.aS() },
        { aba.ahi.er(), aba.ahi.eS() },
        { aba.ahi.es(), aba.ahi.eT() },
        { aba.ahi.et(), aba.ahi.eK() },
        { aba.ahi.eU(), aba.ahi.eu() },
        { aba.ahi.eV(), aba.ahi.ev() },
        { aba.ahi.eW(), aba.ahi.Bu() },
        { aba.ahi.ew(), aba.ahi.eX() },
        { aba.ahi.ex(), aba.ahi.eY() },
        { aba.ahi.ey(), aba.ahi.eZ() },
        { aba.ahi.ez(), aba.ahi.FA() },
        { aba.ahi.Fa(), aba.ahi.FB() },
        { aba.ahi.Fb(), aba.ahi.FC() },
        { aba.ahi.Fc(), aba.ahi.FD() },
        { aba.ahi.Fd(), aba.ahi.EU() },
        { aba.ahi.FE(), aba.ahi.Fe() },
        { aba.ahi.FF(), aba.ahi.FC() },
        { aba.ahi.Ff(), aba.ahi.FA() },
        { aba.ahi.FG(), aba.ahi.Fg() },
        { aba.ahi.FH(), aba.ahi.Fh() },
        { aba.ahi.FI(), aba.ahi.Fi() },
        { aba.ahi.FJ(), aba.ahi.EY() },
        { aba.ahi.Fj(), aba.ahi.FK() },
        { aba.ahi.Fk(), aba.ahi.FL() },
        { aba.ahi.Fl(), aba.ahi.EG() },
        { aba.ahi.FM(), aba.ahi.Eq() }
    };
    /// <summary>
    /// A per-Id override wins; otherwise the category decides the icon.
    /// </summary>
    public static string IconFor(Tweak t) => IconOverrides.TryGetValue(t.Id, out var v) ? v : Icon(t.Cat);
    /// <summary>
    /// Guards are tested top to bottom; a category matching none of them gets the default icon.
    /// </summary>
    public static string Icon(string cat) => cat switch
    {
        string c when c == aba.ahi.EC() => aba.ahi.Ed(),
        string c when c == aba.ahi.BA() => aba.ahi.EE(),
        string c when c == aba.ahi.Ba() => aba.ahi.Ee(),
        string c when c == aba.ahi.BB() => aba.ahi.EF(),
        string c when c == aba.ahi.BC() => aba.ahi.Ef(),
        string c when c == aba.ahi.ED() => aba.ahi.EG(),
        string c when c == aba.ahi.Bb() => aba.ahi.Eg(),
        string c when c == aba.ahi.Ec() => aba.ahi.EH(),
        _ => aba.ahi.ax()
    };
    /// <summary>
    /// Makes sure the App event handlers are attached only once, however many panels are built.
    /// </summary>
    static bool Hooked;

    /// <summary>
    /// Only read by Matches, so a new value shows up at the next Update; a value none of the checks
    /// match shows every row.
    /// </summary>
    public static string Filter = aba.ahi.EO();

    /// <summary>
    /// One entry per built row across all panels, so Update covers every page at once.
    /// </summary>
    static readonly List<TweakRow> Rows = [];
    /// <summary>
    /// Kept so CatalogLoaded can rebuild each panel with its own category and page.
    /// </summary>
    static readonly List<(Panel panel, string cat, string page)> Panels = [];

    /// <summary>
    /// Keeps the row's controls so Update can restyle them without rebuilding; ExcludeButton and
    /// RebootBadge are null when the row has none.
    /// </summary>
    sealed record TweakRow(Tweak Tweak, CheckBox Onoff, Button ExcludeButton, Border StatusBadge, Border RebootBadge, Panel Parent, Border Row);

    /// <summary>
    /// The first filter value that matches decides; for example, the failed filter hides a failed
    /// tweak that is now active.
    /// </summary>
    static bool Matches(Tweak t)
    {
        var f = Filter;
        if (f == aba.ahi.dz()) return t.Active;
        if (f == aba.ahi.EA()) return t.Show && !t.Active && !t.Excluded;
        if (f == aba.ahi.Ea()) return t.Failed && !t.Active;
        if (f == aba.ahi.EB()) return t.Excluded;
        if (f == aba.ahi.Eb()) return t.PendingReboot;
        return true;
    }

    /// <summary>
    /// Fire-and-forget; the row picks up the result through StatesChanged and Update.
    /// </summary>
    static async void SetTweak(Tweak t, bool v) => await App.SetTweaks([t.Id], v, null);

    public static void Build(Panel panel, string cat, string page)
    {
        if (!Hooked) { Hooked = true;
            // Update is queued on the UI dispatcher because it changes controls.
            App.StatesChanged += () => Application.Current.Dispatcher.BeginInvoke(new Action(Update));
            App.CatalogLoaded += () => Application.Current.Dispatcher.BeginInvoke(new Action(() => { foreach (var m in Panels.ToList()) BuildRows(m.panel, m.cat, m.page); }));
        }
        Panels.Add((panel, cat, page));
        BuildRows(panel, cat, page);
    }

    static void BuildRows(Panel panel, string cat, string page)
    {
        // Clearing both the panel and its Rows entries stops a rebuild from doubling rows or
        // leaving Update to style detached controls.
        panel.Children.Clear();
        Rows.RemoveAll(r => r.Parent == panel);
        // Sorting by !Show puts shown tweaks (false) first; OrderBy is stable, so catalog order is
        // kept within each group.
        var items = App.Tweaks.Where(t => t.Cat == cat).OrderBy(t => !t.Show).ToList();
        // The skeleton appears only while the whole catalog is empty; a loaded catalog with no
        // tweaks in this category leaves the panel empty.
        if (items.Count == 0 && App.Tweaks.Count == 0) { panel.Children.Add(Skeleton(4)); return; }

        foreach (var t in items)
        {
            var badges = new List<UIElement>();
            // A recommended badge takes the place of a level badge.
            if (t.Rec) badges.Add(Badge(aba.ahi.Eh(), aba.ahi.Cn())); else if (t.Level == aba.ahi.C()) badges.Add(Badge(aba.ahi.C(), aba.ahi.CO()));
            Border rebootBadge = null;
            if (t.Reboot) { rebootBadge = Badge(aba.ahi.EI(), aba.ahi.aP()); rebootBadge.ToolTip = aba.ahi.Ei(); badges.Add(rebootBadge); }
            // Placeholder label; Update sets the real status straight away.
            var statusBadge = Badge(aba.ahi.EJ(), aba.ahi.Ej());
            badges.Add(statusBadge);

            var onoff = Toggle(t.Active, v => SetTweak(t, v));
            // Update later also disables the toggle while the tweak is busy.
            onoff.IsEnabled = App.StatesLoaded && t.Show;
            // Tweaks that are not shown carry their reason inside the description.
            var desc = t.Show ? t.Desc : t.Desc + aba.ahi.EK() + t.Why;
            Button excludeButton = null; UIElement ctl = onoff;
            if (t.Show)
            {
                excludeButton = new Button { Style = St(aba.ahi.dJ()), Content = aba.ahi.Ek(), Width = 30, Height = 30, FontSize = 12,
                    Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
                // Reads t.Excluded when clicked, so each click flips the captured tweak's current
                // value.
                excludeButton.Click += (_, _) => App.SetExcluded(t.Id, !t.Excluded);
                ctl = HStack(excludeButton, onoff);
            }
            var row = Row(IconFor(t), t.Name, desc, ctl, badges.ToArray());
            if (!t.Show) row.Opacity = 0.55;
            AddRow(panel, row);
            // search opens the page PageForCat names (a GPU row is built on two pages): only that page's row is flashed
            if (page == MainWindow.PageForCat(t.Cat)) App.Win.Register(t.Id, page, row);
            Rows.Add(new TweakRow(t, onoff, excludeButton, statusBadge, rebootBadge, panel, row));
        }
        // Gives the new rows their status, enabled state and filter visibility.
        Update();
    }

    /// <summary>
    /// Places an element just after the row's wrapping text; does nothing if no such text exists or
    /// its parent isn't a Panel.
    /// </summary>
    static void Move(Border row, UIElement panel)
    {
        var tb = Find(row.Child);
        if (tb?.Parent is not Panel p) return;
        p.Children.Insert(p.Children.IndexOf(tb) + 1, panel);
    }

    /// <summary>
    /// Depth-first search where the last wrapping TextBlock found wins. It only goes into Panel
    /// children and Decorator content, so text inside other containers is missed.
    /// </summary>
    static TextBlock Find(object c)
    {
        TextBlock found = null;
        if (c is Panel p) { foreach (UIElement ch in p.Children) { if (ch is TextBlock tb && tb.TextWrapping == TextWrapping.Wrap) found = tb; if (Find(ch) is { } f) found = f; } }
        else if (c is Decorator d) return Find(d.Child);
        return found;
    }

    public static void Update()
    {
        foreach (var r in Rows)
        {
            // Uses the newest catalog entry for this Id and falls back to the one captured at
            // build time.
            var t = App.Tweaks.FirstOrDefault(x => x.Id == r.Tweak.Id) ?? r.Tweak;
            r.Onoff.IsChecked = t.Active;
            r.Onoff.IsEnabled = App.StatesLoaded && !t.Busy && t.Show;
            // An excluded tweak shows its button at full opacity; otherwise the button is dimmed
            // to 0.3.
            if (r.ExcludeButton != null) { bool excluded = t.Excluded; r.ExcludeButton.Opacity = excluded ? 1.0 : 0.3; r.ExcludeButton.Foreground = B(excluded ? aba.ahi.Cq() : aba.ahi.EL()); r.ExcludeButton.ToolTip = excluded ? aba.ahi.EM() : aba.ahi.El(); }
            string label, color;
            // Status order: hidden, busy, failed while inactive, active and pending reboot,
            // active, excluded, otherwise idle. For example, a tweak that failed before but is now
            // active gets the active label.
            if (!t.Show) { label = aba.ahi.Em(); color = aba.ahi.Ej(); }
            else if (t.Busy) { label = aba.ahi.EN(); color = aba.ahi.BY(); }
            else if (t.Failed && !t.Active) { label = aba.ahi.Ea(); color = aba.ahi.ap(); }
            else if (t.Active && t.PendingReboot) { label = aba.ahi.Eb(); color = aba.ahi.aP(); }
            else if (t.Active) { label = aba.ahi.dz(); color = aba.ahi.Co(); }
            else if (t.Excluded) { label = aba.ahi.EB(); color = aba.ahi.CO(); }
            else { label = aba.ahi.En(); color = aba.ahi.Ej(); }
            Ui.SetBadge(r.StatusBadge, label, color);
            // The error shows as a tooltip only for a failed tweak with error text; otherwise the
            // tooltip is cleared.
            r.StatusBadge.ToolTip = t.Failed && !string.IsNullOrEmpty(t.Error) ? t.Error : null;
            // While the status badge already shows the pending-reboot label, the separate reboot
            // badge is collapsed.
            if (r.RebootBadge != null) r.RebootBadge.Visibility = label == aba.ahi.Eb() ? Visibility.Collapsed : Visibility.Visible;
            if (r.Row != null) r.Row.Visibility = Matches(t) ? Visibility.Visible : Visibility.Collapsed;
        }
        // Collects each group border holding rows, one entry per border, so FixGroup runs once per
        // group after row visibility changes.
        var groups = new HashSet<Border>();
        foreach (var r in Rows) if (r.Row?.Parent is StackPanel { Parent: Border b }) groups.Add(b);
        foreach (var b in groups) Ui.FixGroup(b);
    }
}
