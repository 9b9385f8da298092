namespace Rendara;

/// <summary>Fixed texts, process names and resource keys of the core services and controls.</summary>
public static partial class Strings
{
    public static class S
    {
        public const string None = "";

        // resource keys and fonts (App.xaml)
        public const string Accent = "AccentBrush";
        /// <summary>
        /// This is a resource key looked up in App.xaml, not a colour value.
        /// </summary>
        public const string Cpu = "CpuBrush";
        /// <summary>
        /// This is a font family name, not a resource key.
        /// </summary>
        public const string FontUi = "Segoe UI";

        // stutter detective
        public const string DetectiveThread = "RendaraStutter";
        /// <summary>
        /// Idle is the name Windows gives the System Idle Process. Its CPU time is idle time, not
        /// load.
        /// </summary>
        public const string IgnoredProc = "Idle";
        /// <summary>
        /// The failure message is appended to this prefix.
        /// </summary>
        public const string DetectiveSampleBroke = "stutter sampler: ";
        public const string FactorGameLoad = "Game CPU spike";
        public const string FactorPowerLimit = "CPU clock drop (power/thermal limit)";
        public const string FactorNoMemory = "Low free RAM";
        public const string FactorDriverDpc = "Driver interrupts / DPC";
        public const string FactorUnexplained = "No clear cause";

        // suspect process names: lower case, without ".exe"
        public const string ProcBrowser = "opera";
        public const string ProcDefender = "msmpeng";
        public const string ProcIndexer1 = "searchindexer";
        public const string ProcIndexer2 = "searchprotocolhost";
        public const string ProcUpdater1 = "wuauclt";
        public const string ProcUpdater2 = "mousocoreworker";
        public const string ProcUpdater3 = "usoclient";
        public const string ProcUpdater4 = "trustedinstaller";
        public const string ProcHelperTool1 = "msiafterburner";
        public const string ProcHelperTool2 = "rtss";
        public const string ProcHelperTool3 = "hwinfo64";
        public const string ProcLauncher1 = "steamwebhelper";
        public const string ProcLauncher2 = "epicgameslauncher";
        public const string ProcBgWorker1 = "compattelrunner";
        public const string ProcBgWorker2 = "backgroundtaskhost";
        public const string ProcBgWorker3 = "runtimebroker";
        public const string ProcBgWorker4 = "wmiprvse";
        public const string ProcOverlay = "gamebar";
        /// <summary>
        /// Only ".exe" is dropped from a process name, so the other dots stay in the name.
        /// </summary>
        public const string ProcStore = "winstore.app";
        public const string ProcMedia = "spotify";
        public const string ProcGameClient = "battle.net";

        // advice per suspect
        public const string AdviceElectron = "Discord's hardware acceleration and overlay can spike CPU and GPU; turn them off.";
        public const string AdviceBrowser = "A browser tab (video, ads) woke up; close it while playing.";
        public const string AdviceSync = "OneDrive synced files; pause syncing while gaming.";
        public const string AdviceDefender = "Defender scanned; add the game folder as an exclusion or schedule scans.";
        public const string AdviceIndexer = "Windows Search was indexing; pause indexing or exclude the game drive.";
        public const string AdviceUpdater = "Windows Update was working; pause updates while you play.";
        public const string AdviceHelperTool = "A monitoring or overlay tool polled sensors; lower its polling rate.";
        public const string AdviceVendor = "Vendor utility; close it or stop it from starting with Windows.";
        public const string AdviceLauncher = "The launcher's web UI woke up; minimise it to the tray or close it.";
        public const string AdviceLcd = "LCD/RGB control software; close it while playing.";
        public const string AdviceBgWorker = "A background Windows task ran; usually harmless and rare.";
        public const string AdviceOverlay = "An overlay hooked the game; turn it off.";
        public const string AdviceStore = "Microsoft Store was updating apps; pause automatic updates.";
        public const string AdviceMedia = "The music app decoded or downloaded; lower its quality or play offline.";
        public const string AdviceGameClient = "The game client was downloading or patching; pause downloads.";
        /// <summary>
        /// This advice is worded so that it fits any process.
        /// </summary>
        public const string AdviceGeneric = "This process used CPU right when the game hitched; close it if you don't need it.";
    }
}
