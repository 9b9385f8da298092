/*
 * Shows a fixed list of toggleable tweaks grouped by area and sends the switched-on ones to the
 * engine in one request. Build lays out a header, a hero with a count line, one section per run of
 * equal Area values, then Apply and All buttons. Each Tweak's On flag is written by its toggle and
 * read by Apply. LoadAdvice asks the engine for status to fill the count line; it runs once at
 * build and again on each CatalogLoaded event through the dispatcher.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Rendara.Controls;
using Rendara.Core;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using static Rendara.Ui;

namespace Rendara.Pages;

public sealed class NvidiaOptimizerPage : KPage
{
    public override string Key => aba.ahi.Dg();
    public override string Title => aba.ahi.UC();
    public override string Subtitle => aba.ahi.Uc();
    public override string Icon => aba.ahi.Ee();

    /// <summary>
    /// One row of the page. Key and Profile are what Apply sends. On starts true, so every item
    /// begins selected. Switch stays null until Build creates the toggle.
    /// </summary>
    private sealed class Tweak
    {
        public string Area = null!;
        public string Label = null!;
        public string Description = null!;
        public string Key = null!;
        public string Profile = null!;
        public bool On = true;
        public CheckBox? Switch;
    }

    /// <summary>
    /// Order matters here: Build opens a new section whenever Area differs from the previous item,
    /// so items of one area must stay adjacent or that area gets a second heading.
    /// </summary>
    private readonly Tweak[] _items = new Tweak[]
    {
        new() { Area = aba.ahi.Uf(), Label = aba.ahi.UG(), Description = aba.ahi.Ug(), Key = aba.ahi.UH(), Profile = aba.ahi.Uh() },
        new() { Area = aba.ahi.Uf(), Label = aba.ahi.UI(), Description = aba.ahi.Ui(), Key = aba.ahi.UJ(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.UK(), Label = aba.ahi.Uk(), Description = aba.ahi.UL(), Key = aba.ahi.Ul(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.UK(), Label = aba.ahi.UM(), Description = aba.ahi.Um(), Key = aba.ahi.UN(), Profile = aba.ahi.Uh() },
        new() { Area = aba.ahi.UK(), Label = aba.ahi.Un(), Description = aba.ahi.UO(), Key = aba.ahi.Uo(), Profile = aba.ahi.UP() },
        new() { Area = aba.ahi.UK(), Label = aba.ahi.Up(), Description = aba.ahi.UQ(), Key = aba.ahi.Uq(), Profile = aba.ahi.Uh() },
        new() { Area = aba.ahi.UK(), Label = aba.ahi.UR(), Description = aba.ahi.Ur(), Key = aba.ahi.US(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.Us(), Label = aba.ahi.UT(), Description = aba.ahi.Ut(), Key = aba.ahi.UU(), Profile = aba.ahi.Uh() },
        new() { Area = aba.ahi.Us(), Label = aba.ahi.Uu(), Description = aba.ahi.UV(), Key = aba.ahi.Uv(), Profile = aba.ahi.Uh() },
        new() { Area = aba.ahi.Us(), Label = aba.ahi.UW(), Description = aba.ahi.Uw(), Key = aba.ahi.UX(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.Ux(), Label = aba.ahi.UY(), Description = aba.ahi.Uy(), Key = aba.ahi.UZ(), Profile = aba.ahi.Uz() },
        new() { Area = aba.ahi.Ux(), Label = aba.ahi.uA(), Description = aba.ahi.ua(), Key = aba.ahi.uB(), Profile = aba.ahi.Uh() },
        new() { Area = aba.ahi.Ux(), Label = aba.ahi.ub(), Description = aba.ahi.uC(), Key = aba.ahi.uc(), Profile = aba.ahi.Uh() },
        new() { Area = aba.ahi.Ux(), Label = aba.ahi.uD(), Description = aba.ahi.ud(), Key = aba.ahi.uE(), Profile = aba.ahi.Uh() },
        new() { Area = aba.ahi.Ux(), Label = aba.ahi.ue(), Description = aba.ahi.uF(), Key = aba.ahi.uf(), Profile = aba.ahi.UP() },
        new() { Area = aba.ahi.Ux(), Label = aba.ahi.uG(), Description = aba.ahi.ug(), Key = aba.ahi.uH(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.uh(), Label = aba.ahi.uI(), Description = aba.ahi.ui(), Key = aba.ahi.uJ(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.uh(), Label = aba.ahi.uj(), Description = aba.ahi.uK(), Key = aba.ahi.uk(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.uh(), Label = aba.ahi.uL(), Description = aba.ahi.ul(), Key = aba.ahi.uM(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.uh(), Label = aba.ahi.um(), Description = aba.ahi.uN(), Key = aba.ahi.un(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.uO(), Label = aba.ahi.uo(), Description = aba.ahi.uP(), Key = aba.ahi.up(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.uO(), Label = aba.ahi.uQ(), Description = aba.ahi.uq(), Key = aba.ahi.uR(), Profile = aba.ahi.Uj() },
        new() { Area = aba.ahi.ur(), Label = aba.ahi.uS(), Description = aba.ahi.us(), Key = aba.ahi.uT(), Profile = aba.ahi.ut() },
        new() { Area = aba.ahi.ur(), Label = aba.ahi.uU(), Description = aba.ahi.uu(), Key = aba.ahi.uV(), Profile = aba.ahi.Uh() },
    };

    /// <summary>
    /// Assigned in Build and written by LoadAdvice, so LoadAdvice must not run before Build.
    /// </summary>
    private TextBlock _count = null!;

    public override void Build()
    {
        Header();
        _count = Muted(aba.ahi.UD(), 13);
        Root.Children.Add(Hero(Stack(Text(aba.ahi.Ud(), 17, null, true, true), M(_count, 0, 6, 0, 0))));

        // Example: the first two items share one Area and land in one group. The third has a
        // different Area, so it adds a new section heading and a fresh StackPanel.
        string? lastArea = null;
        StackPanel? group = null;
        foreach (var tw in _items)
        {
            if (tw.Area != lastArea)
            {
                lastArea = tw.Area;
                Root.Children.Add(M(Section(lastArea), 4, 20, 0, 10));
                group = new StackPanel();
                Root.Children.Add(group);
            }

            // The callback captures tw, so flipping a switch updates only that item's On. The
            // stored CheckBox lets All set it later.
            var sw = tw.Switch = Toggle(tw.On, on => tw.On = on);
            // group was created by the heading branch for the first item, since lastArea starts as
            // null.
            AddRow(group!, Row(aba.ahi.a(), tw.Label, tw.Description, sw));
        }

        Root.Children.Add(M(HStack(
            Btn(aba.ahi.UE(), aba.ahi.DZ(), Apply),
            M(Btn(aba.ahi.Ue(), aba.ahi.OZ(), All), 8, 0, 0, 0)), 0, 20, 0, 0));

        // BeginInvoke queues LoadAdvice on the UI dispatcher whichever thread raises the event.
        // The direct call below fills the count line right away.
        App.CatalogLoaded += () => Application.Current.Dispatcher.BeginInvoke(new Action(LoadAdvice));
        LoadAdvice();
    }

    /// <summary>
    /// Cache.LoadHealth runs outside the try, so only failures from the status query and its
    /// parsing end up as the count text.
    /// </summary>
    private async void LoadAdvice()
    {
        Cache.LoadHealth();
        try
        {
            var status = await App.Eng.Query(aba.ahi.aaC(), null);
            bool available = J.B(status, aba.ahi.aac());
            bool ready = J.B(status, aba.ahi.aaD());
            string note = J.S(status, aba.ahi.mi(), aba.ahi.a());
            // If both flags are true, the text shows the item count (24) between two fixed
            // strings. Otherwise it shows the engine's note, or a fallback when the note is empty.
            // For example, with available true, ready false and an empty note, the fallback is
            // shown.
            _count.Text = available && ready ? $"{aba.ahi.aaE()}{_items.Length}{aba.ahi.aae()}" : (string.IsNullOrEmpty(note) ? aba.ahi.aad() : note);
        }
        catch (Exception ex) { _count.Text = ex.Message; }
    }

    /// <summary>
    /// Sets both the model flag and the checkbox so the two stay in step. Switch! requires Build to
    /// have run.
    /// </summary>
    private void All() { foreach (var tw in _items) { tw.On = true; tw.Switch!.IsChecked = true; } App.Toast(aba.ahi.UF()); }

    private async void Apply()
    {
        // Each selected item becomes a dictionary holding its Key, Profile and Label. It is boxed
        // as object, so the payload is a List<object>.
        var picked = _items.Where(tw => tw.On)
            .Select(tw => (object)new Dictionary<string, object?> { [aba.ahi.mF()] = tw.Key, [aba.ahi.Mx()] = tw.Profile, [aba.ahi.DG()] = tw.Label })
            .ToList();
        // With nothing selected, the method toasts and returns without calling the engine.
        if (picked.Count == 0) { App.Toast(aba.ahi.aAX()); return; }
        // The confirmation text includes the number of selected tweaks. Declining skips the engine
        // call.
        if (!App.Win.Ask($"{aba.ahi.aAx()}{picked.Count}{aba.ahi.aAY()}", aba.ahi.UE())) return;
        try
        {
            var r = await App.Eng.Do(aba.ahi.aAy(), aba.ahi.aAZ(), new Dictionary<string, object> { [aba.ahi.q()] = picked });
            // The result flag chooses between two messages, each with a count read from a
            // different field. A missing field gives 0 through J.D's default and is cast to int.
            string msg = J.B(r, aba.ahi.mX())
                ? aba.ahi.aaA() + (int)J.D(r, aba.ahi.aaa(), 0) + aba.ahi.aaB()
                : aba.ahi.aAz() + (int)J.D(r, aba.ahi.nV(), 0) + aba.ahi.fj();
            App.Toast(msg);
        }
        catch (Exception ex) { App.Toast(aba.ahi.aab() + ex.Message); }
    }
}
