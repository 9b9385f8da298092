/*
 * Shows a hardware page built from the JSON held in Cache.Hardware and from Cache.Displays().
 * Build subscribes Render to Cache.Updated, so every cache update clears and rebuilds the whole
 * panel. Render reads system and board data, disk health, displays, then the cells and nearby
 * entries. Tick only rewrites the one live status line inside the system card, using the latest
 * sample from App.St.
 */
using System;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rendara.Core;
using Rendara.Controls;
using static Rendara.Pages.HardwareText;

namespace Rendara.Pages;

public sealed class HardwarePage : KPage
{
    public override string Key => _("hw");
    public override string Title => _("t_hw");
    public override string Subtitle => _("hw_sub");
    public override string Icon => _("ic_hw");

    /// <summary>
    /// Container that Render empties and refills each time, so the page's other content stays fixed
    /// around it.
    /// </summary>
    StackPanel live;
    /// <summary>
    /// Null until Render builds the system card, and again while the loading card shows, so Tick
    /// has nothing to write into.
    /// </summary>
    TextBlock liveLine;
    /// <summary>
    /// Stamp of the last sample written, so Tick skips samples it has already shown.
    /// </summary>
    long liveStamp;

    /// <summary>
    /// Subscribes before the first Render, so a load that finishes later still redraws the page.
    /// </summary>
    public override void Build()
    {
        Header();
        live = new StackPanel();
        Root.Children.Add(live);
        Cache.Updated += Render;
        Render();
    }

    /// <summary>
    /// Requests hardware data only when none is loaded yet; later visits reuse the cached data
    /// unless the refresh button clears the flag.
    /// </summary>
    public override void OnShow()
    {
        if (!Cache.HardwareLoaded) Cache.LoadHardware();
    }

    /// <summary>
    /// Leaves the line unchanged when there is no sample, no line, or the stamp matches the last
    /// one written. A NaN CPU temperature drops that part of the text, and uptime is shown in whole
    /// hours.
    /// </summary>
    public override void Tick()
    {
        var s = App.St.Latest;
        if (s is null || liveLine is null || s.Stamp == liveStamp) return;
        liveStamp = s.Stamp;
        liveLine.Text = _("h_live_prefix") + Math.Round(s.Cpu) + _("h_live_load_pct") + (double.IsNaN(s.CpuTemp) ? "" : " · " + Math.Round(s.CpuTemp) + _("h_live_deg")) + " · " + s.Procs + _("h_live_procs_word") + (int)s.Uptime.TotalHours + _("h_live_uptime");
    }

