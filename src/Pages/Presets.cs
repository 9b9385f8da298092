namespace Rendara.Pages;

/// <summary>The Optimize page's built-in presets: catalog tweak ids, each preset a step up from the one before.</summary>
public static class Presets
{
    /// <summary>
    /// Each id must match a catalog tweak id; ApplyPreset drops ids it cannot find.
    /// </summary>
    public static readonly string[] Safe =
    [
        "game_mode", "game_dvr_off", "game_notifications_off", "mouse_accel_off", "sticky_keys_off", "filter_keys_off",
        "windows_tips_off", "start_menu_ads_off", "suggested_apps_off", "advertising_id_off",
    ];

    /// <summary>
    /// The spread makes each preset a superset of the one before: Safe has 10 ids, Balanced 20,
    /// Competitive 30.
    /// </summary>
    public static readonly string[] Balanced =
    [
        .. Safe,
        "power_ultimate", "mmcss_games", "system_responsiveness", "background_apps_off", "hags", "windowed_optimizations",
        "delivery_optimization_off", "telemetry_off", "startup_delay_off", "power_throttling_off",
    ];

    public static readonly string[] Competitive =
    [
        .. Balanced,
        "fso_off", "nagle_off", "tcp_ack_frequency", "timer_resolution", "dynamic_tick_off", "usb_suspend_off",
        "cpu_priority", "animations_off", "transparency_off", "pcie_aspm_off",
    ];
}
