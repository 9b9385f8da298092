namespace Rendara.Core;

using System.Collections.Concurrent;
using System.Diagnostics;

/// <summary>
/// Finds out WHY a game stuttered: FPS frame-time spike + what CPU/memory
/// was doing at that instant. A background thread samples processes and
/// load 4×/s and keeps the last 15 s, so a spike can be compared with the
/// load right around it and with a baseline from 10 to 1 s before.
/// Past events are kept in an in-memory list for a report.
/// </summary>
public sealed class StutterDetective
{
    // Own background sampling thread.
    private Thread? _thread;
    private volatile bool _stop;
    private DateTime _prev = DateTime.MinValue;
    private Pdh? _pdh;

    // Rolling history of per-process CPU% / system load, sampled 4×/s.
    private readonly List<Snap> _hist = [];
    /// <summary>
    /// Guards _hist, Suspects, Factors, Events, Count, Worst and GameName between the sampler
    /// thread and UI readers.
    /// </summary>
    private readonly object _lock = new();

    public DateTime StartedAt;
    public int Count;
    public double Worst;

    public readonly Dictionary<string, StutterSuspect> Suspects = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, int> Factors = [];
    public readonly List<StutterEvent> Events = [];
    public string GameName = Strings.S.None;

    /// <summary>
    /// Stop clears _thread, so this turns false immediately even while the old loop is still
    /// sleeping.
    /// </summary>
    public bool Active => _thread != null && !_stop;

    /// <summary>
    /// Raised on the sampler thread.
    /// </summary>
    public event Action? Changed;

    public void Start(FpsMonitor fps)
    {
        if (Active) return;
        _stop = false;
        StartedAt = DateTime.Now;
        Reset();
        // Stop must be given the same FpsMonitor, or this handler stays attached.
        fps.Stutter += Enqueue;
        _thread = new Thread(Sample) { IsBackground = true, Name = Strings.S.DetectiveThread };
        _thread.Start();
    }

    public void Stop(FpsMonitor fps)
    {
        _stop = true;
        fps.Stutter -= Enqueue;
        _thread = null;
    }

    public void Reset()
    {
        lock (_lock) { Count = 0; Worst = 0; Suspects.Clear(); Factors.Clear(); Events.Clear(); StartedAt = DateTime.Now; }
    }

    /// <summary>
    /// Runs on the FpsMonitor's thread; hands the spike off to the
    /// sampler thread.
    /// </summary>
    private void Enqueue(int pid, double ms, DateTime stamp) { if (Active) _queue.Enqueue((pid, ms, stamp)); }

    // FpsMonitor reported spikes waiting to be correlated with samples
    private readonly ConcurrentQueue<(int Pid, double Ms, DateTime Stamp)> _queue = new();

    private Dictionary<int, long> _cpu = [];

    // Processes that basically always stutter alongside a real cause —
    // counting them as culprits would invent answers
    private static readonly HashSet<string> Ignore = new(StringComparer.OrdinalIgnoreCase)
    { "dwm", "rendara", "explorer", "searchhost", "textinputhost", Strings.S.IgnoredProc };

    private void Sample()
    {
        try
        {
            _pdh = new Pdh();
            _pdh.Add(@"\Processor Information(_Total)\% Processor Performance");
            _pdh.Add(@"\Processor(_Total)\% Interrupt Time"); _pdh.Add(@"\Processor(_Total)\% DPC Time");
            _pdh.Collect();
        }
        catch (Exception ex) { Log.Write(Strings.S.DetectiveSampleBroke + ex.Message); }

        int cores = Environment.ProcessorCount;
        // The loop also exits when _thread no longer points at it. A quick Stop then Start
        // therefore leaves only the new sampler running.
        while (!_stop && _thread == Thread.CurrentThread)
        {
            Thread.Sleep(250);
            try
            {
                var now = DateTime.Now;
                var procs = ProcSnap.Take();
                double dt = (now - _prev).TotalSeconds;
                _prev = now;

                var load = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                var newCpu = new Dictionary<int, long>();
                foreach (var p in procs)
                {
                    newCpu[p.Pid] = p.CpuTicks;
                    // The first pass (_prev is MinValue) and gaps of 3 s or more give no load. A
                    // new pid needs a second sample before it counts.
                    if (dt <= 0 || dt >= 3) continue;
                    if (!_cpu.TryGetValue(p.Pid, out long old)) continue;
                    // For example, 2,500,000 ticks over 0.25 s on 4 cores = 0.25 s / 0.25 s / 4 ×
                    // 100 = 25%.
                    double pct = Math.Max(0, (p.CpuTicks - old) / 1e7 / dt / cores * 100);
                    load.TryGetValue(p.Name, out double cur);
                    load[p.Name] = cur + pct; // merge same-named processes
                }
                _cpu = newCpu;
                _pdh?.Collect();

                var m = Native.Memory();
                var s = new Snap
                {
                    At = now,
                    Load = load,
                    BusyPct = _pdh?.Get(@"\Processor Information(_Total)\% Processor Performance") ?? double.NaN,
                    IntrPct = _pdh?.Get(@"\Processor(_Total)\% Interrupt Time") + _pdh?.Get(@"\Processor(_Total)\% DPC Time") ?? double.NaN,
                    FreeRamPct = m.ullAvailPhys * 100.0 / m.ullTotalPhys
                };
                lock (_lock)
                {
                    _hist.Add(s);
                    while (_hist.Count > 0 && (now - _hist[0].At).TotalSeconds > 15) _hist.RemoveAt(0);
                }
                // a spike is analysed once the history also covers the moment after it
                while (_queue.TryPeek(out var oldest) && (now - oldest.Stamp).TotalMilliseconds > 400)
                {
                    _queue.TryDequeue(out var stutter);
                    Analyze(stutter.Pid, stutter.Ms, stutter.Stamp);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Strings.S.DetectiveSampleBroke + ex.Message);
            }
        }
    }

