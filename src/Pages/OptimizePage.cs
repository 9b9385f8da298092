/*
 * Builds a page with a score gauge, preset and profile buttons, and tabs that list tweaks by
 * category with a filter. Build creates the controls once and hooks RefreshState to
 * App.StatesChanged and to tab switches, so the summary follows the shared App.Tweaks list.
 * Presets only turn tweaks on, while profiles bring the shown tweaks to an exact set by turning
 * extras off and then missing ones on. User profiles live in App.Set.TweakProfiles, and the button
 * row is rebuilt after each save, each delete and each App.CatalogLoaded. The filter value is
 * static on TweakUi, which is why OnHide puts it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rendara.Controls;
using Rendara.Core;

namespace Rendara.Pages;

public sealed class OptimizePage : KPage
{
    public override string Key => aba.ahi.Be();
    public override string Title => aba.ahi.VA();
    public override string Subtitle => aba.ahi.Va();
    public override string Icon => aba.ahi.eD();

    /// <summary>
    /// The three category keys. Build makes one tab panel per entry in this order, and Reveal only
    /// switches to a category found here.
    /// </summary>
    static readonly string[] Cats = [aba.ahi.EC(), aba.ahi.ED(), aba.ahi.Ec()];

    /// <summary>
    /// Holds the preset buttons and profile rows. RebuildProfiles clears and refills it, and does
    /// nothing while this is still null.
    /// </summary>
    WrapPanel presets;
    TextBox profileName;
    WrapPanel filter;   // the filter is reset on leaving

    // summary
    RingGauge risk;
    TextBlock riskLabel, riskNote;
    TabSet tabs;
    TextBlock appliedText;

    public override void Build()
    {
        Header();

        // -------- risk + quick actions --------
        risk = new RingGauge
        {
            Width = 96, Height = 96, Thickness = 8, TextSize = 24,
            Caption = aba.ahi.SR(), Fill = Ui.Res<Brush>(aba.ahi.OF())
        };
        riskLabel = Ui.Text(aba.ahi.Sr(), 19, bold: true);
        riskLabel.FontFamily = Ui.Res<FontFamily>(aba.ahi.DO());
        riskNote = Ui.M(Ui.Muted(aba.ahi.a(), 13), top: 4, bottom: 14);

        // optimize + turn on/revert the current tab
        var act = Ui.Wrap(
            Ui.M(Ui.Btn(aba.ahi.VB(), aba.ahi.DZ(), () => Actions.OptimizeNow()), 0, 0, 8),
            Ui.M(Ui.Btn(aba.ahi.Vb(), aba.ahi.dA(), ActivateUnsaved), 0, 0, 8),
            Ui.Btn(aba.ahi.VC(), aba.ahi.Bg(), RevertAll)
        );

        var hero = Ui.Cols(aba.ahi.BF(), aba.ahi.Bf());
        Ui.Add(hero, risk, Ui.At(Ui.VC(Ui.M(Ui.Stack(
                riskLabel,
                riskNote,
                act), 22, 0, 0, 0)), 1));
        Root.Children.Add(Ui.Hero(hero));
        presets = new WrapPanel();
        profileName = new TextBox { Style = Ui.St(aba.ahi.ql()), Tag = aba.ahi.Vc(), Width = 210, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };

        var psave = Ui.Cols(aba.ahi.Bf(), aba.ahi.BF());
        Ui.Add(psave, Ui.Stack(Ui.H2(aba.ahi.lF()),
            Ui.M(Ui.Muted(aba.ahi.VD(), 12.5), 0, 3, 30, 12)),
            Ui.At(Ui.VC(Ui.HStack(profileName,
                Ui.Btn(aba.ahi.Vd(), aba.ahi.cd(), SaveProfile))), 1));
        Root.Children.Add(Ui.M(Ui.Card(Ui.Stack(psave, presets), aba.ahi.St()), top: 14));

        // Runs only after presets is assigned above; an earlier call would return without adding
        // anything.
        RebuildProfiles();
        // once the catalog is ready, rebuild the tiles
        // (otherwise a saved profile is not seen until a restart)
        App.CatalogLoaded += () => System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(RebuildProfiles));

        // -------- categories --------
        tabs = new TabSet(Cats);
        appliedText = Ui.VC(Ui.Muted(aba.ahi.a(), 12.5));
        Root.Children.Add(Ui.M(Ui.Add(Ui.Cols(aba.ahi.Bf(), aba.ahi.BF()), tabs.Bar,
            Ui.At(appliedText, 1)), top: 22, bottom: 10));

        // The pills start from the current TweakUi.Filter, and each pick writes the new value back
        // and calls TweakUi.Update.
        filter = Ui.Pills(aba.ahi.VE(), [aba.ahi.EO(), aba.ahi.dz(), aba.ahi.EA(), aba.ahi.Ea(), aba.ahi.EB(), aba.ahi.Eb()],
            TweakUi.Filter, s => { TweakUi.Filter = s; TweakUi.Update(); },
            [aba.ahi.EO(), aba.ahi.dz(), aba.ahi.En(), aba.ahi.Ea(), aba.ahi.EB(), aba.ahi.EI()]);
        Root.Children.Add(Ui.M(Ui.HStack(Ui.M(Ui.VC(Ui.Muted(aba.ahi.mI(), 12)),
            2, 0, 10, 0), filter), bottom: 12));

        // Each category gets its own StackPanel, filled by TweakUi.Build with this page's Key and
        // registered in tabs under the category name.
        foreach (var cat in Cats)
        {
            var panel = new StackPanel();
            TweakUi.Build(panel, cat, Key);
            tabs.Add(cat, panel);
        }

        Root.Children.Add(tabs.Host);
        // The applied count covers only the current tab, so it has to be recomputed on every
        // switch.
        tabs.Switched += _ => RefreshState();
        tabs.Show(aba.ahi.EC());

        // Also runs when tweak states change elsewhere. The direct call does nothing until
        // App.StatesLoaded is true.
        App.StatesChanged += RefreshState;
        RefreshState();
    }

    /// <summary>
    /// Adds the three fixed presets, then three built-in profiles, then the saved ones. The profile
    /// id lambdas run at click time, so those lists reflect App.Tweaks when the button is pressed.
    /// </summary>
    void RebuildProfiles()
    {
        if (presets == null) return;
        presets.Children.Clear();

        // built-in presets
        AddPreset(aba.ahi.Ve(), aba.ahi.VF(), Presets.Safe);
        AddPreset(aba.ahi.Vf(), aba.ahi.VG(), Presets.Balanced);
        AddPreset(aba.ahi.Vg(), aba.ahi.VH(), Presets.Competitive);
        AddProfile(aba.ahi.Eh(), aba.ahi.Vh(),
            () => App.Tweaks.Where(t => t.InFull).Select(t => t.Id).ToList());
        AddProfile(aba.ahi.VI(), aba.ahi.Vi(),
            () => App.Tweaks.Where(t => t.Show && !t.Excluded).Select(t => t.Id).ToList());
        AddProfile(aba.ahi.VJ(), aba.ahi.Vj(),
            () => new List<string>());
        // saved by the user
        foreach (var p in App.Set.TweakProfiles.ToList())
        {
            // The tooltip is the profile's id count followed by a suffix string, for example 5 for
            // a profile with five ids.
            AddProfile(p.Name, p.On.Count + aba.ahi.VK(),
                () => [.. p.On], () =>
                {
                    // Deletes only after the user confirms; it then saves the settings and
                    // rebuilds the row so the tile disappears.
                    if (App.Win.Ask(aba.ahi.aaF() + p.Name + aba.ahi.aaf(), aba.ahi.zh()))
                    {
                        App.Set.TweakProfiles.Remove(p);
                        App.Set.Save();
                        RebuildProfiles();
                    }
                });
        }
    }

    /// <summary>
    /// Calls ids when clicked, not when built. A non-null delete adds a small 28 by 28 button
    /// beside the main one in the same row.
    /// </summary>
    void AddProfile(string name, string tip, Func<List<string>> ids, Action delete = null)
    {
        var b = Ui.Btn(name, aba.ahi.dA(), () => ApplyState(name, ids()));
        b.ToolTip = tip;
        var row = Ui.HStack(b);
        if (delete != null)
        {
            var deleteBtn = Ui.Btn(aba.ahi.dh(), aba.ahi.dJ(), delete);
            deleteBtn.Width = deleteBtn.Height = 28; deleteBtn.FontSize = 10;
            deleteBtn.ToolTip = aba.ahi.Vk();
            deleteBtn.Margin = new Thickness(2, 0, 0, 0);
            row.Children.Add(deleteBtn);
        }
        row.Margin = new Thickness(0, 0, 8, 8);
        presets.Children.Add(row);
    }

    void AddPreset(string name, string tip, string[] ids)
    {
        var b = Ui.Btn(name, aba.ahi.cd(), () => ApplyPreset(name, ids));
        b.ToolTip = tip;
        b.Margin = new Thickness(0, 0, 8, 8);
        presets.Children.Add(b);
    }

    // quick actions on the WHOLE tab, after a confirmation
    void ActivateUnsaved()
    {
        // Selects tweaks in the current tab that are shown, off and not excluded, and that are
        // either recommended or have a Level different from one fixed string.
        var ids = App.Tweaks.Where(t => t.Cat == tabs.Current && t.Show && !t.Active
                                        && !t.Excluded && (t.Rec || t.Level != aba.ahi.C()))
                            .Select(t => t.Id).ToList();
        // With nothing to turn on, a toast is shown and no confirmation is asked.
        if (ids.Count == 0)
        {
            App.Toast(aba.ahi.Vn() + tabs.Current + aba.ahi.VO());
            return;
        }
        if (App.Win.Ask(aba.ahi.DQ() + ids.Count + aba.ahi.D() + tabs.Current + aba.ahi.Vo(), aba.ahi.VP()))
            App.SetTweaks(ids, true, aba.ahi.mT() + tabs.Current + aba.ahi.mt());
    }

    void RevertAll()
    {
        // Filters only on category and Active, so hidden and excluded tweaks that are on are also
        // turned off.
        var ids = App.Tweaks.Where(t => t.Cat == tabs.Current && t.Active).Select(t => t.Id).ToList();
        if (ids.Count == 0)
        {
            App.Toast(aba.ahi.Vp() + tabs.Current + aba.ahi.Dv());
            return;
        }
        if (App.Win.Ask(aba.ahi.VQ() + ids.Count + aba.ahi.D() + tabs.Current + aba.ahi.Vq(), aba.ahi.mv()))
            App.SetTweaks(ids, false, aba.ahi.ms() + tabs.Current + aba.ahi.mt());
    }

    /// <summary>Saves the current set of turned-on tweaks as a user profile.</summary>
    void SaveProfile()
    {
        // A null Text is replaced, and Trim makes a name of only spaces fail the length check
        // below.
        var name = (profileName.Text ?? aba.ahi.a()).Trim();
        if (name.Length == 0)
        {
            App.Toast(aba.ahi.VL());
            profileName.Focus();
            return;
        }
        // The three built-in profile names are refused; this comparison is case-sensitive.
        if (name == aba.ahi.Eh() || name == aba.ahi.VI() || name == aba.ahi.VJ())
        {
            App.Toast(aba.ahi.Vl());
            return;
        }
        // Only shown tweaks that are active are stored.
        var on = App.Tweaks.Where(t => t.Show && t.Active).Select(t => t.Id).ToList();
        // A saved profile with the same name, ignoring case, is replaced. Saving "Gaming" after
        // "gaming" leaves one profile named "Gaming".
        App.Set.TweakProfiles.RemoveAll(p =>
            p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        App.Set.TweakProfiles.Add(new TweakProfile { Name = name, On = on });
        App.Set.Save();
        profileName.Text = aba.ahi.a();
        RebuildProfiles();
        App.Toast(aba.ahi.VM() + name + aba.ahi.Vm() + on.Count + aba.ahi.VN());
    }

    /// <summary>
    /// Only turns tweaks on. Ids that are missing from App.Tweaks, hidden, already active or
    /// excluded are dropped: a 10-id preset with 3 active and 1 excluded asks about 6.
    /// </summary>
    async void ApplyPreset(string name, string[] want)
    {
        if (!App.StatesLoaded) return;
        var ids = want.Where(id => App.Tweaks.Any(t => t.Id == id && t.Show && !t.Active && !t.Excluded)).ToList();
        if (ids.Count == 0)
        {
            App.Toast(aba.ahi.az() + name + aba.ahi.aaG());
            return;
        }
        if (!App.Win.Ask(aba.ahi.aag() + name + aba.ahi.aaH() + ids.Count + aba.ahi.aah(),
            aba.ahi.aAx() + name))
            return;
        await App.SetTweaks(ids, true, name + aba.ahi.aaI() + ids.Count + aba.ahi.aai());
    }

    /// <summary>Brings the visible tweaks to the profile: turns on the missing ones
    /// and turns off the extra ones.</summary>
    async void ApplyState(string name, List<string> want)
    {
        if (!App.StatesLoaded) return;

        // Only shown tweaks are compared, so hidden ones keep their state. With want {A, B} and
        // shown A on, B off, C on, the result is on = [B] and off = [C].
        var shown = App.Tweaks.Where(t => t.Show).ToList();
        var on = shown.Where(t => want.Contains(t.Id) && !t.Active).Select(t => t.Id).ToList();
        var off = shown.Where(t => !want.Contains(t.Id) && t.Active).Select(t => t.Id).ToList();

        if (on.Count == 0 && off.Count == 0)
        {
            App.Toast(aba.ahi.aaJ() + name + aba.ahi.aaj());
            return;
        }

        if (!App.Win.Ask(aba.ahi.aaK() + name + aba.ahi.aak() + on.Count
                     + aba.ahi.aaL() + off.Count + aba.ahi.aal(), aba.ahi.aaM()))
            return;

        // Turning off is awaited to completion before anything is turned on.
        if (off.Count > 0)
            await App.SetTweaks(off, false, aba.ahi.aam() + name + aba.ahi.aaN() + off.Count + aba.ahi.aai());
        if (on.Count > 0)
            await App.SetTweaks(on, true, aba.ahi.aam() + name + aba.ahi.aan() + on.Count + aba.ahi.aai());
    }

    // --- state and hint ---

    void RefreshState()
    {
        // Nothing is drawn until the tweak states have loaded.
        if (!App.StatesLoaded) return;

        risk.Animate(App.Score, App.Score.ToString());
        // Missing recommended tweaks take priority, then missing tweaks of any kind, and otherwise
        // fixed text is shown.
        riskLabel.Text = App.MissingRec > 0 ? App.MissingRec + aba.ahi.VS()
                       : App.MissingAll > 0 ? App.MissingAll + aba.ahi.Vr()
                       : aba.ahi.VR();
        riskNote.Text = aba.ahi.Vs();

        // Counts every tweak in the current category, hidden ones included. With 4 of 12 active,
        // the text starts with 4 and contains 12.
        var views = App.Tweaks.Where(t => t.Cat == tabs.Current).ToList();
        var applied = views.Count(t => t.Active);
        appliedText.Text = applied + aba.ahi.dv() + views.Count + aba.ahi.VT();
    }

    public override void OnShow() => RefreshState();

    /// <summary>
    /// Resets only when the filter differs from the first pill value. The radio buttons are then
    /// checked by hand, matching on Tag or Content, so the pills show the reset value.
    /// </summary>
    public override void OnHide()
    {
        // leaving the page resets the filter
        if (TweakUi.Filter != aba.ahi.EO())
        {
            TweakUi.Filter = aba.ahi.EO();
            TweakUi.Update();
            if (filter != null)
                foreach (var ch in filter.Children)
                    if (ch is RadioButton rb)
                        rb.IsChecked = rb.Tag as string == aba.ahi.EO() || rb.Content as string == aba.ahi.EO();
        }
    }

    /// <summary>Picks the category tab the tweak belongs to.</summary>
    public override void Reveal(string id)
    {
        // An unknown id, or a category not in Cats, leaves the current tab as it is.
        var t = App.Tweaks.FirstOrDefault(f => f.Id == id);
        if (t != null && Cats.Contains(t.Cat)) tabs.Show(t.Cat);
    }
}
