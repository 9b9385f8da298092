namespace Rendara.Lang;

/// <summary>Texts and keys of the tab strip, the Startup page and the Stutter page.</summary>
public static class Language
{
    // TabSet: radio group name = prefix + a fresh Guid in this format
    public const string I_Tab_x0x0x = "tab_";
    /// <summary>
    /// Guid format "N" is 32 hex digits with no hyphens or braces. The group name is therefore
    /// "tab_" followed by those 32 characters.
    /// </summary>
    public const string N_X2 = "N";

    // StartupPage
    public const string P_Startup = "startup";
    public const string N_Startup = "Startup apps";
    public const string N_Startup_sub = "Programs that start with Windows";
    public const string N_Startup_note = "Reading startup entries…";
    public const string N_Scan = "Rescan";
    public const string N_help_x12 = "…";
    /// <summary>
    /// The spaces on both sides are part of the separator, so joined parts need no extra padding.
    /// </summary>
    public const string N_9b0AFz = " · ";
    public const string N_startup_heavy = "Heavy";
    public const string N_startup_heavy_kind = "warn";
    public const string N_startup_list_Pb3wOW = "No startup entries found";
    public const string N_startup_list_Pb3wOW_meta = "Nothing besides Windows itself starts at sign-in.";
    /// <summary>
    /// Fragments joined around two counts. For 5 enabled out of 12, the text reads "5 of 12 startup
    /// entries enabled".
    /// </summary>
    public const string N_MfOeaf = " of ";
    public const string N_ODKZxK = " startup entries enabled";
    public const string N_wNRJ96X = "Could not read the startup entries: ";
    public const string N_startup_enable = "Enabling ";
    public const string N_startup_disable = "Disabling ";

    // StartupPage: lower-case parts of names and commands that make an entry heavy
    public const string N_VB2 = "onedrive";
    public const string N_startup_risky_D = "teams";
    public const string N_startup_risky_6 = "discord";
    public const string N_Enter = "spotify";
    public const string N_startup_risky_4 = "steam";
    public const string N_VB5 = "epicgames";
    public const string N_startup_risky_c = "battle.net";
    public const string N_startup_risky_Ia = "origin";
    public const string N_startup_risky_c1 = "eadesktop";
    public const string N_asd = "ubisoft";
    public const string N_startup_risky_4C = "skype";
    public const string N_Kyaf6 = "dropbox";
    public const string N_quEEdMNF = "googledrive";
    public const string N_startup_risky_1b = "icloud";
    public const string N_startup_risky_8 = "adobe";
    public const string N_startup_risky_xE = "creative cloud";
    public const string N_startup_risky_6s = "zoom";
    public const string N_Zqe2Z0 = "slack";
    public const string N_startup_risky_6u = "opera";
    public const string N_startup_risky_H = "ccleaner";
    public const string N_startup_risky_6w = "msedge";

    // StutterPage
    public const string P_StutterPage = "stutter";
    public const string N_Stutter = "Stutter detective";
    public const string N_Stutter_sub = "Finds what runs at the moment a frame-time spike happens";
    public const string N_empty_usage_DPHgMZ = "Off";
    public const string N_Name_calibrate = "Reset";
    public const string N_Stutter_live = "Live stutter watch";
    public const string P_AppHangs = "Stutters";
    public const string P_Worst = "Worst spike";
    public const string P_Game = "Game";
    public const string P_Monitoring = "Watching for";
    public const string N_Stutter_suspects = "Suspects";
    public const string N_Stutter_suspects_meta = "Processes whose CPU load jumped during stutters";
    public const string N_Stutter_correlations = "Correlations";
    public const string N_Stutter_correlations_meta = "What the system was doing at those moments";
    public const string N_Stutter_flow = "Recent stutters";
    public const string N_Language_separator = "—";
    public const string N_Init = "Off. Turn it on, then play.";
    public const string N_Prefix = "Watching ";
    public const string N_Suffix = " at ";
    public const string N_settings_osd_help_sub = " FPS";
    public const string N_Stutter_wait = "On. Waiting for a game…";
    public const string N_settings_help_3 = " ms";
    public const string N_no_data_yet = "No stutters yet.";
    public const string N_not_enough_data = "Stutters seen, but no process stood out.";
    public const string N_language_settings_6 = "× · +";
    public const string N_RYler4 = "% CPU";
    public const string N_startup_not_enough_data_RqOOHh = "No correlations yet.";
    public const string N_settings_active = "×";
    public const string N_no_stutters_detected = "No stutters detected.";
    /// <summary>
    /// Custom DateTime format with a 24-hour clock. For example, 9:05:07 PM prints as "21:05:07".
    /// </summary>
    public const string N_tpkl5u = "HH:mm:ss";
    public const string N_kMoC = ", ";
    /// <summary>
    /// N_h and N_settings_help end with a space so a following number stays separated. N_min and
    /// N_sec end the text, so they have none.
    /// </summary>
    public const string N_h = " h ";
    public const string N_min = " min";
    public const string N_settings_help = " min ";
    public const string N_sec = " s";

    // StutterPage: starts of the factor names the stutter detective reports, and what each means
    public const string N_Process = "Game CPU";
    public const string N_not_much_data = "The game's own CPU load jumped at that moment.";
    public const string N_Disk = "CPU clock";
    public const string N_and_writing_that_begins_together = "The CPU slowed down, usually from a power or heat limit.";
    public const string N_GPU = "Low free RAM";
    public const string N_graphics_jobs = "Windows was short of free memory and had to move pages around.";
    public const string N_new_GPU_app = "Driver";
    public const string N_tied_to_the_moment_a_new_program = "A driver held the CPU with interrupts or deferred calls.";
    public const string N_startup_unless_dedicated_values_COOZXW = "No single cause; watch whether it repeats.";
}
