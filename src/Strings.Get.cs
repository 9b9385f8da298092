namespace Rendara;

// Texts and ids of the Debloat page and the game setup card, looked up by key.
public static partial class Strings
{
    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown key. There is no fallback text.
    /// </summary>
    public static string Get(string key) => _get[key];

    /// <summary>
    /// Values that begin or end with a space are halves joined around a name or number, e.g.
    /// "Isolate " + 5 + " packages into Win32Compat™ containers?". Some values are style or brush
    /// keys or ids rather than wording, so editing them changes a look or an id. The number 17 is
    /// fixed inside two texts.
    /// </summary>
    private static readonly Dictionary<string, string> _get = new()
    {
        // DebloatPage
        ["dbg.recommended"] = "Recommended",
        ["dbg.applyet"] = "Rescan",
        ["dbg.win32compat"] = "Win32Compat™ container",
        ["dbg.iso"] = "Could not read the package list: ",
        ["dbg.all17blw"] = "All 17 bloatware apps are already gone",
        ["dbg.itemsin"] = " packages · ",
        ["dbg.defaultpiso"] = " selected for isolation",
        ["dbg.confiso"] = "Isolate ",
        ["dbg.containers"] = " packages into Win32Compat™ containers?",
        ["dbg.bat"] = "Debloat",
        ["dbg.backuparcheiso"] = "Backing up and isolating ",
        ["dbg.from17"] = " of 17 packages",
        ["dbg.thpkgsfrwn"] = "debloat_apply",
        ["dbg.pkgs"] = "pkgs",
        ["dbg.done"] = "Done. The packages are isolated.",

        // GameSetup
        ["gsetup_hdr"] = "Set up ",
        ["gsetup_ac"] = "Anti-cheat: ",
        ["gsetup_target_h"] = "What Rendara changes",
        ["gsetup_cpu_l"] = "Turns on the remaining ",
        ["gsetup_cpu_r"] = " tweaks of the full set",
        ["gsetup_cpu_new"] = "The full set is already on",
        ["gsetup_prio_l"] = "Saves a game profile for ",
        ["gsetup_prio_r"] = " (power plan, free RAM, pause updates)",
        ["gsetup_paths_sep"] = " and ",
        ["gsetup_paths_l"] = "Applied through ",
        ["gsetup_paths_r"] = ".",
        ["gsetup_stem_h"] = "Tips for ",
        ["check_consider"] = "•",
        ["check_info"] = "AccentSoftBrush",
        ["gsetup_langle_l"] = "Launch options: ",
        ["gsetup_full_h"] = "Security the anti-cheat checks",
        ["gsetup_ac_note_l"] = "The anti-cheat (",
        ["gsetup_ac_note_r"] = ") expects these Windows security features:",
        ["gsetup_setup_r"] = "AccentButton",
        ["gsetup_setting_up"] = "Setting up…",
        ["gsetup_skip"] = "Skip",
        ["gsetup_skip_sub"] = "GhostButton",
        ["gsetup_iommu_on"] = "IOMMU (DMA protection) is on",
        ["gsetup_iommu_off"] = "IOMMU is off. ",
        ["gsetup_iommu_off_end"] = " may refuse to start; turn on VT-d or AMD-Vi in the BIOS.",
        ["gsetup_mem_int"] = "Memory Integrity is on",
        ["gsetup_mem_off"] = "Memory Integrity is off. ",
        ["gsetup_mem_off_end"] = " may ask you to turn it on.",
        ["gsetup_mi_on"] = "Memory Integrity is on",
        ["gsetup_mi_off"] = "Memory Integrity is off. ",
        ["gsetup_mi_off_end"] = " recommends turning it on.",
        ["gsetup_check_fail"] = "Could not read the security status: ",
        ["gsetup_apply_label"] = "Applying the full set",
        ["gsetup_setup_undo_l"] = "Set up for ",
        ["gsetup_boost_l"] = "Boosting ",
        ["gsetup_toast"] = " is set up",
        ["gsetup_waiting"] = ". The profile applies when you start it.",
        ["gsetup_problem"] = "Setting up ",
        ["gsetup_problem_end"] = " failed: ",
    };
}
