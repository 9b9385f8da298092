/*
 * Shows the Windows startup entries reported by the engine, each with an on/off toggle. Build lays
 * out a count line, a Scan button and a skeleton placeholder list. The first OnShow runs Scan,
 * which queries "startup.list", builds one row per item and then swaps the new card in. Flipping a
 * toggle sends "startup.toggle" through the engine and then rescans, so the rows show what the
 * engine reports afterwards.
 */
using System.Text.Json;
using System.Windows.Controls;
using Rendara.Core;
using Rendara.Controls;
using Rendara.Lang;

namespace Rendara.Pages;

/// <summary>Lists Windows startup entries and lets you enable/disable them.</summary>
public sealed class StartupPage : KPage
{
    public override string Key => Language.P_Startup;
    public override string Title => Language.N_Startup;
    public override string Subtitle => Language.N_Startup_sub;
    public override string Icon => Icons.Startup;

    private StackPanel _list = null!;
    private TextBlock _count = null!;
    private bool _loaded;

    public override void Build()
    {
        Header();
        _count = Ui.Muted(Language.N_Startup_note, 12.5);
        var top = Ui.Add(Ui.Cols(Sz.Star, Sz.Auto),
            Ui.VC(_count),
            Ui.At(Ui.Btn(Language.N_Scan, "btn", Scan), 1, 0));
        Root.Children.Add(Ui.M(top, 4, 0, 0, 12));

        _list = new StackPanel();
        _list.Children.Add(Ui.Skeleton(6));
        Root.Children.Add(_list);
    }

    public override void OnShow()
    {
        // Only the first show scans automatically; later refreshes come from the Scan button or a
        // toggle.
        if (_loaded) return;
        _loaded = true;
        Scan();
    }

    private async void Scan()
    {
        try
        {
            var res = await App.Eng.Query("startup.list");
            var items = res.A("items");
            var panel = new StackPanel();
            foreach (var it in items)
            {
                string name = it.S("name");
                // An entry counts as risky when its lowercased name or command contains any entry
                // of _risky; the badge below appears only for risky entries that are also enabled.
                bool risky = _risky.Any(r => name.ToLowerInvariant().Contains(r) || it.S("command").ToLowerInvariant().Contains(r));
                bool on = it.B("enabled");
                var tg = Ui.Toggle(on, v => Toggle(it, v));
                string sub = it.S("command");
                // Long commands are cut to their first 110 characters plus a suffix, so a
                // 150-character command keeps 110.
                if (sub.Length > 110) sub = sub[..110] + Language.N_help_x12;
                Widgets.Cards.AddDivider(panel);
                panel.Children.Add(Ui.Row(Icons.Startup, name, it.S("source") + Language.N_9b0AFz + sub, tg,
                    risky && on ? Ui.Badge(Language.N_startup_heavy, Language.N_startup_heavy_kind) : null));
            }
            // The list is replaced only after every row is built, so a failed query leaves the
            // previous rows or the skeleton in place and only the count line shows the error.
            _list.Children.Clear();
            _list.Children.Add(items.Count == 0 ? Ui.EmptyState(Icons.Startup, Language.N_startup_list_Pb3wOW, Language.N_startup_list_Pb3wOW_meta, null, null) : Ui.Card(panel));
            _count.Text = string.Concat(items.Count(it => it.B("enabled")).ToString(), Language.N_MfOeaf, items.Count.ToString(), Language.N_ODKZxK);
        }
        catch (Exception ex) { _count.Text = Language.N_wNRJ96X + ex.Message; }
    }

    private async void Toggle(JsonElement item, bool on)
    {
        // A failed toggle shows a toast, and Scan still runs afterwards so the switch falls back
        // to the state the engine reports.
        try { await App.Eng.Do((on ? Language.N_startup_enable : Language.N_startup_disable) + item.S("name"), "startup.toggle", new Dictionary<string, object?> { ["item"] = item, ["on"] = on }); }
        catch (Exception ex) { App.Toast(ex.Message); }
        Scan();
    }

    private static readonly string[] _risky = { Language.N_VB2, Language.N_startup_risky_D, Language.N_startup_risky_6, Language.N_Enter, Language.N_startup_risky_4, Language.N_VB5, Language.N_startup_risky_c, Language.N_startup_risky_Ia, Language.N_startup_risky_c1, Language.N_asd, Language.N_startup_risky_4C, Language.N_Kyaf6, Language.N_quEEdMNF, Language.N_startup_risky_1b, Language.N_startup_risky_8, Language.N_startup_risky_xE, Language.N_startup_risky_6s, Language.N_Zqe2Z0, Language.N_startup_risky_6u, Language.N_startup_risky_H, Language.N_startup_risky_6w };
}
