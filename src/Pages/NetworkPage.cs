/*
 * A WPF page lays out network status, DNS and latency tools, quick network actions and a tweak
 * list, then fills several of its panels later from calls to App.Eng. Build creates every panel
 * once and stores the ones that are refilled in fields. OnShow starts the first adapter query, and
 * the adapter view is queried again after a DNS change or the second quick action. Each async
 * handler clears its own panel, shows a placeholder, awaits the engine, then replaces the
 * placeholder with result rows or the exception message. Build must run before OnShow or any
 * handler, because the panel fields stay null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rendara.Controls;
using Rendara.Core;

namespace Rendara.Pages;

public sealed class NetworkPage : KPage
{
    /// <summary>
    /// Adapter cards go here, and RefreshNetworks clears and rebuilds this panel on every call.
    /// </summary>
    private StackPanel networkPanel;
    private StackPanel dnsResults;
    private StackPanel latencyResults;
    private WrapPanel dnsPills;
    private TextBlock dnsNote;
    private TextBlock latencyNote;
    /// <summary>
    /// Set on the first OnShow so that later visits to the page do not query the adapters again.
    /// </summary>
    private bool loaded;

    public override string Key { get => aba.ahi.Bd(); }
    public override string Title { get => aba.ahi.Bb(); }
    public override string Subtitle { get => aba.ahi.tm(); }
    public override string Icon { get => aba.ahi.FC(); }

    public override void Build()
    {
        Header();
        // This panel is added to Root before the cards, so the adapter view sits at the top even
        // though it is filled later.
        networkPanel = new StackPanel(); Root.Children.Add(networkPanel);

        dnsNote = Ui.M(Ui.Muted(aba.ahi.tN(), 12.5), top: 3, bottom: 14);
        dnsResults = new StackPanel();
        // Picking a pill calls SetDns with the chosen entry from DnsChoices.
        dnsPills = Ui.Pills(aba.ahi.NT(), DnsChoices, null, SetDns, aba.ahi.tn(), aba.ahi.tO(), aba.ahi.to(), aba.ahi.tP(), aba.ahi.tp(), aba.ahi.tQ());
        var dnsHead = Ui.Add(Ui.Cols(aba.ahi.Bf(), aba.ahi.BF()), Ui.Stack(Ui.H2(aba.ahi.tq()), dnsNote), Ui.At(Ui.VC(Ui.Btn(aba.ahi.tR(), aba.ahi.cd(), RunDnsBenchmark)), 1, 0));
        var dnsCard = Ui.Card(Ui.Stack(dnsHead, dnsPills, Ui.M(dnsResults, top: 10)), aba.ahi.Oz());

        latencyNote = Ui.M(Ui.Muted(aba.ahi.tr(), 12.5), top: 3, bottom: 14);
        latencyResults = new StackPanel();
        var latencyHead = Ui.Add(Ui.Cols(aba.ahi.Bf(), aba.ahi.BF()), Ui.Stack(Ui.H2(aba.ahi.tS()), latencyNote), Ui.At(Ui.VC(Ui.Btn(aba.ahi.ts(), aba.ahi.cd(), RunLatencyTest)), 1, 0));
        var latencyCard = Ui.Card(Ui.Stack(latencyHead, latencyResults), aba.ahi.Oz());

        Root.Children.Add(Ui.M(Ui.Columns(14, dnsCard, latencyCard), top: 14));

        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.tT()), 4, 28, 0, 10));
        var actions = new StackPanel();
        Ui.AddRow(actions, Ui.Row(aba.ahi.tt(), aba.ahi.tU(), aba.ahi.tu(), Ui.Btn(aba.ahi.tV(), aba.ahi.OZ(), () => App.Eng.Fire(aba.ahi.zW(), aba.ahi.zw(), done: _ => App.Toast(aba.ahi.zX())))));
        // Unlike the other quick actions, this one also re-queries the adapters once the engine
        // reports done.
        Ui.AddRow(actions, Ui.Row(aba.ahi.FB(), aba.ahi.tv(), aba.ahi.tW(), Ui.Btn(aba.ahi.tV(), aba.ahi.OZ(), () => App.Eng.Fire(aba.ahi.tz(), aba.ahi.UA(), done: _ => { App.Toast(aba.ahi.Ua()); RefreshNetworks(); }))));
        // The engine call runs only if the user confirms the dialog, and the restart banner
        // appears once the call is done.
        Ui.AddRow(actions, Ui.Row(aba.ahi.Bu(), aba.ahi.tw(), aba.ahi.tX(), Ui.Btn(aba.ahi.tx(), aba.ahi.OZ(), () => { if (App.Win.Ask(aba.ahi.zx(), aba.ahi.zY())) App.Eng.Fire(aba.ahi.zy(), aba.ahi.zZ(), done: _ => App.Win.ShowRestartBanner()); })));
        Ui.AddRow(actions, Ui.Row(aba.ahi.Eg(), aba.ahi.tY(), aba.ahi.ty(), Ui.Btn(aba.ahi.aY(), aba.ahi.OZ(), () => Actions.OpenUrl(aba.ahi.zz()))));
        Root.Children.Add(actions);

        Root.Children.Add(Ui.M(Ui.Section(aba.ahi.tZ()), 4, 28, 0, 10));
        var tw = new StackPanel();
        TweakUi.Build(tw, aba.ahi.Bb(), Key);
        Root.Children.Add(tw);
    }

    /// <summary>
    /// The first entry is the same string SetDns compares against, so choosing it gets its own
    /// toast text instead of the one built around the choice.
    /// </summary>
    static readonly string[] DnsChoices = new[] { aba.ahi.BF(), aba.ahi.tO(), aba.ahi.to(), aba.ahi.tP(), aba.ahi.tp(), aba.ahi.tQ() };

    public override void OnShow()
    {
        // loaded is set before the query starts, so a second OnShow during a slow query does not
        // start another one.
        if (!loaded) { loaded = true; RefreshNetworks(); }
    }

    /// <summary>
    /// The placeholder card stays until QuerySlow returns. An empty adapter list shows a single
    /// message card. Take(2) limits the view to two adapters: one adapter fills the row by itself,
    /// and two share Ui.Columns.
    /// </summary>
    async void RefreshNetworks()
    {
        networkPanel.Children.Clear();
        networkPanel.Children.Add(Ui.Card(Ui.Muted(aba.ahi.aAC(), 12.5), aba.ahi.Oz()));
        try
        {
            JsonElement d = await App.Eng.QuerySlow(aba.ahi.aAc());
            networkPanel.Children.Clear();
            List<JsonElement> adapters = J.A(d, aba.ahi.aAD());
            if (adapters.Count == 0) { networkPanel.Children.Add(Ui.Card(Ui.Text(aba.ahi.aAd(), 13, aba.ahi.aR(), wrap: true), aba.ahi.Oz())); return; }
            var items = new List<UIElement>();
            foreach (JsonElement adapter in adapters.Take(2))
            {
                bool wifi = J.B(adapter, aba.ahi.aAE());
                var iconBox = new Border { Width = 46, Height = 46, CornerRadius = new CornerRadius(13), Background = Ui.Res<Brush>(aba.ahi.CK()), Child = Ui.Glyph(wifi ? aba.ahi.aAe() : aba.ahi.Fe(), 19, aba.ahi.BG()), Margin = new Thickness(0, 0, 16, 0) };
                // A Wi-Fi adapter is titled with the first field when that field differs from the
                // fallback given to J.S; otherwise it uses the second field.
                var titleBlock = Ui.Stack(Ui.Text(wifi && J.S(adapter, aba.ahi.aAF(), aba.ahi.a()) != aba.ahi.a() ? J.S(adapter, aba.ahi.aAF(), aba.ahi.a()) : J.S(adapter, aba.ahi.DG(), aba.ahi.a()), 15, bold: true), Ui.M(Ui.Muted(J.S(adapter, aba.ahi.mG(), aba.ahi.a()), 12), top: 2));
                var wrap = Ui.Wrap(Fact(aba.ahi.rv(), J.S(adapter, aba.ahi.rv(), aba.ahi.a())), Fact(aba.ahi.aAf(), J.S(adapter, aba.ahi.aAG(), aba.ahi.a())), Fact(aba.ahi.aAg(), J.S(adapter, aba.ahi.aAH(), aba.ahi.a())), Fact(aba.ahi.tq(), J.S(adapter, aba.ahi.aAh(), aba.ahi.a())));
                // The default of -1 means a missing signal value adds nothing. Insert at index 0
                // puts the signal first among the facts.
                if (wifi) { double signal = J.D(adapter, aba.ahi.aAI(), -1); if (signal >= 0) wrap.Children.Insert(0, Fact(aba.ahi.aAI(), signal + aba.ahi.aO())); }
                var head = Ui.Add(Ui.Cols(aba.ahi.BF(), aba.ahi.Bf()), iconBox, Ui.At(Ui.VC(titleBlock), 1, 0));
                var col = Ui.Stack(head, Ui.M(wrap, top: 16));
                if (wifi) col.Children.Add(Ui.M(Ui.Text(aba.ahi.aAi(), 12.5, aba.ahi.aq(), wrap: true), top: 12));
                items.Add(Ui.Hero(col));
            }
            networkPanel.Children.Add(items.Count == 1 ? items[0] : Ui.Columns(14, items.ToArray()));
        }
        catch (Exception ex) { networkPanel.Children.Clear(); networkPanel.Children.Add(Ui.Card(Ui.Text(aba.ahi.aAJ() + ex.Message, 13, aba.ahi.aR(), wrap: true), aba.ahi.Oz())); }
    }

    /// <summary>
    /// The engine action name is a fixed prefix plus the choice, and the choice is also passed as
    /// an argument. On failure the message is toasted and the adapter view is not refreshed.
    /// </summary>
    async void SetDns(string choice)
    {
        try { await App.Eng.Do(aba.ahi.aAj() + choice, aba.ahi.aAK(), new Dictionary<string, object?> { [aba.ahi.aAk()] = choice }); App.Toast(choice == aba.ahi.BF() ? aba.ahi.aAl() : aba.ahi.aAL() + choice + aba.ahi.Dv()); RefreshNetworks(); }
        catch (Exception ex) { App.Toast(ex.Message); }
    }

    async void RunDnsBenchmark()
    {
        dnsResults.Children.Clear();
        dnsResults.Children.Add(Ui.Muted(aba.ahi.aAM(), 12.5));
        try
        {
            JsonElement d = await App.Eng.Do(aba.ahi.aAm(), aba.ahi.aAN());
            dnsResults.Children.Clear();
            // A missing time counts as 9999 here, so servers that did not answer sort after every
            // server that did.
            List<JsonElement> servers = J.A(d, aba.ahi.aAn()).OrderBy(x => J.D(x, aba.ahi.aAA(), 9999)).ToList();
            // The scale is the slowest answering time, never below 1. Example: times 12, 30 and
            // none give max 30, so the bars are 0.4, 1.0 and 0.
            double max = Math.Max(1, servers.Where(x => J.D(x, aba.ahi.aAA(), 0) < 9999).Select(x => J.D(x, aba.ahi.aAA(), 0)).DefaultIfEmpty(1).Max());
            string fastest = J.S(d, aba.ahi.aAO(), aba.ahi.a());
            foreach (JsonElement server in servers)
            {
                double ms = J.D(server, aba.ahi.aAA(), 9999);
                // The server whose name equals the reported fastest gets the accent brush, and
                // every other server gets the fixed brush.
                var bar = new Rendara.Controls.Bar(ms >= 9999 ? 0 : ms / max) { Brush = J.S(server, aba.ahi.DG(), aba.ahi.a()) == fastest ? Ui.Res<Brush>(aba.ahi.aQ()) : Ui.B(aba.ahi.aAo()), Margin = new Thickness(12, 0, 12, 0) };
                var g = Ui.Cols(aba.ahi.aAP(), aba.ahi.Bf(), aba.ahi.rR()); g.Margin = new Thickness(0, 0, 0, 8);
                Ui.Add(g, Ui.VC(Ui.Text(J.S(server, aba.ahi.DG(), aba.ahi.a()), 12.5, J.S(server, aba.ahi.DG(), aba.ahi.a()) == fastest ? aba.ahi.BG() : null, bold: J.S(server, aba.ahi.DG(), aba.ahi.a()) == fastest)), Ui.At(Ui.VC(bar), 1, 0), Ui.At(Ui.VC(Ui.Text(ms >= 9999 ? aba.ahi.aAp() : ms + aba.ahi.pW(), 12.5, bold: true)), 2, 0));
                dnsResults.Children.Add(g);
            }
            // With a fastest server reported, a button applies it through SetDns, with the same
            // toast and refresh as picking a pill.
            if (fastest != aba.ahi.a())
            {
                dnsResults.Children.Add(Ui.M(Ui.HStack(Ui.VC(Ui.Text(aba.ahi.aAQ() + fastest, 13, aba.ahi.Bm(), bold: true)), Ui.M(Ui.Btn(aba.ahi.aAq() + fastest, aba.ahi.cd(), () => SetDns(fastest)), left: 14)), top: 8));
            }
        }
        catch (Exception ex) { dnsResults.Children.Clear(); dnsResults.Children.Add(Ui.Text(ex.Message, 12.5, aba.ahi.aR(), wrap: true)); }
    }

    async void RunLatencyTest()
    {
        latencyResults.Children.Clear();
        latencyResults.Children.Add(Ui.Muted(aba.ahi.aAR(), 12.5));
        try
        {
            JsonElement d = await App.Eng.Do(aba.ahi.aAr(), aba.ahi.aAS());
            latencyResults.Children.Clear();
            foreach (JsonElement target in J.A(d, aba.ahi.aAs()))
            {
                // A ping of -1 means no reply. Missing jitter and loss count as 0.
                double ping = J.D(target, aba.ahi.QR(), -1), jitter = J.D(target, aba.ahi.aAb(), 0), loss = J.D(target, aba.ahi.aAB(), 0);
                // The first color applies to no reply or loss above 5, the second to ping above 60
                // or jitter above 10, and the third otherwise. Example: ping 45, jitter 12, loss 0
                // gives the second color.
                var pingColor = ping < 0 || loss > 5 ? aba.ahi.aR() : ping > 60 || jitter > 10 ? aba.ahi.aq() : aba.ahi.Bm();
                var r = Ui.Cols(aba.ahi.Bf(), aba.ahi.BF()); r.Margin = new Thickness(0, 0, 0, 12);
                Ui.Add(r, Ui.Stack(Ui.Text(J.S(target, aba.ahi.DG(), aba.ahi.a()), 13.5, bold: true), Ui.Muted(J.S(target, aba.ahi.aAT(), aba.ahi.a()), 11.5)), Ui.At(Ui.HStack(Metric(ping < 0 ? aba.ahi.an() : ping + aba.ahi.pW(), aba.ahi.aAt(), pingColor), Metric(jitter + aba.ahi.pW(), aba.ahi.aAU(), jitter > 10 ? aba.ahi.aq() : null), Metric(loss + aba.ahi.aO(), aba.ahi.aAu(), loss > 0 ? aba.ahi.aR() : null)), 1, 0));
                latencyResults.Children.Add(r);
            }
            List<JsonElement> targets = J.A(d, aba.ahi.aAs());
            // When no target matches the name, FirstOrDefault gives a default JsonElement whose
            // ValueKind is Undefined, and the check below then skips the router rule.
            JsonElement router = targets.FirstOrDefault(x => J.S(x, aba.ahi.DG(), aba.ahi.a()) == aba.ahi.aAa());
            string verdict = aba.ahi.aAV();
            // Only the first matching rule sets the verdict, in this order: router ping above 8,
            // then any loss above 2, then any jitter above 10. If none match, the default verdict
            // stays.
            if (router.ValueKind == JsonValueKind.Object && J.D(router, aba.ahi.QR(), 0) > 8) verdict = aba.ahi.aAv();
            else if (targets.Any(x => J.D(x, aba.ahi.aAB(), 0) > 2)) verdict = aba.ahi.aAW();
            else if (targets.Any(x => J.D(x, aba.ahi.aAb(), 0) > 10)) verdict = aba.ahi.aAw();
            latencyResults.Children.Add(Ui.Text(verdict, 12.5, aba.ahi.BG(), wrap: true));
        }
        catch (Exception ex) { latencyResults.Children.Clear(); latencyResults.Children.Add(Ui.Text(ex.Message, 12.5, aba.ahi.aR(), wrap: true)); }
    }

    /// <summary>
    /// The label is upper-cased, and a null or empty value is shown as a placeholder string so the
    /// fact never renders blank.
    /// </summary>
    static UIElement Fact(string label, string value)
    {
        return Ui.M(Ui.Stack(Ui.Muted(label.ToUpperInvariant(), 10.5), Ui.M(Ui.Text(string.IsNullOrEmpty(value) ? aba.ahi.an() : value, 13, aba.ahi.Dm(), bold: true), top: 2)), right: 28, bottom: 6);
    }

    /// <summary>
    /// MinWidth keeps the metric columns aligned from row to row. The loop right-aligns each child
    /// and casts it to FrameworkElement, which holds for the two elements built here.
    /// </summary>
    static UIElement Metric(string value, string label, string? color)
    {
        var s = Ui.Stack(Ui.Text(value, 15, color, bold: true), Ui.Muted(label, 10.5));
        s.Margin = new Thickness(18, 0, 0, 0); s.MinWidth = 54;
        foreach (var e in s.Children) ((FrameworkElement)e).HorizontalAlignment = HorizontalAlignment.Right;
        return s;
    }
}
