/*
 * Shows the GPU's identity, live sensor readings and a tweak section. Build makes a hero with a
 * ring gauge and name, driver and API lines, six sensor rows, and hands the tweak area to
 * TweakUi.Build with this page's Key. Fill copies name, driver and API from the catalog. Tick
 * refreshes the ring and readings from the latest snapshot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rendara.Controls;
using Rendara.Core;
using static Rendara.Ui;

namespace Rendara.Pages;

public sealed class NvidiaPage : KPage
{
    public override string Key => aba.ahi.Lc();
    public override string Title => aba.ahi.Ba();
    public override string Subtitle => aba.ahi.uv();
    public override string Icon => aba.ahi.Ee();

    /// <summary>
    /// Created in Build. Fill writes the identity lines and Tick writes the readings.
    /// </summary>
    private TextBlock _gpuName = null!, _gpuDriver = null!, _gpuApi = null!;
    private TextBlock _gpuLoadT = null!, _gpuTempT = null!, _gpuCoreT = null!, _gpuVramT = null!, _gpuFanT = null!, _gpuPowerT = null!;
    private RingGauge _ring = null!;

    public override void Build()
    {
        Header();

        _gpuName = Text(aba.ahi.uW(), 17, null, true, true);
        _gpuName.FontFamily = Res<FontFamily>(aba.ahi.DO());
        _gpuDriver = Muted(aba.ahi.a(), 12);
        _gpuApi = Muted(aba.ahi.a(), 12);
        var driverBtn = Btn(aba.ahi.qL(), aba.ahi.OZ(), Actions.GpuDriverPage);
        driverBtn.Margin = new Thickness(0, 10, 0, 0);

        _ring = new RingGauge { Width = 80, Height = 80, Thickness = 7, TextSize = 20, Caption = aba.ahi.Ba(), Fill = Res<Brush>(aba.ahi.OF()) };

        // Two-column layout: the ring sits in the first column, and the text stack goes at column
        // 1, row 0, centred vertically with a 20 left margin.
        var hero = Add(Cols(new[] { aba.ahi.BF(), aba.ahi.Bf() }), new UIElement[]
        {
            _ring,
            At(VC(M(Stack(_gpuName, _gpuDriver, _gpuApi, driverBtn), 20, 0, 0, 0)), 1, 0),
        });
        Root.Children.Add(Hero(hero));

        Root.Children.Add(M(Section(aba.ahi.Om()), 4, 18, 0, 10));
        var sens = new StackPanel();
        // All six readings start with the same placeholder text until the first Tick.
        _gpuLoadT = Reading(aba.ahi.OS()); _gpuTempT = Reading(aba.ahi.OS()); _gpuCoreT = Reading(aba.ahi.OS());
        _gpuVramT = Reading(aba.ahi.OS()); _gpuFanT = Reading(aba.ahi.OS()); _gpuPowerT = Reading(aba.ahi.OS());
        AddRow(sens, SensorRow(aba.ahi.Ee(), aba.ahi.uw(), _gpuLoadT));
        AddRow(sens, SensorRow(aba.ahi.Ee(), aba.ahi.OO(), _gpuTempT));
        AddRow(sens, SensorRow(aba.ahi.Ee(), aba.ahi.qi(), _gpuCoreT));
        AddRow(sens, SensorRow(aba.ahi.Ee(), aba.ahi.uX(), _gpuVramT));
        AddRow(sens, SensorRow(aba.ahi.Ee(), aba.ahi.ux(), _gpuFanT));
        AddRow(sens, SensorRow(aba.ahi.Ee(), aba.ahi.uY(), _gpuPowerT));
        Root.Children.Add(sens);

        Root.Children.Add(M(Section(aba.ahi.uy()), 4, 26, 0, 10));
        var tg = new StackPanel();
        TweakUi.Build(tg, aba.ahi.Ba(), Key);
        Root.Children.Add(tg);

        App.CatalogLoaded += () => Application.Current.Dispatcher.BeginInvoke(new Action(Fill));
        // Fill runs now only if the catalog is already a JSON object; otherwise it waits for the
        // CatalogLoaded event.
        if (App.Catalog.ValueKind == System.Text.Json.JsonValueKind.Object) Fill();
    }

    private static FrameworkElement SensorRow(string icon, string label, TextBlock value) => Row(icon, label, aba.ahi.a(), value);
    private static TextBlock Reading(string s) => Text(s, 13, null, false, true);

    private void Fill()
    {
        try
        {
            // Any exception below is swallowed, leaving the earlier text in place.
            var g = J.P(App.Catalog, aba.ahi.Df());
            string name = J.S(g, aba.ahi.DG(), aba.ahi.a());
            string display = J.S(g, aba.ahi.mM(), aba.ahi.a());
            string driver = J.S(g, aba.ahi.uZ(), aba.ahi.a());
            string api = J.S(g, aba.ahi.qS(), aba.ahi.a());
            // Fallback order is name, then display, then a fixed default. For example, a blank
            // name with a non-blank display shows the display value.
            _gpuName.Text = string.IsNullOrWhiteSpace(name) ? (string.IsNullOrWhiteSpace(display) ? aba.ahi.qI() : display) : name;
            _gpuDriver.Text = string.IsNullOrWhiteSpace(driver) ? aba.ahi.a() : aba.ahi.qs() + driver;
            _gpuApi.Text = string.IsNullOrWhiteSpace(api) ? aba.ahi.a() : aba.ahi.uz() + api;
        }
        catch { }
    }

    public override void Tick()
    {
        // Prefers TickSnap and falls back to St.Latest. If both are null, nothing updates.
        var s = App.TickSnap ?? App.St.Latest;
        if (s is null) return;
        double load = s.Gpu;
        // A negative load means no reading, while 0 still counts. For example, 57.8 animates the
        // ring to 57.8 with the label "57", because the int cast truncates.
        if (load >= 0) { _ring.Animate(load, ((int)load).ToString()); _gpuLoadT.Text = ((int)load) + aba.ahi.aO(); } else _gpuLoadT.Text = aba.ahi.Ou();
        // The other readings need a value above 0; otherwise they show the placeholder.
        _gpuTempT.Text = s.GpuTemp > 0 ? s.GpuTemp + aba.ahi.OT() : aba.ahi.Ou();
        _gpuCoreT.Text = s.GpuCoreMHz > 0 ? s.GpuCoreMHz + aba.ahi.qv() : aba.ahi.Ou();
        _gpuPowerT.Text = s.GpuPowerW > 0 ? ((int)s.GpuPowerW) + aba.ahi.qw() : aba.ahi.Ou();
        _gpuFanT.Text = s.GpuFan > 0 ? s.GpuFan + aba.ahi.aO() : aba.ahi.Ou();
        // Used and total share one format. When total is 0 the placeholder is shown and the used
        // value is ignored.
        if (s.VramTotalGB > 0) _gpuVramT.Text = s.VramUsedGB.ToString(aba.ahi.pv()) + aba.ahi.qW() + s.VramTotalGB.ToString(aba.ahi.pv()) + aba.ahi.cL();
        else _gpuVramT.Text = aba.ahi.Ou();
    }
}