    /// <summary>Pair a frame-time spike with the load around it.</summary>
    private void Analyze(int pid, double ms, DateTime t)
    {
        string game = Strings.S.None;
        try
        {
            // If the process has already exited, the game stays Strings.S.None and no load is
            // excluded as "the game".
            game = Process.GetProcessById(pid).ProcessName;
        }
        catch { }

        var e = new StutterEvent { When = t, Ms = ms };
        lock (_lock)
        {
            // The spike window runs from 600 ms before to 350 ms after the spike. The baseline
            // runs from 10 s to 1 s before, so the spike does not raise its own baseline.
            var during = _hist.Where(s => s.At >= t.AddMilliseconds(-600) && s.At <= t.AddMilliseconds(350)).ToList();
            var before = _hist.Where(s => s.At >= t.AddSeconds(-10) && s.At < t.AddSeconds(-1)).ToList();
            // A spike dropped here is not counted anywhere.
            if (during.Count == 0) return; // spike too old for the history ring

            var peak = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            foreach (var s in during)
                foreach (var kv in s.Load)
                {
                    peak.TryGetValue(kv.Key, out double v);
                    if (kv.Value > v) peak[kv.Key] = kv.Value;
                }

            // A culprit is a process whose load jumped well above its own
            // recent baseline — the game's load does not count as a cause
            foreach (var kv in peak)
            {
                if (Ignore.Contains(kv.Key) || kv.Key.Equals(game, StringComparison.OrdinalIgnoreCase)) continue;
                // Baseline samples where the process is absent count as 0 load.
                double baseline = before.Count > 0 ? before.Average(s => s.Load.TryGetValue(kv.Key, out var v) ? v : 0) : 0;
                double jump = kv.Value - baseline;
                // A process counts when it rose by 4 points or more, or when it at least doubled
                // (against a floor of 0.5) and rose by 2 or more. Baseline 1 with peak 3.5 counts
                // (jump 2.5, 3.5 ≥ 2). Baseline 0 with peak 1.5 does not (jump < 2).
                if (jump < 4 && (kv.Value < 2 * Math.Max(baseline, 0.5) || jump < 2)) continue;
                e.Causes.Add(kv.Key);

                if (!Suspects.TryGetValue(kv.Key, out var suspect)) Suspects[kv.Key] = suspect = new StutterSuspect { Name = kv.Key };
                suspect.Count++;
                suspect.JumpSum += jump;
            }

            // The game's own load jumping against its baseline
            if (game.Length > 0 && peak.TryGetValue(game, out double gameLoad))
            {
                double gameBaseline = before.Count > 0 ? before.Average(s => s.Load.TryGetValue(game, out var v) ? v : 0) : 0;
                // The game's own load must rise at least 8 points above its baseline to count as a
                // factor.
                if (gameLoad - gameBaseline >= 8)
                    Factor(Strings.S.FactorGameLoad, e); // the game itself peaked
            }

            double maxCpu = during.Max(s => s.BusyPct);
            // Performance is % of base clock. Staying under 85% during a spike is read as a power
            // or clock limit. A NaN result adds none of these factors, because comparisons with
            // NaN are false.
            if (maxCpu < 85) Factor(Strings.S.FactorPowerLimit, e);
            double maxIntr = during.Max(s => s.IntrPct);
            if (maxIntr > 3) Factor(Strings.S.FactorDriverDpc, e);
            double minFree = during.Min(s => s.FreeRamPct);
            if (minFree < 8) Factor(Strings.S.FactorNoMemory, e);
            // Causes already holds any factors added above. So Unexplained is added only when no
            // process and no other factor matched.
            if (e.Causes.Count == 0) Factor(Strings.S.FactorUnexplained, e);

            Count++;
            if (ms > Worst) Worst = ms;
            GameName = game;
            Events.Insert(0, e);
            // Newest first, capped at 60.
            if (Events.Count > 60) Events.RemoveAt(Events.Count - 1);
        }

        Changed?.Invoke();
    }

