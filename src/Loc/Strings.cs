namespace Rendara.Loc;

/// <summary>Texts, formats and keys of the FPS page.</summary>
public static class Strings
{
    // page
    public const string PgFpsK = "fps";
    public const string PgFpsT = "Performance";
    public const string PgFpsS = "Live FPS, frame times, in-game overlay and before/after benchmark";
    public const string PgFpsI = "\uEC4A";

    // bench modes (Blank = a plain run) and the labels stored with each result
    public const string Blank = "";
    /// <summary>
    /// Mode keys are lower case and the stored labels are capitalised, so an ordinal comparison of
    /// a mode with a label never matches.
    /// </summary>
    public const string BenchProofBefore = "before";
    public const string BenchProofAfter = "after";
    public const string LabelBefore = "Before";
    public const string LabelAfter = "After";

    // resources, button kinds, colours (Ui.B) and grid widths
    public const string FontMono = "Mono";
    public const string ResAccent = "Accent";
    /// <summary>
    /// The resource key is "HeroBg", which does not match the constant's name.
    /// </summary>
    public const string ResCardAlt = "HeroBg";
    public const string ResText = "Text";
    public const string BtnAccent = "AccentButton";
    public const string BtnNormal = "SoftButton";
    public const string BtnGhost = "GhostButton";
    public const string CBad = "#F87171";
    public const string CGood = "#34D399";
    public const string CWarn = "#FBBF24";
    /// <summary>
    /// Unlike the hex colours around it, this is a resource key, the same value as ResAccent.
    /// </summary>
    public const string CAccent = "Accent";
    public const string CMuted = "#908BA4";
    public const string CBorder = "#332D42";
    public const string CDim = "#6E6887";
    public const string ColStar = "*";
    public const string ColAuto = "Auto";
    /// <summary>
    /// Widths use grid-length text: "*", "Auto" or a plain number.
    /// </summary>
    public const string ColDate = "120";
    public const string ColNum = "80";

    // formats and small pieces
    public const string Fx1 = "0.0";
    public const string Fx2 = "0.00";
    public const string FmtCount = "N0";
    /// <summary>
    /// Both date formats are 24-hour with no year, so 14:07 on 5 March prints "5 Mar 14:07". Month
    /// names follow the current culture unless a culture is passed.
    /// </summary>
    public const string ProofDateFmt = "d MMM HH:mm";
    public const string HistDateFmt = "d MMM HH:mm";
    public const string DashDash = "--";
    public const string Pct = "%";
    public const string Plus = "+";
    public const string DotSep = " · ";
    public const string CommaSp = ", ";
    public const string UnitMs = " ms";
    public const string CloseParen = ")";
    public const string ArrowUp = "▲ ";
    public const string ArrowDown = "▼ ";
    /// <summary>
    /// This opens a suffix that CloseParen ends, for example " (was 120)".
    /// </summary>
    public const string VsPrefix = " (was ";

    // live FPS
    public const string FpsNoGame = "No game detected. Start a game to see its FPS.";
    public const string FpsHeadline = "Live FPS";
    public const string FpsAvg = "Average";
    public const string FpsLow1Label = "1% low";
    public const string FpsLow01 = "0.1% low";
    public const string FtTitle = "Frame time";
    /// <summary>
    /// The frame count lives only in this text, so it must be changed by hand whenever the graph
    /// length changes.
    /// </summary>
    public const string FpsGraphEmpty = "Frame times of the last 240 frames appear here.";
    public const string FpsPid = " · PID ";
    public const string FpsGraph = "Frame times (ms). Worst: ";
    public const string FpsWorst = " ms";
    public const string ErrPrefix = "FPS monitor: ";
    public const string FpsSafePrefix = "Paused while ";
    public const string FpsSafeSuffix = " runs (anti-cheat safe mode).";

    // overlay
    public const string OvSectionSetup = "In-game overlay";
    public const string OvTitle = "FPS overlay";
    public const string OvDesc = "Shows FPS, frame time and load on top of your game.";
    public const string OvCorner = "corner";
    public const string OvPosTR = "Top right";
    public const string OvPosTL = "Top left";
    public const string OvPosBR = "Bottom right";
    public const string OvPosBL = "Bottom left";
    public const string FpsLabelFps = "FPS";
    public const string FpsLow1 = "1% / 0.1% lows";
    public const string OvGraph = "Frame-time graph";
    public const string LblCpu = "CPU";
    public const string LblGpu = "GPU";
    public const string LblTemps = "Temperatures";
    public const string Ram = "RAM";
    public const string OvVram = "VRAM";
    public const string OvHoriz = "Horizontal layout";
    public const string OvPosition = "Position";
    public const string OvWhat = "Show";
    public const string OvSize = "Size";
    public const string OvOpacity = "Opacity";

    // benchmark
    public const string BenchSection = "Benchmark";
    public const string BenchHint = "Press Start, then switch to your game.";
    public const string BenchStart = "Start";
    public const string BenchStop = "Stop";
    public const string BenchDuration = "duration";
    public const string BenchDur30 = "30 s";
    public const string BenchDur60 = "60 s";
    public const string BenchDur120 = "2 min";
    public const string BenchMeasure = "Measure";
    public const string BenchCaptureNow = "Capture before";
    public const string BenchTryTweak = "Measure after";
    public const string BenchWaiting = "Waiting for a game in front…";
    /// <summary>
    /// Joined with the tail, a count of 42 reads "Measuring 42 s left".
    /// </summary>
    public const string BenchTesting = "Measuring ";
    public const string BenchSecondsTail = " s left";
    public const string BenchNeedBefore = "Capture a before run first.";
    public const string BenchCancelled = "Cancelled.";
    public const string BenchStarting = "Measuring for ";
    public const string BenchStartingTail = " s once a game is in front.";
    public const string BenchLaunchHint = "Switch to your game now.";
    public const string BenchNoData = "Too few frames were captured.";
    public const string BenchDoneHead = "Done: ";
    /// <summary>
    /// This starts with ". " so it can follow the result text directly, and BenchSuspectTail closes
    /// it.
    /// </summary>
    public const string BenchSuspect = ". Check this result: ";
    public const string BenchTooFew = "fewer frames than expected";
    public const string BenchStutter = "heavy stutter";
    /// <summary>
    /// The 300-frame threshold appears only in this text.
    /// </summary>
    public const string BenchShort = "under 300 frames";
    public const string BenchSuspectTail = ".";
    public const string BenchFramesTail = " frames";
    public const string BenchMax = "Max";

    // before/after proof
    public const string ProofTitle = "Before / after proof";
    public const string ProofSavedToast = "Before saved. Apply a tweak, then measure after.";
    public const string ProofDoneToast = "Before/after result is ready.";
    public const string ProofNone = "No before run yet.";
    public const string ProofSaved = "Before: ";
    public const string ProofAvgTail = " FPS avg (";
    public const string ProofTail = ")";
    public const string ProofAvgDelta = "% average FPS";
    public const string ProofLowDelta = "% 1% lows · ";

    // history
    public const string BenchHistory = "History";
    public const string BenchClear = "Clear";
    public const string BenchClearTitle = "Clear history";
    public const string BenchClearAsk = "Delete all saved benchmark results?";
    public const string BenchNoHistory = "No benchmark runs yet.";
    public const string HistDate = "Date";
    public const string HistGame = "Game";
    public const string HistAvg = "Avg";
    public const string HistLabel = "Run";
}