    /// <summary>
    /// Clears the previous content first. Without loaded data it shows only a loading card and
    /// returns.
    /// </summary>
    void Render()
    {
        live.Children.Clear();
        liveLine = null;
        if (!Cache.HardwareLoaded)
        {
            live.Children.Add(Ui.Card(Ui.Muted(_("hw_loading"), 12.5), Pal.Blue));
            return;
        }
        JsonElement hw = Cache.Hardware;
        JsonElement sysp = J.P(hw, "sys");
        JsonElement mb = J.P(hw, "mb");

        liveLine = Ui.Muted("", 12.5);
        var sys = Ui.Card(Ui.Stack(
            Widgets.Cards.Header(_("h_component"), J.S(sysp, "name", ""),
                J.D(sysp, "cores", 0) + _("h_cores") + J.D(sysp, "threads", 0) + _("h_threads") + (J.D(sysp, "maxClock", 0) / 1000).ToString(_("h_fmt_ghz")) + _("h_ghz"), null),
            liveLine), Pal.Blue);
        // The value is shown as a count of months. For example, 30 gives 30/12 = 2 and 30%12 = 6;
        // 8 gives the "less than" text; 0 gives a dash. Above 24, the date and age fields turn red
        // and a warning line is added.
        int age = (int)J.D(mb, "biosAgeYears", 0);
        string ageMood = age > 24 ? Pal.Red : Pal.TextLo;
        var card = Ui.Card(Ui.Stack(
            Widgets.Cards.Header(_("h_c_board"), (J.S(mb, "mfr", "") + _("h_space") + J.S(mb, "product", "")).Trim(), _("h_col_model"), null),
            Ui.Wrap(
                Widgets.Cards.Field(_("t_bios"), J.S(mb, "version", ""), null),
                Widgets.Cards.Field(_("h_col_release_date"), J.S(mb, "date", ""), ageMood),
                Widgets.Cards.Field(_("h_bios_age"), age > 0 ? (age < 12 ? age + _("h_less_than_y") : age / 12 + _("h_live_y") + age % 12 + _("h_live_mo")) : _("h_live_dash"), ageMood)),
            age > 24 ? Ui.Text(_("h_chip_age_tail"), 12.5, Pal.Red, false, true) : null!,
            Ui.M(Ui.HStack(Ui.Btn(_("h_btn_firmware"), Pal.CardOff, () => Actions.BiosPage(J.S(mb, "mfr", ""), J.S(mb, "product", "")))), 0, 10, 0, 0)), Pal.Blue);
        live.Children.Add(Ui.Columns(14, sys, card));

        // Health
        JsonElement health = J.P(hw, "health");
        string status = J.S(health, "status", "");
        // An exact match with the ok text gives green and with the warn text gives red. Any other
        // value, an empty one included, gives amber.
        string healthMood = status == _("h_val_ok") ? Pal.Green : status == _("h_val_warn") ? Pal.Red : Pal.Amber;
        var banner = new Border {
            Background = Ui.B(status == _("h_val_ok") ? Pal.GreenWash : status == _("h_val_warn") ? Pal.RedWash : Pal.AmberWash),
            BorderBrush = Ui.B(healthMood), BorderThickness = new Thickness(1, 0, 0, 0),
            Padding = new Thickness(14, 10, 14, 10), CornerRadius = new CornerRadius(8),
            Child = Ui.Text(J.S(health, "summary", ""), 13, healthMood, false, true), Margin = new Thickness(0, 0, 0, 14)
        };
        var disks = new StackPanel();
        // Each disk row uses the same six column widths, so its cells line up under these
        // headings.
        var head = Ui.Cols("2*", "*", "*", "90", "2*", "Auto");
        int col = 0;
        foreach (string name in new[] { _("h_col_volume"), _("h_col_health"), _("h_col_wear"), _("h_col_used"), _("h_col_free"), _("h_col_power_on") })
            head.Children.Add(Ui.At<TextBlock>(Ui.Muted(name.ToUpperInvariant(), 10.5), col++, 0));
        disks.Children.Add(Ui.M(head, 0, 0, 0, 6));
        foreach (JsonElement d in J.A(health, "disks"))
        {
            var row = Ui.Cols("2*", "*", "*", "90", "2*", "Auto");
            row.Margin = new Thickness(0, 0, 0, 5);
            Ui.Add(row,
                Ui.Text(J.S(d, "Volume", ""), 12.5, Pal.TextHi, false, false),
                Ui.At<TextBlock>(Ui.Text(J.S(d, "mfr", ""), 12.5, null, false, false), 1, 0),
                Ui.At<TextBlock>(Ui.Text(J.S(d, "wear", ""), 12.5, null, false, false), 2, 0),
                Ui.At<TextBlock>(Ui.Text(J.D(d, "usedGB", 0) + _("hw_unit_gb"), 12.5, null, true, false), 3, 0),
                Ui.At<TextBlock>(Ui.Text(J.D(d, "freeGB", 0) + _("h_unit_gb_short"), 12.5, null, false, false), 4, 0),
                Ui.At<TextBlock>(Ui.Text(J.D(d, "hours", 0) + _("h_live_uptime"), 12.5, healthMood, true, false), 5, 0));
            disks.Children.Add(row);
        }
        live.Children.Add(Ui.M(Ui.Card(Ui.Stack(
            Widgets.Cards.Header(_("h_c_storage"), J.D(health, "temp", 0) + _("hw_celsius") + J.S(health, "mem", ""),
                _("h_used_prefix") + J.D(health, "percentUsed", 0) + _("hw_percent")
                    + (J.D(health, "Free", 0) > 0 ? _("h_free_prefix") + J.D(health, "Free", 0) + _("h_unit_gb_short") : ""), null),
            banner, disks), Pal.Blue), 0, 14, 0, 0));

        // Displays
        var monPanel = new StackPanel();
        foreach (var m in Cache.Displays())
        {
            int[] size = Native.DisplayCurrent(m.Item2);
            // A button is offered only when the maximum rate is more than 1 above the current one.
            // For example, 59 against 60 gives a badge, while 60 against 144 gives a button.
            bool willChange = m.Item5 > m.Item4 + 1;
            UIElement act = willChange
                ? Ui.Btn(_("h_btn_to_hz") + m.Item5 + _("hw_hz"), Pal.Accent, () =>
                {
                    // A return value of 0 gives the success toast; any other value is shown in the
                    // failure toast. Render then runs again so the row reflects the new rate.
                    int r = Native.DisplaySetHz(m.Item2, m.Item5);
                    App.Toast(r == 0 ? _("h_display_num") + m.Item1 + _("h_toast_display_step_ok") + m.Item5 + _("h_toast_hz_tail") : _("h_toast_refresh_fail") + r + _("h_toast_fail_tail"));
                    Render();
                })
                : Ui.Badge(_("h_badge_max_hz"), Pal.Muted);
            Widgets.Cards.AddDivider(monPanel);
            monPanel.Children.Add(Ui.Row(_("h_row_display"),
                _("h_display_num") + m.Item1 + (m.Item3 ? _("h_primary_marker") : ""),
                (size is not null ? size[0] + "×" + size[1] : "") + _("h_remote_arrow") + m.Item4 + _("h_to_hz") + m.Item5 + _("hw_hz")
                    + (willChange ? _("h_suffix_change_available") : ""),
                act));
        }
        live.Children.Add(Ui.M<TextBlock>(Ui.Section(_("t_disp")), 4, 26, 0, 10));
        live.Children.Add(Widgets.Cards.Card(monPanel));

        // Cells
        var cells = new StackPanel();
        foreach (var c in J.A(hw, "cells"))
        {
            // The defaults of -1 keep missing values out of the info text, because each one is
            // appended only when at least 0 (maxP) or above 0.
            double maxP = J.D(c, "maxPass", -1), avg = J.D(c, "avgPass", -1), mbit = J.D(c, "mbit", -1);
            string lv = J.S(c, "linkVisible", "");
            // A "no" value with maxP below 80, a missing maxP included, gets a muted badge. Any
            // other "no" is orange, and every other value is green, with an empty value shown as
            // the visible text.
            Border tag = lv == _("h_val_no") && maxP < 80 ? Ui.Badge(_("h_val_no"), Pal.Muted)
                : Ui.Badge(lv == "" ? _("h_val_yes_visible") : lv, lv == _("h_val_no") ? Pal.Orange : Pal.Green);
            string info = J.S(c, "id", "") + _("h_fmt_space_paren") + J.S(c, "ssid", "") + _("h_fmt_space_paren")
                    + _("h_channel") + J.D(c, "ch", 0)
                + (maxP >= 0 ? _("h_fmt_space_paren") + maxP + _("hw_percent") : "")
                    + (avg > 0 ? _("h_fmt_space_paren") + avg + _("h_live_deg") : "")
                + (mbit > 0 ? _("h_fmt_space_paren") + mbit.ToString(_("h_fmt_mbit")) + _("hw_mbit") : "");
            Widgets.Cards.AddDivider(cells);
            cells.Children.Add(Ui.Row(_("h_c_rf"), J.S(c, "name", ""), info, null!, tag));
        }
        foreach (var ap in J.A(hw, "aps"))
        {
            double channels = J.D(ap, "ch", 0), inUse = J.D(ap, "pass", 0);
            // Fraction of channels left unused, 0 when no channel count is given. For example, 11
            // channels with 3 in use gives 8/11 ≈ 0.73, drawn in blue; only values above 0.9 are
            // green.
            double free = channels > 0 ? (channels - inUse) / channels : 0;
            var bar = new Rendara.Controls.Bar(free) { Brush = free > 0.9 ? Ui.B(Pal.Green) : Ui.Res<Brush>("KBlue"), Width = 200 };
            Widgets.Cards.AddDivider(cells);
            cells.Children.Add(Ui.Row(_("h_c_nearby_area"), J.S(ap, "label", "") + _("h_bt_spaces") + J.S(ap, "band", ""),
                inUse + _("h_pass_after_map") + channels + _("h_channels"), bar));
        }
        live.Children.Add(Ui.M<TextBlock>(Ui.Section(_("t_cells")), 4, 26, 0, 10));
        live.Children.Add(Widgets.Cards.Card(cells));

        live.Children.Add(Ui.M(Ui.HStack(Ui.Btn(_("h_btn_refresh_stats"), Pal.CardOff, () =>
            {
                // Render runs before the load so the loading card shows in the meantime. The
                // Cache.Updated subscription then redraws the page.
                Cache.HardwareLoaded = false;
                Render();
                Cache.LoadHardware();
            }),
            Ui.M(Ui.Btn(_("lbl_openSettings"), Pal.CardOff, () => { App.Win.Navigate(_("home_system"), null); ExtraPage.OpenSub(_("lbl_display")); }), 8, 0, 0, 0)), 0, 16, 0, 0));
    }
}
