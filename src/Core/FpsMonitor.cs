/*
 * Runs a PowerShell capture script, reads its per-frame CSV from standard output, and turns the
 * rows into live per-process frame statistics. A reader thread parses rows into per-process sample
 * lists, trims them to a 10 s window, and raises Stutter for the tracked process. A foreground
 * thread picks the process to show four times a second and publishes a fresh FpsData snapshot in
 * Latest. The same pick also starts and ends a timed benchmark. Both threads and the public calls
 * share the lists, the peak time and the benchmark fields under one lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Rendara.Core
{
    // Runs PresentMon in the background and aggregates its per-frame output per process.
    // Every 0.25 s the foreground process is checked: if it presents frames it is the target,
    // otherwise the process with the most frames in the last second is shown.
    public sealed class FpsMonitor
    {
        /// <summary>
        /// Guards Agg, Names, peak and the benchmark fields, which the reader thread, the
        /// foreground thread and the UI calls all touch.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// Per-pid samples; Names is filled in the same step, so any pid in Agg also has a name.
        /// </summary>
        private readonly Dictionary<int, Samples> Agg = new Dictionary<int, Samples>();
        private readonly Dictionary<int, string> Names = new Dictionary<int, string>();

        private Process presentMon;
        private Thread reader;
        private Thread fgWatcher;
        private volatile bool stopping;
        /// <summary>
        /// Largest capture time seen so far across all processes; the 1 s FPS window and the 10 s
        /// trim window are both measured back from it, not from the wall clock.
        /// </summary>
        private double peak;

        /// <summary>
        /// Rows for this process are dropped, so its own rendering is never measured.
        /// </summary>
        private readonly int selfPid = Environment.ProcessId;

        private bool benchOn;
        private int benchPid = -1;
        private DateTime benchEnd;
        private int benchSeconds = 60;
        private readonly List<double> benchSamples = new List<double>();

        public volatile FpsData Latest = new FpsData();
        public volatile int TargetPid = -1;            // the process whose stats we are tracking
        public string BenchApp = "";

        // Processes that present frames but are never the app being measured.
        public static readonly HashSet<string> Ignore = new HashSet<string>(
            new[]
            {
                // capture tool and system helpers
                "PresentMon", "PresentMon-2.4.1-x64", "PresentMon-1.10.0-x64",
                "audiodg", "sndvol", "SndVol", "svchost", "conhost", "dllhost",
                // input / RGB / peripherals
                "LGHUB", "lghub", "lghub_agent", "lghub_updater", "logioverlay", "LogiLed",
                "iCUE", "iCUEHUB", "iCUECommandService", "iCUEDevicesService",
                "ArmouryCrate", "ArmouryCrate.Service", "ArmouryCrate.UserSessionHelper", "AchPushNotifications",
                "RazerGameManager", "RzSDKService", "razer_chroma_svc_host", "Razer Synapse Service",
                "ROG Live Service", "LHwM.WinApi", "G HUB", "Discord"
            }, StringComparer.OrdinalIgnoreCase);

        public bool Running => presentMon != null && !stopping;
        public bool BenchRunning => benchOn;
        public bool BenchWaiting => benchOn && benchPid < 0;
        /// <summary>
        /// Before a process is locked, the countdown has not begun, so the full configured length
        /// is shown.
        /// </summary>
        public double BenchLeft => benchOn ? (benchPid >= 0 ? Math.Max(0, (benchEnd - DateTime.Now).TotalSeconds) : benchSeconds) : 0;

        // A stutter event: pid that stuttered, the frame time, timestamp.
        public event Action<int, double, DateTime> Stutter;

        public void Start(string exe)
        {
            // A second call while capturing does nothing; after a capture ended by itself, Running
            // is false, so a restart is allowed.
            if (Running) return;
            stopping = false;
            presentMon?.Dispose();                         // a capture that ended by itself
            // Capture times restart near zero with a new process, so old samples and the old peak
            // would break the 1 s and 10 s windows.
            lock (gate) { Agg.Clear(); Names.Clear(); peak = 0; }   // the new capture's time starts again
            try
            {
                var psi = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, @"WindowsPowerShell\v1.0\powershell.exe"), "-NoProfile -NonInteractive -ExecutionPolicy Bypass -File \"" + exe + "\"")
                {
                    UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
                    CreateNoWindow = true, WorkingDirectory = Path.GetDirectoryName(exe)
                };
                presentMon = Process.Start(psi);
                // Stderr is drained and discarded so a full error pipe cannot block the script.
                presentMon.ErrorDataReceived += (_, __) => { };
                presentMon.BeginErrorReadLine();
                // Each thread stores the process it was started for and exits once presentMon
                // points elsewhere, so threads from an earlier capture end after a restart.
                reader = new Thread(ReadLoop) { IsBackground = true, Name = "presentmon" };
                reader.Start();
                fgWatcher = new Thread(ForegroundLoop) { IsBackground = true, Name = "fgpid" };
                fgWatcher.Start();
            }
            catch (Exception e) { Latest = new FpsData { Error = "PresentMon start error: " + e.Message }; presentMon = null; }
        }

        public void Stop()
        {
            stopping = true;
            // Kill(true) also ends the process tree, so the capture tool started by the script
            // does not outlive PowerShell.
            try { if (presentMon != null && !presentMon.HasExited) presentMon.Kill(true); } catch { }
            presentMon?.Dispose();
            presentMon = null;
            lock (gate) { Agg.Clear(); Names.Clear(); }
            Latest = new FpsData { Running = false };
        }

        // Background loop: reads PresentMon's CSV output line by line and aggregates it per process.
        // Times holds the time column, Frames the frame times; Recent feeds the stutter median
        // of the target process.
        private void ReadLoop()
        {
            string line;
            int iPid = -1, iApp = -1, iMs = -1, iTime = -1;
            bool header = false;
            var inv = CultureInfo.InvariantCulture;
            var lastTrim = DateTime.Now;
            // The loop runs only while this is still the current capture; a Stop or restart swaps
            // presentMon and ends it.
            var p = presentMon;
            try
            {
                while (!stopping && p == presentMon && p != null && (line = p.StandardOutput.ReadLine()) != null)
                {
                    if (!header)
                    {
                        // Lines before the CSV header row are skipped; the header fixes the column
                        // indexes, and only the Application column may be missing.
                        if (line.StartsWith("Application,"))
                        {
                            var cols = line.Split(',');
                            for (int i = 0; i < cols.Length; i++)
                                if (cols[i] == "Application") iApp = i;
                                else if (cols[i] == "ProcessID") iPid = i;
                                else if (cols[i] == "msBetweenPresents") iMs = i;
                                else if (cols[i] == "TimeInSeconds") iTime = i;
                            header = iPid >= 0 && iMs >= 0 && iTime >= 0;
                        }
                        continue;
                    }
                    var f = line.Split(',');
                    // Short rows are skipped. An unparsable time leaves time at 0, so the frame
                    // still counts but falls out at the next trim.
                    if (f.Length <= Math.Max(iMs, iTime)) continue;
                    if (!int.TryParse(f[iPid], out int pid) || pid == selfPid) continue;
                    if (!double.TryParse(f[iMs], NumberStyles.Float, inv, out double ms)) continue;
                    double.TryParse(f[iTime], NumberStyles.Float, inv, out double time);
                    bool spike = false;
                    lock (gate)
                    {
                        if (time > peak) peak = time;
                        if (!Agg.TryGetValue(pid, out var a))
                        {
                            a = new Samples();
                            Agg[pid] = a;
                            var nm = iApp >= 0 && iApp < f.Length ? f[iApp] : "";
                            if (nm.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) nm = nm.Substring(0, nm.Length - 4);
                            // When the name column is empty or reports a dwm process, the name is
                            // looked up from the live pid instead; a process that is gone gets a
                            // placeholder built from its pid.
                            if (nm.Length == 0 || nm.StartsWith("dwm"))
                            {
                                try { nm = Process.GetProcessById(pid).ProcessName; } catch { nm = "proces " + pid + " (skriven)"; }
                            }
                            Names[pid] = nm;
                        }
                        a.Times.Add(time);  a.Frames.Add(ms);
                        if (benchOn && pid == benchPid) benchSamples.Add(ms);
                        if (pid == TargetPid)                // stuttering detection for the target process
                        {
                            a.Recent.Add(ms);                // recent frame times
                            // Recent keeps the last 240 frame times of the target only, so a
                            // process becomes a stutter candidate only after it has been picked.
                            if (a.Recent.Count > 240) a.Recent.RemoveAt(0);
                            // Median: refreshed every 30 samples once there are at least 60.
                            if (++a.SinceMedian >= 30 && a.Recent.Count >= 60)
                            {
                                // Sorting a copy keeps Recent in arrival order. The middle element
                                // is taken, so with 240 samples this is index 120, the upper
                                // median.
                                var buf = a.Recent.ToArray(); Array.Sort(buf); a.Median = buf[buf.Length / 2]; a.SinceMedian = 0;
                            }
                            // Stutter = spike well above the median AND over the noise floor.
                            if (a.Median > 0 && ms > 18 && ms > a.Median * 2.5 && ms > a.Median + 8) spike = true;
                        }
                    }
                    // Raised outside the lock, so a handler that calls back into this class does
                    // not run while gate is held.
                    if (spike) Stutter?.Invoke(pid, ms, DateTime.Now);
                    // Trimming about every half second keeps the sample lists bounded without
                    // scanning them on every row.
                    if ((DateTime.Now - lastTrim).TotalMilliseconds > 500) { Trim(); lastTrim = DateTime.Now; }
                }
                if (!stopping && p == presentMon) { stopping = true; Latest = new FpsData { Error = "PresentMon stopped or was not found" }; }
            }
            catch (Exception e) { if (!stopping && p == presentMon) Latest = new FpsData { Error = e.Message }; }
        }

        // Removes samples more than 10 s behind the newest one and forgets processes
        // that have no samples left.
        private void Trim()
        {
            lock (gate)
            {
                // Example: peak 42.3 gives cutoff 32.3. Rows arrive in time order, so stale
                // samples sit at the front and a forward scan finds them all.
                var cutoff = peak - 10;
                List<int> dead = new List<int>();
                foreach (var kv in Agg)
                {
                    var a = kv.Value;
                    int drop = 0;
                    while (drop < a.Times.Count && a.Times[drop] < cutoff) drop++;
                    // Times and Frames are cut by the same count so their indexes stay paired.
                    if (drop > 0) { a.Times.RemoveRange(0, drop); a.Frames.RemoveRange(0, drop); }
                    if (a.Times.Count == 0) dead.Add(kv.Key);
                }
                foreach (var k in dead) Agg.Remove(k);
            }
        }

        /// <summary>
        /// Expects frame times sorted longest first and returns the FPS of the worst frac share.
        /// Example: 1000 frames at 0.01 average the 10 longest; at 25 ms that gives 40. Below 100
        /// frames, n is 1, so only the single longest frame is used.
        /// </summary>
        private static double Low(double[] s, double frac)
        {
            int n = Math.Max(1, (int)(s.Length * frac));
            double sum = 0; for (int i = 0; i < n && i < s.Length; i++) sum += s[i];
            // The 0.01 ms floor keeps the division finite when the frame times sum to zero.
            return 1000.0 / Math.Max(0.01, sum / n);
        }

        // Picks the target from the foreground process every 0.25 s.
        private void ForegroundLoop()
        {
            var p = presentMon;
            while (!stopping && p == presentMon)
            {
                Thread.Sleep(250);
                // Errors in one pick are swallowed so the loop keeps running; after Stop the
                // result is discarded so the Running=false snapshot is not overwritten.
                try { var d = Pick(Native.ForegroundPid()); if (!stopping) Latest = d; } catch { }
            }
        }

        // The foreground app has to really be an app: not our own process, not a system process
        // from the Windows folder, with a main window that covers most of the screen.
        // Results of the process check are cached per pid.
        private readonly Dictionary<int, bool> verified = new Dictionary<int, bool>();
        private bool IsRealApp(int pid)
        {
            // Pids 0 and 4 are the Windows idle and system processes.
            if (pid <= 4 || pid == selfPid) return false;
            if (!verified.TryGetValue(pid, out var ok))
            {
                ok = false;
                try
                {
                    using var p = Process.GetProcessById(pid);
                    var fn = p.MainModule?.FileName ?? "";
                    var sys = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                    ok = fn.Length > 0 && !fn.StartsWith(sys, StringComparison.OrdinalIgnoreCase) && p.MainWindowHandle != IntPtr.Zero;
                }
                catch { ok = false; }
                // Only the process check is cached. Window coverage is checked on every call,
                // because a cached app can leave fullscreen.
                verified[pid] = ok;
            }
            return ok && Native.ForegroundCoverage() >= 0.6;
        }

        private FpsData Pick(int fg)
        {
            lock (gate)
            {
                int best = -1;
                // 1. Foreground also presents frames: the chosen one.
                if (Agg.ContainsKey(fg) && !Ignore.Contains(Names[fg])) best = fg;
                // 2. Otherwise the process with the most frames in the last second.
                else
                {
                    int bestCount = 0;
                    foreach (var kv in Agg)
                    {
                        if (Ignore.Contains(Names[kv.Key])) continue;
                        int cnt = 0;
                        var times = kv.Value.Times;
                        // Counts backward from the newest sample while it lies within 1 s of peak,
                        // which gives that process's frames in the last second.
                        for (int i = times.Count - 1; i >= 0 && times[i] >= peak - 1; i--) cnt++;
                        if (cnt > bestCount) { bestCount = cnt; best = kv.Key; }
                    }
                }
                // 3. Benchmark: the first verified foreground candidate locks the test while it lasts.
                if (benchOn && benchPid < 0 && best == fg && best >= 0 && IsRealApp(best))
                {
                    benchPid = best;
                    BenchApp = Names[best];
                    // The countdown starts at the lock, replacing the end time set in StartBench.
                    benchEnd = DateTime.Now.AddSeconds(benchSeconds);
                    benchSamples.Clear();
                }
                // 4. Time is up: the benchmark is finished.
                if (benchOn && benchPid >= 0 && DateTime.Now >= benchEnd) Finish();
                // Setting TargetPid before the lists are read means the reader starts collecting
                // stutter data for a newly picked process right away.
                TargetPid = best;
                if (best < 0) return new FpsData { Running = true };
                var ag = Agg[best];
                int fps = 0;
                // Avg comes from the mean of all samples still in the 10 s window, while Fps
                // counts frames in the last second.
                for (int i = ag.Times.Count - 1; i >= 0 && ag.Times[i] >= peak - 1; i--) fps++;
                var frames = ag.Frames.ToArray();
                double fsum = 0; foreach (var f in frames) fsum += f;
                double avgFt = fsum / Math.Max(1, frames.Length);
                int hn = Math.Min(240, frames.Length);
                var hist = new double[hn];
                // The history is copied before sorting so it holds the last 240 frame times in
                // arrival order.
                Array.Copy(frames, frames.Length - hn, hist, 0, hn);
                // Sorting longest first gives Low the order it expects.
                Array.Sort(frames); Array.Reverse(frames);
                return new FpsData
                {
                    App = Names[best],
                    Pid = best,
                    Fps = fps,
                    Avg = Math.Round(1000.0 / Math.Max(0.01, avgFt)),
                    Low1 = Math.Round(Low(frames, 0.01)),
                    Low01 = Math.Round(Low(frames, 0.001)),
                    FrameMs = Math.Round(avgFt, 2),
                    Hist = hist,
                    Running = true
                };
            }
        }

        // ---------------- BENCHMARK ----------------
        public void StartBench(int seconds)
        {
            // The old result is cleared and BenchDone reset, so the UI only sees the outcome of
            // this run.
            lock (gate) { benchSamples.Clear(); benchPid = -1; benchOn = true; BenchDone = false; BenchResult = null; benchSeconds = seconds; benchEnd = DateTime.Now.AddSeconds(seconds); }
        }

        // Cancels the live test without reporting a result.
        public void CancelBench()
        {
            lock (gate)
            {
                benchOn = false; benchPid = -1;
            }
        }

        // Set from the monitoring thread, read from the UI.
        public volatile bool BenchDone;
        public double[] BenchResult;

        private void Finish()
        {
            benchOn = false;
            // Under 30 samples no statistics are made; BenchDone is still set, with a null result.
            if (benchSamples.Count < 30) { BenchResult = null; BenchDone = true; return; }
            var s = benchSamples.ToArray();
            double sum = 0; foreach (var m in s) sum += m;
            Array.Sort(s); Array.Reverse(s);
            // Fields in order: average FPS, 1% low, 0.1% low, FPS of the longest frame, FPS of the
            // shortest frame, and the sample count. The longest frame is first after the
            // descending sort.
            BenchResult = new[] { Math.Round(1000.0 / (sum / s.Length)), Math.Round(Low(s, 0.01)), Math.Round(Low(s, 0.001)), Math.Round(1000.0 / s[0]), Math.Round(1000.0 / Math.Max(0.01, s[s.Length - 1])), s.Length };
            BenchDone = true;
        }

        private class Samples
        {
            public double Median;
            public int SinceMedian;
            /// <summary>
            /// Times and Frames are parallel lists, one entry per row; Recent, Median and
            /// SinceMedian are used only while this pid is the target.
            /// </summary>
            public List<double> Times = new List<double>();
            public List<double> Frames = new List<double>();
            public List<double> Recent = new List<double>();
        }
    }
}
