/*
 * Background watchers here all listen to the stats snapshot event on App.St, and each does nothing
 * until its Start subscribes it. SessionTracker matches running process names against a map of
 * game executables and opens a session on the first match. While that game runs, it accumulates
 * CPU, GPU, temperature, RAM and FPS figures, then saves a summary record once the process has
 * been gone for several snapshots. Alerts and Scheduler count consecutive snapshots past
 * thresholds to raise rate-limited notices, free RAM, or run a periodic clean, and Scheduler skips
 * cleaning while a session is active. J reads engine JSON results tolerantly, returning defaults
 * instead of throwing.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using MessageBox = System.Windows.MessageBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Button = System.Windows.Controls.Button;
using Path = System.IO.Path;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Brushes = System.Windows.Media.Brushes;
using Forms = System.Windows.Forms;

namespace Rendara.Core;

// History watcher (session tracker).
public sealed class SessionTracker
{
    /// <summary>
    /// Maps an exe name without extension to a display title, case-insensitively. SetGames replaces
    /// the whole map at once, so OnStats, which copies it to a local, sees either the old or the
    /// new map, never a half-filled one.
    /// </summary>
    private Dictionary<string, string> _games = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Returns the display title, not the exe name. Scheduler treats non-null as a game session
    /// being in progress.
    /// </summary>
    public string? Active => _title;   // title of the session in progress
    /// <summary>
    /// _active is the exe name compared with process names, and null means idle. End clears it
    /// together with _title.
    /// </summary>
    private string? _active, _title;
    private DateTime _start;
    /// <summary>
    /// Consecutive snapshots in which the active process was absent; it resets to 0 on any snapshot
    /// where the process is seen.
    /// </summary>
    private int _misses;
    /// <summary>
    /// These lists only receive samples whose FPS reading belongs to the active exe.
    /// </summary>
    private readonly List<double> _fps = new(), _low1 = new();
    private double _cpuSum, _gpuSum;
    private int _samples;
    private double _peakGpu, _peakCpu, _peakRam;

    public event Action<SessionRecord>? Ended;

    public void Start()
    {
        App.St.Updated += OnStats;
    }

    public void SetGames(IEnumerable<KeyValuePair<string, string>> list)   // (name, exe) pairs
    {
        // Keys are reduced to the bare file name, for example "C:\Games\Foo.exe" becomes "Foo".
        // Empty names, ignored names and names containing launcher or overlay substrings are
        // dropped. A later pair with the same exe overwrites an earlier one.
        var games = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var kv in list)
        {
            var exe = System.IO.Path.GetFileNameWithoutExtension(kv.Value ?? "");   // normalized exe, no .exe
            if (exe.Length == 0 || FpsMonitor.Ignore.Contains(exe)
                || exe.IndexOf("steam", StringComparison.OrdinalIgnoreCase) >= 0        // launchers and platform
                || exe.IndexOf("epicgames", StringComparison.OrdinalIgnoreCase) >= 0
                || exe.IndexOf("gameoverlay", StringComparison.OrdinalIgnoreCase) >= 0
                || exe.IndexOf("eos", StringComparison.OrdinalIgnoreCase) >= 0) continue;
            games[exe] = kv.Key;
        }
        _games = games;
    }

    /// <summary>
    /// This is async void, so nothing awaits it and any failure is only logged. Engine profiles are
    /// added first and local profiles after, so a local profile's name wins for the same exe.
    /// </summary>
    public async void RefreshGames()
    {
        try
        {
            var list = new List<KeyValuePair<string, string>>();   // (name, exe)
            var r = await App.Eng.Query(self_queries.Instance().QuGameProfilesFull(), null);
            // J.A yields an empty list when "profiles" is missing or null, so the loop just runs
            // zero times.
            foreach (var p in J.A(r, "profiles"))
                list.Add(new KeyValuePair<string, string>(J.S(p, "name", self_strings.Instance().Str4239()), J.S(p, "exe", self_strings.Instance().Str4239())));
            foreach (var p in App.Set.Profiles) list.Add(new KeyValuePair<string, string>(p.Name, p.Exe));   // local profiles too
            SetGames(list);
        }
        catch (Exception ex)
        {
            Log.Write("game profiles: " + Log.Describe(ex));
        }
    }

    /// <summary>
    /// When idle, it looks only for the first known process and starts a session. That snapshot is
    /// not sampled, because sampling begins on the next call.
    /// </summary>
    private void OnStats(StatsSnapshot s)   // per second, off the UI thread
    {
        try
        {
            if (s?.Processes == null) return;
            if (_active == null)
            {
                var g = _games;
                if (g.Count == 0) return;
                foreach (var p in s.Processes)
                    if (p.Name != null && g.TryGetValue(p.Name, out var title)) { Begin(p.Name, title); break; }
                return;
            }
            // currently running?
            bool running = s.Processes.Any(p => string.Equals(p.Name, _active, StringComparison.OrdinalIgnoreCase));
            // The session ends on the sixth consecutive snapshot without the process. A game that
            // reappears sooner continues the same session with its totals intact.
            if (!running) { if (++_misses >= 6) End(); return; }
            _misses = 0;
            _samples++;
            _cpuSum += s.Cpu;
            // A negative GPU load counts as 0, and a NaN CPU temperature is left out of the peak.
            _gpuSum += Math.Max(0, s.Gpu);
            _peakGpu = Math.Max(_peakGpu, s.GpuTemp);
            if (!double.IsNaN(s.CpuTemp)) _peakCpu = Math.Max(_peakCpu, s.CpuTemp);
            _peakRam = Math.Max(_peakRam, s.RamPct);
            // FPS only while the game is the one in view
            var f = App.Fps.Latest;
            // FPS is sampled only when the latest FPS reading names the active exe, so frames from
            // another app are not counted.
            if (f != null && f.Fps > 0 && string.Equals(f.App, _active, StringComparison.OrdinalIgnoreCase))
            {
                _fps.Add(f.Fps);
                if (f.Low1 > 0) _low1.Add(f.Low1);
            }
        }
        catch (Exception ex)
        {
            Log.Write(self_strings.Instance().Str4240() + Log.Describe(ex));
        }
    }

    private void Begin(string exe, string title)
    {
        // Every accumulator is reset so nothing carries over from the previous session. The
        // overlay call goes through the dispatcher because this runs off the UI thread.
        _active = exe; _title = title; _start = DateTime.Now; _misses = 0;
        _fps.Clear(); _low1.Clear(); _cpuSum = _gpuSum = 0; _samples = 0;
        _peakGpu = _peakCpu = _peakRam = 0;
        Log.Write(self_strings.Instance().Str4241() + title);
        Application.Current?.Dispatcher.BeginInvoke(new Action(() => App.UseFps(true)));   // FPS overlay on while playing
    }

    private void End()
    {
        var title = _title;
        // Low1 is the median of the collected 1% lows: sorted, then the element at Count/2. For
        // example, [50, 20, 40, 30] sorts to [20, 30, 40, 50], and index 2 gives 40.
        var rec = new SessionRecord
        {
            Game = title!, Start = _start,
            Minutes = (DateTime.Now - _start).TotalMinutes,
            AvgFps = _fps.Count > 0 ? _fps.Average() : 0,
            Low1 = _low1.Count > 0 ? _low1.OrderBy(x => x).ElementAt(_low1.Count / 2) : 0,
            MaxGpuTemp = _peakGpu, MaxCpuTemp = _peakCpu,
            AvgCpu = _samples > 0 ? _cpuSum / _samples : 0,
            AvgGpu = _samples > 0 ? _gpuSum / _samples : 0,
            PeakRamPct = _peakRam
        };
        int samples = _fps.Count;
        // State is cleared before the UI-thread work is queued, so the very next snapshot can
        // already begin a new session.
        _active = null; _title = null;
        Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
        {
            App.UseFps(false);
            // A session shorter than 2 minutes or with fewer than 30 FPS samples is logged only.
            // It is neither saved nor reported through Ended.
            if (rec.Minutes < 2 || samples < 30)
            {
                Log.Write(self_strings.Instance().Str4242() + title + self_strings.Instance().Str4243() + Math.Round(rec.Minutes, 1) + self_strings.Instance().Str4244());
                return;
            }
            // Newest sessions go first, and the list is trimmed to 50 entries before saving.
            App.Set.Sessions.Insert(0, rec);
            if (App.Set.Sessions.Count > 50) App.Set.Sessions.RemoveRange(50, App.Set.Sessions.Count - 50);
            App.Set.Save();
            Log.Write(self_strings.Instance().Str4245() + title + self_strings.Instance().Str4246() + Math.Round(rec.Minutes) + self_strings.Instance().Str4247() + Math.Round(rec.AvgFps) + self_strings.Instance().Str4248());
            Ended?.Invoke(rec);
        }));
    }

}

// Smart alerts: crossing a threshold N seconds in a row → one toast, rate-limited per alert.
public sealed class Alerts
{
    /// <summary>
    /// Consecutive-snapshot counters per metric; each drops to 0 on any snapshot below its
    /// threshold.
    /// </summary>
    private int _cpuTicks, _gpuTicks, _ramTicks;
    private readonly Dictionary<string, DateTime> _last = new();
    public event Action<string>? Raised;

    public void Start()
    {
        App.St.Updated += OnSnap;
    }

    private void OnSnap(StatsSnapshot s)
    {
        var a = App.Set?.App;
        if (a == null || !a.AlertsOn || s == null) return;
        // A NaN CPU temperature counts as below the threshold and breaks the streak.
        _cpuTicks = (!double.IsNaN(s.CpuTemp) && s.CpuTemp >= a.AlertCpuTemp) ? _cpuTicks + 1 : 0;
        _gpuTicks = (s.GpuTemp >= a.AlertGpuTemp) ? _gpuTicks + 1 : 0;
        _ramTicks = (s.RamPct >= a.AlertRam) ? _ramTicks + 1 : 0;
        // The equality test fires once per streak, on its tenth snapshot. A longer streak does not
        // fire again until it breaks and reaches 10 again, and Raise additionally limits each key
        // to once per 10 minutes.
        if (_cpuTicks == 10) Raise(self_strings.Instance().Str4249(), self_strings.Instance().Str4250() + Math.Round(s.CpuTemp) + self_strings.Instance().Str4251() + a.AlertCpuTemp + self_strings.Instance().Str4252(), 10);
        if (_gpuTicks == 10) Raise(self_strings.Instance().Str4253(), self_strings.Instance().Str4254() + s.GpuTemp + self_strings.Instance().Str4255() + a.AlertGpuTemp + self_strings.Instance().Str4256(), 10);
        if (_ramTicks == 10) Raise(self_strings.Instance().Str4257(), self_strings.Instance().Str4258() + Math.Round(s.RamPct) + self_strings.Instance().Str4259(), 10);
        // The handle check has no streak and is tested on every snapshot, so only Raise's
        // 30-minute window limits it. Its key includes the process name, so each process is
        // limited separately.
        if (s.TopHandleCount > 200_000 && !string.IsNullOrEmpty(s.TopHandleName))
            Raise(self_strings.Instance().Str4260() + s.TopHandleName,
                  s.TopHandleName + self_strings.Instance().Str4261() + s.TopHandleCount.ToString(self_strings.Instance().Str4262()) + self_strings.Instance().Str4263(), 30);
    }

    private void Raise(string key, string text, int minutes)
    {
        // The first-time case always passes. The time is stored before Raised runs, so a throwing
        // handler still counts as raised.
        if (_last.TryGetValue(key, out var last) && (DateTime.Now - last).TotalMinutes < minutes) return;
        _last[key] = DateTime.Now;
        Log.Write(self_strings.Instance().Str4264() + text);
        Raised?.Invoke(text);
    }
}

// Automation: scheduled clean + auto-free-RAM by threshold.
public sealed class Scheduler
{
    /// <summary>
    /// Counts consecutive snapshots with AutoRam on and RAM at or above AutoRamPct.
    /// </summary>
    private int _ramTicks;
    /// <summary>
    /// MinValue lets the first free happen without waiting 10 minutes.
    /// </summary>
    private DateTime _lastFree = DateTime.MinValue;
    private int _tick;
    private bool _running;
    public event Action<string>? Did;

    public void Start()
    {
        App.St.Updated += OnSnap;
    }

    private void OnSnap(StatsSnapshot s)                      // every second
    {
        var a = App.Set?.App;
        if (a == null || s == null) return;
        _ramTicks = (a.AutoRam && s.RamPct >= a.AutoRamPct) ? _ramTicks + 1 : 0;
        // It needs 30 consecutive high snapshots and 10 minutes since the last free. The counter
        // is reset, so another full streak is required. The free runs on the thread pool, so Did
        // can be raised from a pool thread.
        if (_ramTicks >= 30 && (DateTime.Now - _lastFree).TotalMinutes >= 10)
        {
            _ramTicks = 0; _lastFree = DateTime.Now;
            double pct = s.RamPct;
            _ = Task.Run(() =>
            {
                try { long mb = Native.FreeRam(); Log.Write(self_strings.Instance().Str4265() + Math.Round(pct) + self_strings.Instance().Str4266() + mb + self_strings.Instance().Str4267()); Did?.Invoke(self_strings.Instance().Str4268() + Math.Round(pct) + self_strings.Instance().Str4269() + mb + self_strings.Instance().Str4270()); }
                catch (Exception ex) { Log.Write(self_strings.Instance().Str4271() + Log.Describe(ex)); }
            });
        }
        // every minute: scheduled clean (skip while a cleanup or a gaming session is running)
        if (++_tick % 60 != 0 || !a.AutoClean || _running) return;
        // An AutoCleanDays value of 0 or less is treated as 1.
        if ((DateTime.Now - a.LastAutoClean).TotalDays < Math.Max(1, a.AutoCleanDays)) return;
        if (App.Eng.Busy || App.CleanItems.Count == 0 || App.Sess?.Active != null) return;
        _running = true;
        Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
        {
            // On success, the time is stored and saved. On failure, LastAutoClean is backdated so
            // the interval check passes about one day later. For example, with AutoCleanDays 7 it
            // becomes now minus 6 days. That value is not saved.
            try
            {
                // Sends the ids of the items whose flag is true.
                var ids = App.CleanItems.Where(x => x.B(self_strings.Instance().Str4272())).Select(x => x.S(self_strings.Instance().Str4273(), self_strings.Instance().Str4274())).ToList();
                var res = await App.Eng.Do(self_strings.Instance().Str4275(), self_queries.Instance().DoClean(), new Dictionary<string, object?>() { { self_strings.Instance().Str4276(), ids } });
                a.LastAutoClean = DateTime.Now; App.Set.Save();
                Did?.Invoke(self_strings.Instance().Str4277() + Ui.Size(res.D(self_strings.Instance().Str4278())) + self_strings.Instance().Str4279());
            }
            catch (Exception ex) { a.LastAutoClean = DateTime.Now.AddDays(1 - Math.Max(1, a.AutoCleanDays)); Log.Write(self_strings.Instance().Str4280() + Log.Describe(ex)); }
            finally { _running = false; }
        }));
    }
}

public sealed class HistoryEntry
{
    public DateTime At { get; set; }
    public string Name { get; set; } = self_strings.Instance().Str4281();
    public bool On { get; set; }
    public string Id { get; set; } = self_strings.Instance().Str4282();
}

// Tiny JSON reader helpers (engine payloads arrive as JsonElement).
public static class J
{
    public static bool Has(this JsonElement e, string p) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(p, out _);
    /// <summary>
    /// Returns default, with ValueKind Undefined, when e is not an object or lacks the property.
    /// That lets S, D, B and A fall back without throwing.
    /// </summary>
    public static JsonElement P(this JsonElement e, string p) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(p, out var v) ? v : default;
    /// <summary>
    /// Numbers come back as their raw JSON text and booleans as fixed strings. Any other kind,
    /// including null, yields def.
    /// </summary>
    public static string S(this JsonElement e, string p, string def = "") { var v = P(e, p); return v.ValueKind switch { JsonValueKind.String => v.GetString() ?? def, JsonValueKind.Number => v.GetRawText(), JsonValueKind.True => self_strings.Instance().Str4085(), JsonValueKind.False => self_strings.Instance().Str4086(), _ => def }; }
    /// <summary>
    /// Numeric strings are parsed with the invariant culture, so "1.5" reads as 1.5 regardless of
    /// the system locale. Anything else yields def.
    /// </summary>
    public static double D(this JsonElement e, string p, double def = 0) { var v = P(e, p); return v.ValueKind == JsonValueKind.Number ? v.GetDouble() : (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : def); }
    /// <summary>
    /// True only for JSON true or a nonzero number. Strings such as "true" give false.
    /// </summary>
    public static bool B(this JsonElement e, string p) { var v = P(e, p); return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0); }
    public static List<JsonElement> A(this JsonElement e, string p) => Items(P(e, p));
    /// <summary>
    /// An array yields its elements, a single value is wrapped as one item, and null or missing
    /// yields an empty list.
    /// </summary>
    public static List<JsonElement> Items(JsonElement v)
    {
        var list = new List<JsonElement>();
        if (v.ValueKind == JsonValueKind.Array) foreach (var x in v.EnumerateArray()) list.Add(x);
        else if (v.ValueKind != JsonValueKind.Undefined && v.ValueKind != JsonValueKind.Null) list.Add(v);
        return list;
    }
}

/// <summary>
/// Plain settings object: each property carries a default and no logic runs here.
/// </summary>
public sealed class KeysSettings
{
    public bool On { get; set; }
    public bool Locked { get; set; } = false;          // lock position
    public bool Mouse { get; set; } = true;
    public string Layout { get; set; }= self_strings.Instance().Str185();
    public int Monitor { get; set; } = 0;              // display to show it on
    public string Color { get; set; }= self_strings.Instance().Str195();     // key color
    public int KeySize { get; set; } = 34;             // key size, px
    public int Opacity { get; set; } = 85;
    public double X { get; set; } = -1;
    public double Y { get; set; } = -1;
}
