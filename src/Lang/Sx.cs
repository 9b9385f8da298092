namespace Rendara.Lang;

/// <summary>Texts, keys and engine ids of the Memory page (its colours are in Rendara.T).</summary>
public static class Sx
{
    /// <summary>UI text and button kinds.</summary>
    public static class O
    {
        public const string PageMemory = "Memory";
        public const string PageMemorySub = "RAM use, standby cache, handle leaks and auto purge";
        public const string MemUsed = "Used";
        public const string MemCached = "Standby";
        public const string MemFree = "Free";
        public const string MemHandles = "Handles";
        public const string MemLeakIdle = "No handle leaks detected";
        public const string BtnStandby = "Free standby memory";
        /// <summary>
        /// BtnStandbySub, BtnGameBoostSub and BtnCloseProcT hold button kinds, not display text.
        /// They must keep their exact spelling.
        /// </summary>
        public const string BtnStandbySub = "AccentButton";
        public const string BtnGameBoost = "Game boost";
        public const string BtnGameBoostSub = "GhostButton";
        public const string MemAutoPurge = "Auto purge standby list";
        public const string MemAutoPurgeSub = "Trims the standby list in the background once it grows past the threshold";
        public const string MemAutoPurgeHint = "Only the standby list is trimmed; programs keep their memory.";
        public const string InfoAuto = "auto";
        public const string MemTopProcs = "Top processes";
        public const string UnitGB = " GB";
        public const string MemHwFeatures = "Memory features";
        public const string MemPurgeStarted = "Turning on auto purge";
        public const string MemPurgeStopped = "Turning off auto purge";
        public const string BtnCloseProc = "End";
        public const string BtnCloseProcT = "GhostButton";
        public const string PidPrefix = "PID ";
        public const string Bullet = " · ";
        public const string ThreadsSuffix = " threads";
        public const string CfmKillProcessT = "End process";

        /// <summary>
        /// A null name interpolates as an empty string. For "app.exe" with PID 1234, this reads
        /// "End app.exe (PID 1234)? Unsaved work in it will be lost."
        /// </summary>
        public static string CfmKillProcess(string name, int pid) => $"End {name} (PID {pid})? Unsaved work in it will be lost.";
        /// <summary>
        /// Concatenating a null message leaves only the prefix text.
        /// </summary>
        public static string ToastErrSimple(string message) => "Could not end the process: " + message;
        public static string ToastStopped(string name) => name + " ended";
    }

    /// <summary>Engine scripts.</summary>
    public static class S
    {
        public static class Memory
        {
            public const string QueryAutoPurge = "mem_autopurge";
            public const string ActEnablePurge = "mem_autopurge_on";
            public const string ActDisablePurge = "mem_autopurge_off";
        }
    }

    /// <summary>Page key and process-list sort keys (also the tab labels).</summary>
    public static class Ux
    {
        /// <summary>
        /// The page key is lower-case "memory". It is distinct from the sort key "Memory" below.
        /// </summary>
        public const string Memory = "memory";
        /// <summary>
        /// These values are both sort keys and tab labels. Renaming a label also changes the key it
        /// sorts by.
        /// </summary>
        public const string ByMemory = "Memory";
        public const string ByHandles = "Handles";
        public const string ByCpu = "CPU";
    }

    /// <summary>Fields of the auto purge reply.</summary>
    public static class JK
    {
        public const string Enabled = "enabled";
        public const string Hardware = "hardware";
    }

    public static class KIcon
    {
        /// <summary>
        /// A single Private Use Area character. It only renders with a font that defines that code
        /// point.
        /// </summary>
        public const string Memory = "\uE950";
    }
}
