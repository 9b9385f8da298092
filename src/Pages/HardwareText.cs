namespace Rendara.Pages;

/// <summary>The Hardware page's texts, glyphs, formats and keys, looked up by key as <c>_("key")</c>.</summary>
public static class HardwareText
{
    /// <summary>
    /// Unknown keys throw KeyNotFoundException instead of falling back, so every key a caller asks
    /// for must have an entry below.
    /// </summary>
    public static string _(string key) => _text[key];

    /// <summary>
    /// The indexer-style initializer lets a repeated key overwrite the earlier one without an
    /// error, so reusing a key silently replaces its text. "h_fmt_ghz" is a numeric format: 3.456
    /// gives "3.46" and 3.0 gives "3.0". "h_fmt_mbit" rounds to whole numbers: 866.7 gives "867".
    /// Many entries are fragments with leading or trailing spaces that are joined around values, so
    /// the spacing is part of the value.
    /// </summary>
    private static readonly Dictionary<string, string> _text = new()
    {
        // page
        ["hw"] = Keys.HardwarePage,
        ["t_hw"] = "Hardware",
        ["hw_sub"] = "Processor, board, BIOS, storage, displays and Wi-Fi",
        ["ic_hw"] = "\uE977",
        ["hw_loading"] = "Reading hardware…",

        // live line: "CPU 37% load · 55°C · 240 processes · up 27 h"
        ["h_live_prefix"] = "CPU ",
        ["h_live_load_pct"] = "% load",
        ["h_live_deg"] = "°C",
        ["h_live_procs_word"] = " processes · up ",
        ["h_live_uptime"] = " h",

        // processor and board
        ["h_component"] = "\uE950",
        ["h_cores"] = " cores · ",
        ["h_threads"] = " threads · ",
        ["h_fmt_ghz"] = "0.0#",
        ["h_ghz"] = " GHz",
        ["h_c_board"] = "\uE950",
        ["h_space"] = " ",
        ["h_col_model"] = "Motherboard",
        ["t_bios"] = "BIOS",
        ["h_col_release_date"] = "Release date",
        ["h_bios_age"] = "BIOS age",
        ["h_less_than_y"] = " months",
        ["h_live_y"] = " y ",
        ["h_live_mo"] = " mo",
        ["h_live_dash"] = "—",
        ["h_chip_age_tail"] = "This BIOS is over two years old. Updates often fix stability and memory issues.",
        ["h_btn_firmware"] = "Check for BIOS update",

        // storage health (h_val_ok / h_val_warn are the engine's health.status values)
        ["h_val_ok"] = "ok",
        ["h_val_warn"] = "warn",
        ["h_c_storage"] = "\uEDA2",
        ["hw_celsius"] = " °C · ",
        ["h_used_prefix"] = "Used ",
        ["h_free_prefix"] = " · free ",
        ["h_col_volume"] = "Volume",
        ["h_col_health"] = "Health",
        ["h_col_wear"] = "Wear",
        ["h_col_used"] = "Used",
        ["h_col_free"] = "Free",
        ["h_col_power_on"] = "Powered on",
        ["hw_unit_gb"] = " GB",
        ["h_unit_gb_short"] = " GB",

        // displays
        ["t_disp"] = "Displays",
        ["h_row_display"] = "\uE7F4",
        ["h_display_num"] = "Display ",
        ["h_primary_marker"] = " (primary)",
        ["h_remote_arrow"] = " · ",
        ["h_to_hz"] = " Hz, max ",
        ["hw_hz"] = " Hz",
        ["h_suffix_change_available"] = " · higher rate available",
        ["h_badge_max_hz"] = "At max",
        ["h_btn_to_hz"] = "Set to ",
        ["h_toast_display_step_ok"] = " set to ",
        ["h_toast_hz_tail"] = " Hz",
        ["h_toast_refresh_fail"] = "Could not change the refresh rate (code ",
        ["h_toast_fail_tail"] = ")",

        // wireless (h_val_no is the engine's linkVisible value for "not visible")
        ["t_cells"] = "Wireless",
        ["h_c_rf"] = "\uE701",
        ["h_c_nearby_area"] = "\uE701",
        ["h_val_no"] = "no",
        ["h_val_yes_visible"] = "visible",
        ["h_fmt_space_paren"] = " · ",
        ["hw_percent"] = "%",
        ["h_fmt_mbit"] = "0",
        ["hw_mbit"] = " Mbit/s",
        ["h_bt_spaces"] = " · ",
        ["h_pass_after_map"] = " / ",
        ["h_channel"] = "channel ",
        ["h_channels"] = " channels in use",

        // buttons; home_system is the Extra page's key, lbl_display its display sub-page
        ["h_btn_refresh_stats"] = "Refresh",
        ["lbl_openSettings"] = "Display settings",
        ["home_system"] = "extra",
        ["lbl_display"] = "display",
    };
}