    /// <summary>
    /// Called only from Analyze while _lock is held.
    /// </summary>
    private void Factor(string name, StutterEvent e)
    {
        Factors.TryGetValue(name, out int n);
        Factors[name] = n + 1;
        e.Causes.Add(name);
    }

    /// <summary>The worst observed culprit processes, worst first.</summary>
    public List<StutterSuspect> TopSuspects()
    {
        lock (_lock)
            return [.. Suspects.Values.OrderByDescending(s => s.Count).ThenByDescending(s => s.AvgJump).Take(8)];
    }

    public List<KeyValuePair<string, int>> TopFactors() { lock (_lock) return [.. Factors.OrderByDescending(k => k.Value)]; }

    public List<StutterEvent> RecentEvents() { lock (_lock) return [.. Events.Take(20)]; }

    /// <summary>What a known suspect process usually means.</summary>
    public static string Advice(string name)
    {
        // Matching is on the lowercased name, so the Strings.S process names must be lowercase to
        // ever match.
        string n = name.ToLowerInvariant();
        return n switch
        {
            "discord" => Strings.S.AdviceElectron,

            "firefox" or "chrome" or "msedge" or "brave" => Strings.S.AdviceBrowser,
            _ when n == Strings.S.ProcBrowser => Strings.S.AdviceBrowser,

            "onedrive" => Strings.S.AdviceSync,

            "mpdefendercoreservice" => Strings.S.AdviceDefender,
            _ when n == Strings.S.ProcDefender => Strings.S.AdviceDefender,

            _ when n == Strings.S.ProcIndexer1 || n == Strings.S.ProcIndexer2 => Strings.S.AdviceIndexer,

            "tiworker" => Strings.S.AdviceUpdater,
            _ when n == Strings.S.ProcUpdater1 || n == Strings.S.ProcUpdater2
                || n == Strings.S.ProcUpdater3 || n == Strings.S.ProcUpdater4 => Strings.S.AdviceUpdater,

            _ when n == Strings.S.ProcHelperTool1 || n == Strings.S.ProcHelperTool2
                || n == Strings.S.ProcHelperTool3 => Strings.S.AdviceHelperTool,

            "asyncoa" => Strings.S.AdviceVendor,

            _ when n == Strings.S.ProcLauncher1 || n == Strings.S.ProcLauncher2 => Strings.S.AdviceLauncher,

            "lcd" => Strings.S.AdviceLcd,

            "nvidiawebdialog" or "googlecrashhandler64" => Strings.S.AdviceBgWorker,
            _ when n == Strings.S.ProcBgWorker1 || n == Strings.S.ProcBgWorker2
                || n == Strings.S.ProcBgWorker3 || n == Strings.S.ProcBgWorker4 => Strings.S.AdviceBgWorker,

            _ when n == Strings.S.ProcOverlay => Strings.S.AdviceOverlay,
            _ when n == Strings.S.ProcStore => Strings.S.AdviceStore,
            _ when n == Strings.S.ProcMedia => Strings.S.AdviceMedia,
            _ when n == Strings.S.ProcGameClient => Strings.S.AdviceGameClient,

            _ => Strings.S.AdviceGeneric
        };
    }

    private class Snap
    {
        public DateTime At;
        public Dictionary<string, double> Load = null!;
        public double BusyPct;
        public double IntrPct;
        public double FreeRamPct;
    }
}

public sealed class StutterEvent
{
    public DateTime When;
    public double Ms;
    public List<string> Causes = [];
}

/// <summary>One process the detective suspects causes stutters.</summary>
public sealed class StutterSuspect
{
    public string Name;
    public int Count;
    public double JumpSum;
    /// <summary>Average extra CPU percentage points at stutter time.</summary>
    public double AvgJump => Count > 0 ? JumpSum / Count : 0;
}
