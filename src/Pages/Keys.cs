namespace Rendara.Pages;

/// <summary>Keys, ids, formats, colours and glyphs of the Home page.</summary>
public static class Keys
{
    // page keys (each equals the Key of the page it opens)
    public const string HomeKey = "home";
    public const string TweaksPage = "optimize";
    public const string SystemPage = "cleanup";
    /// <summary>
    /// Same value as MemoryPage.Key, so the Home link and the page key cannot drift apart.
    /// </summary>
    public const string MemoryPage = Rendara.Lang.Sx.Ux.Memory;
    public const string GpuPage = "gaming";
    /// <summary>
    /// Taken from a shared constant rather than a literal; it must still equal the Key of the page
    /// it opens.
    /// </summary>
    public const string BenchPage = Rendara.Loc.Strings.PgFpsK;
    public const string HardwarePage = "hardware";

    // tweak ids of the engine catalog
    public const string UltimateId = "power_ultimate";
    public const string DvrId = "game_dvr_off";
    public const string MemoryListsId = "standby_trim";

    // fields of the engine's hardware, health and catalog replies
    public const string FansKey = "fans";
    public const string StateKey = "state";
    public const string MessageKey = "message";
    public const string TempsKey = "temps";
    public const string ValueKey = "value";
    public const string LabelKey = "label";
    public const string BiosKey = "mb";
    public const string AgeMonthsKey = "biosAgeYears";
    public const string BiosVendorKey = "mfr";
    public const string BiosVersionKey = "product";
    public const string GpuKey = "gpu";
    public const string ReleaseKey = "driverDate";
    public const string HealthKey = "batteryHealth";
    public const string CapacityKey = "batteryHealth";
    public const string CleanKey = "clean";
    public const string Auto = "unknown";

    // check kinds (Warn is also the engine's fans.state for a warning)
    public const string Ok = "ok";
    public const string Info = "info";
    public const string Tip = "tip";
    public const string Warn = "warn";

    // media commands (Media.Command)
    public const string MediaPrev = "prev";
    public const string MediaPlayPause = "playpause";
    public const string TrackNext = "next";

    // registry
    public const string CurrentVersionKey = WindowsTweaks.CurrentVersionKey;
    public const string BuildSubkey = "DisplayVersion";

    // App.xaml resources: brushes, fonts, styles; Ui.Btn kinds; Ui.Card variants
    public const string AccentBrush = "AccentBrush";
    /// <summary>
    /// Resource keys must match the x:Key names in App.xaml; several names here share one resource.
    /// </summary>
    public const string AccentRes = "Accent";
    public const string AccentMintRes = "Accent";
    public const string ProgressRes = "Accent";
    public const string CardBgRes = "CardBg";
    public const string NumFont = "Mono";
    public const string MonoFont = "MonoFont";
    public const string TileBtn = "IconButton";
    public const string SoftBtn = "SoftButton";
    public const string AccentBtn = "AccentButton";
    public const string GhostBtn = "GhostButton";
    public const string SmallBtn = "GhostButton";
    public const string StatCard = "stat";
    public const string RingCard = "ring";

    // grid widths (Ui.Cols)
    public const string AutoW = "Auto";
    public const string StarW = "*";

    // colours (Ui.B)
    public const string OkBrush = "#34D399";
    public const string DangerRes = "#F87171";
    public const string AmberRes = "#FBBF24";
    public const string MutedRes = "#908BA4";
    public const string FaintRes = "#6E6887";
    public const string LyricsRes = "#D8D4E8";
    public const string PanelBgRes = "#2A2440";
    public const string WhiteBrush = "#FFFFFF";
    public const string AccentFgWhite = "#FFFFFF";
    /// <summary>
    /// Eight hex digits are #AARRGGBB: E6 is 230 of 255, so this is white at about 90% opacity.
    /// </summary>
    public const string WhiteMedH = "#E6FFFFFF";
    public const string PurpleBgH = "#2A2140";
    public const string SoftFillH = "#1A1622";
    public const string SoftFill2H = "#1F1A28";
    public const string SoftLineH = "#332D42";
    public const string LineH = "#26212F";
    public const string FoilBrush = "#26212F";
    public const string OkLineH = "#2E7D5B";
    public const string BadLineH = "#7D2E3A";
    public const string MutedH = "#8A86A0";
    public const string TextH = "#D8D4E8";

    // glyphs (Segoe Fluent Icons) and symbols
    public const string TweaksG = "\uE713";
    public const string BroomG = "\uE74D";
    public const string MagicW = "\uE945";
    public const string GamepadG = "\uE7FC";
    public const string TargetG = "\uE7FC";
    public const string HistoryG = "\uE81C";
    public const string UndoG = "\uE7A7";
    public const string UpG = "\uE74A";
    public const string DownG = "\uE74B";
    public const string MusicFillG = "\uEC4F";
    public const string MusicNote = "♪";

    // text pieces and formats
    public const string Empty = "";
    public const string Dash = "—";
    public const string NoData = "—";
    public const string Slash = "/";
    public const string Plus = "+";
    public const string Arrow = " → ";
    public const string RightAngle = "%";
    public const string CloseParen = ")";
    /// <summary>
    /// Ends in a separator, so the next reading can be appended directly.
    /// </summary>
    public const string TempC = " °C · ";
    public const string Mhz = " MHz";
    public const string GbUnit = " GB";
    public const string MbUnit = " MB";
    public const string AfterLabel = Rendara.Loc.Strings.LabelAfter;
    public const string ZeroTime = "0:00";
    public const string TimeSep = ":";
    /// <summary>
    /// .NET custom format with one decimal place: 15.96 gives "16.0".
    /// </summary>
    public const string GbF = "0.0";
    /// <summary>
    /// Rounds to a whole number: 15.6 gives "16".
    /// </summary>
    public const string GbNum = "0";
    /// <summary>
    /// Pads to two digits, so 5 seconds shows as "05", as in 3:05.
    /// </summary>
    public const string TimePad = "00";
    /// <summary>
    /// Thousands separators with no decimals; the separator follows the current culture, e.g.
    /// 1234567 gives "1,234,567" in en-US.
    /// </summary>
    public const string N0 = "N0";
}
