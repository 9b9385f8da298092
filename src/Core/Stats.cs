/*
 * A background thread samples system telemetry about once a second and publishes each result
 * through the Latest field and the Updated event. Start launches the thread. Loop registers PDH
 * counters once, takes a GetSystemTimes baseline, then calls Sample each second until Stop sets
 * the flag. Sample merges GetSystemTimes, PDH, Nvml, memory and process readings, and keeps the
 * previous CPU times and per-process ticks so that usage comes from deltas between consecutive
 * samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Rendara.Core;

/// <summary>
/// Live system telemetry sampled once a second on a background thread:
/// CPU / RAM / GPU utilization, temperatures, frequencies, DPC, disk busy.
/// </summary>
public sealed class Stats
{
    /// <summary>
    /// Handlers run on the background sampling thread, not on the subscriber's thread.
    /// </summary>
    public event Action<StatsSnapshot>? Updated;
    /// <summary>
    /// Replaced by a fully built snapshot each tick; volatile so readers on other threads see the
    /// newest reference.
    /// </summary>
    public volatile StatsSnapshot Latest = new();

    private Thread? _thread;
    private volatile bool _stop;

    // CPU busy%, computed from consecutive GetSystemTimes calls
    private ulong _prevIdle, _prevKernel, _prevUser;

    // PDH collectors
    private Pdh? _pdh;
    /// <summary>
    /// Record which optional counters Add accepted, so Sample only reads those that exist; because
    /// &amp;&amp; short-circuits, the 3D-engine counter is never added while Nvml is available.
    /// </summary>
    private bool _hasGpu3d, _hasTemp, _hasCoreLoads, _hasParking;

    public void Start()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "RendaraStats", Priority = ThreadPriority.BelowNormal };
        _thread.Start();
    }

    /// <summary>
    /// Only raises the flag: the loop notices it after the current sleep and sample, and the thread
    /// is not joined.
    /// </summary>
    public void Stop() => _stop = true;

    private void Loop()
    {
        // PDH setup
        try
        {
            _pdh = new Pdh();
            _pdh.Add(@"\Processor(_Total)\% DPC Time", @"dpc_t");
            _pdh.Add(@"\PhysicalDisk(_Total)\% Idle Time", @"disk_idle");
            _pdh.Add(@"\Processor Information(_Total)\% Processor Utility", @"util");
            _hasGpu3d = !Nvml.Available && _pdh.Add(@"\GPU Engine(*engtype_3D)\Utilization Percentage", @"gpu3d");
            _hasTemp = _pdh.Add(@"\Thermal Zone Information(*)\Temperature", @"temp");
            _hasCoreLoads = _pdh.Add(@"\Processor Information(*)\% Processor Utility", @"cores");
            _hasParking = _pdh.Add(@"\Processor Information(*)\Parking Status", @"park");
            _pdh.Add(@"\Processor Information(_Total)\% Processor Performance", @"perf");
            // Priming collection, since PDH rate counters need two collections before they yield a
            // value.
            _pdh.Collect();
        }
        catch (Exception ex) { Log.Write("pdh init: " + ex.Message); }

        // CPU busy baseline
        Native.GetSystemTimes(out var i0, out var k0, out var u0);
        // Baseline so the first Sample measures CPU over its first second instead of since boot.
        _prevIdle = i0.Value; _prevKernel = k0.Value; _prevUser = u0.Value;

        int slow = 0;
        while (!_stop)
        {
            Thread.Sleep(1000);
            // A throwing Sample or handler is logged and the loop keeps going; if Sample throws,
            // Latest keeps the previous snapshot.
            try { Latest = Sample(slow++); Updated?.Invoke(Latest); }
            catch (Exception ex) { Log.Write("stats: " + ex.Message); }
        }
    }

    private Dictionary<int, long> _prevTicks = new();
    private DateTime _prevAt = DateTime.MinValue;

    private StatsSnapshot Sample(int tick)
    {
        var s = new StatsSnapshot { Stamp = DateTime.Now.Ticks };
        try { _pdh?.Collect(); } catch { }

        // ---- CPU ----
        Native.GetSystemTimes(out var idle, out var kernel, out var user);
        ulong dIdle = idle.Value - _prevIdle, dKer = kernel.Value - _prevKernel, dUsr = user.Value - _prevUser;
        _prevIdle = idle.Value; _prevKernel = kernel.Value; _prevUser = user.Value;
        // Example: kernel delta 6,000,000, user 2,000,000, idle 5,000,000 gives total 8,000,000
        // and busy 3,000,000, so 37.5%.
        double total = dKer + dUsr; // kernel includes idle
        s.Cpu = total > 0 ? Math.Max(0, Math.Min(100, (total - dIdle) * 100.0 / total)) : 0;
        // prefer the PDH reading when available
        double util = _pdh != null ? _pdh.Get(@"\Processor Information(_Total)\% Processor Utility") : double.NaN;
        // The PDH utility figure wins when present and is capped at 100.
        if (!double.IsNaN(util)) s.Cpu = Math.Min(100, util);

        // ---- RAM ----
        var m = Native.Memory();
        // Dividing by 2^30 turns bytes into GB; 17,179,869,184 total with 8,589,934,592 available
        // gives 16 GB total, 8 used, 50%.
        s.RamTotalGB = m.ullTotalPhys / 1_073_741_824.0;
        s.RamUsedGB = (m.ullTotalPhys - m.ullAvailPhys) / 1_073_741_824.0;
        s.RamPct = (s.RamUsedGB / s.RamTotalGB) * 100.0;
        s.CachedGB = Native.StandbyMB() / 1024.0;
        // Free memory is available minus the standby cache (MB divided by 1024 into GB), floored
        // at 0.
        s.FreeGB = Math.Max(0, (m.ullAvailPhys / 1_073_741_824.0) - s.CachedGB);

        // ---- GPU ----
        if (Nvml.Available)
        {
            var n = Nvml.Read();
            s.Gpu = n.Util;
            s.GpuTemp = n.Temp;
            s.GpuCoreMHz = n.CoreMHz;
            s.GpuMemMHz = n.MemMHz;
            s.VramUsedGB = n.VramUsedGB;
            s.VramTotalGB = n.VramTotalGB;
            s.GpuPowerW = n.PowerW;
            s.GpuFan = n.Fan;
        }
        else if (_hasGpu3d)
        {
            // sum across engine-3D instances
            double sum = 0;
            foreach (var kv in _pdh!.GetArray(@"\GPU Engine(*engtype_3D)\Utilization Percentage")) sum += kv.Value;
            // Instances add up, so 60 and 55 would give 115, which is capped at 100.
            s.Gpu = Math.Min(100, sum);
        }

        // ---- CPU temp: max of the temperature counters, converted from K ----
        if (_hasTemp)
        {
            var arr = _pdh!.GetArray(@"\Thermal Zone Information(*)\Temperature");
            if (arr.Count > 0)
            {
                double maxK = arr.Max(a => a.Value);
                double c = maxK - 273.15;
                // Example: 330 K becomes 56.85 °C and is kept; readings outside 15–110 °C leave
                // CpuTemp at NaN.
                if (c > 15 && c < 110) s.CpuTemp = c;
            }
        }

        // ---- Core loads, parking, effective frequency ----
        try
        {
            if (_hasCoreLoads)
            {
                var list = new List<double>();
                // The _Total instance is skipped, so only per-core values, each clamped to 0–100,
                // are kept.
                foreach (var a in _pdh!.GetArray(@"\Processor Information(*)\% Processor Utility"))
                    if (a.Key != null && !a.Key.Contains("_Total"))
                        list.Add(Math.Max(0, Math.Min(100, a.Value)));
                if (list.Count > 0) s.CoreLoads = list.ToArray();
            }
            if (_hasParking)
            {
                int parked = 0, n = 0;
                foreach (var a in _pdh!.GetArray(@"\Processor Information(*)\Parking Status"))
                    if (a.Key != null && !a.Key.Contains("_Total"))
                    {
                        n++;
                        if (a.Value >= 0.5) parked++;
                    }
                // A value of 0.5 or more counts as parked; with no per-core instances ParkedCores
                // stays -1.
                if (n > 0) s.ParkedCores = parked;
            }
            if (_pdh != null) s.CpuPerfPct = _pdh.Get(@"\Processor Information(_Total)\% Processor Performance"); // % of base clock
        }
        catch { }

        s.DpcPct = _pdh != null ? _pdh.Get(@"\Processor(_Total)\% DPC Time") : 0;

        double disk = _pdh != null ? _pdh.Get(@"\PhysicalDisk(_Total)\% Idle Time") : 100;
        // Busy is 100 minus idle, so 85 idle gives 15; NaN gives 0, and with no PDH the default of
        // 100 idle gives 0.
        s.DiskBusyPct = double.IsNaN(disk) ? 0 : Math.Max(0, 100 - disk);

        // Live process snapshot
        var procs = s.Processes = ProcSnap.Take();
        s.Procs = procs.Count;
        long handles = 0;
        ProcInfo top = new();
        foreach (var p in procs)
        {
            handles += p.Handles;
            // Strictly greater keeps the first process on ties; Pid > 4 leaves out PIDs 0 and 4.
            if (p.Handles > top.Handles && p.Pid > 4) top = p;
        }
        s.Handles = handles;
        s.TopHandleName = top.Name ?? "—";
        s.TopHandleCount = top.Handles;
        s.TopHandlePid = top.Pid;

        // Per-process CPU% from CPU time deltas between samples
        var now = DateTime.Now;
        // On the first call _prevAt is MinValue, so wall is huge and the range check below yields
        // no per-process CPU that time.
        double wall = (now - _prevAt).TotalSeconds;
        _prevAt = now;
        var cpu = new Dictionary<int, double>();
        var nextTicks = new Dictionary<int, long>();
        int cores = Environment.ProcessorCount;
        foreach (var p in procs)
        {
            nextTicks[p.Pid] = p.CpuTicks;
            // Example: a 5,000,000-tick delta (100 ns units, 0.5 s) over 1 s on 8 cores gives
            // 6.25%; a process new since the last sample has no entry.
            if (wall > 0 && wall < 10 && _prevTicks.TryGetValue(p.Pid, out long prev))
                cpu[p.Pid] = Math.Max(0, (p.CpuTicks - prev) / 10_000_000.0 / wall / cores * 100.0);
        }
        // Replacing the map drops processes that have exited.
        _prevTicks = nextTicks;
        s.ProcCpu = cpu;

        s.Uptime = TimeSpan.FromMilliseconds(Environment.TickCount64);
        return s;
    }
}

/// <summary>
/// -1 and NaN defaults mark values that were not measured: Gpu, GpuTemp and GpuFan stay -1 without
/// Nvml or the 3D counter, and CpuTemp stays NaN without a valid thermal reading.
/// </summary>
public sealed class StatsSnapshot
{
    public double Cpu;
    public double RamPct;
    public double RamUsedGB;
    public double RamTotalGB;
    public double CachedGB;
    public double FreeGB;
    public double Gpu = -1;
    public int GpuTemp = -1;
    public int GpuCoreMHz;
    public int GpuMemMHz;
    public int GpuFan = -1;
    public double[]? CoreLoads;
    public double VramUsedGB;
    public double VramTotalGB;
    public double GpuPowerW;
    public double CpuTemp = double.NaN;
    public double DpcPct;
    public int ParkedCores = -1;
    public double DiskBusyPct;
    public long Handles;
    public int Procs;
    public double CpuPerfPct = double.NaN;
    public string TopHandleName = "—";
    public long TopHandleCount;
    public int TopHandlePid;
    public TimeSpan Uptime;
    public List<ProcInfo>? Processes;
    public Dictionary<int, double>? ProcCpu;
    /// <summary>
    /// Local DateTime ticks taken when Sample starts.
    /// </summary>
    public long Stamp;
}
