using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Rendara.Core;

/// <summary>Watches the running processes; when a game profile's exe appears it applies the
/// profile (close bloat apps, close leaking apps, free RAM, high priority, power plan, pause updates,
/// optional core mask) and reverts when the game exits (restoring the power plan, reopening the user's apps).</summary>
public sealed class ProfileWatcher
{
    public event Action<string>? Notify;
    /// <summary>Raised whenever a profile is applied or reverted, or Active changes,
    /// so the UI refreshes the state dots promptly.</summary>
    public event Action? Changed;
    readonly Func<Settings> _getSettings;
    readonly Engine _engine;
    /// <summary>
    /// Keyed by game exe and filled by Apply with the full paths of the apps it closed. Revert
    /// reads it to reopen them, and each new Apply of the same game replaces the entry.
    /// </summary>
    readonly Dictionary<string, List<string>> _snapshotByGame = new(StringComparer.OrdinalIgnoreCase);
    public readonly HashSet<string> Active = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, GameProfile> _activeProf = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Read once per loop pass, so Stop takes effect after the current pass and sleep. The thread
    /// is never joined.
    /// </summary>
    volatile bool _stop;

    public ProfileWatcher(Func<Settings> getSettings, Engine engine) { _getSettings = getSettings; _engine = engine; }

    public void Start()
    {
        var t = new Thread(Loop) { IsBackground = true, Name = "Rendara.ProfileWatcher" };
        t.Start();
    }
    public void Stop() => _stop = true;

    void Loop()
    {
        Thread.Sleep(4000); // let the current session settle before reacting
        while (!_stop)
        {
            try
            {
                var running = new HashSet<string>(ProcSnap.Take().Select(p => p.Name), StringComparer.OrdinalIgnoreCase);
                var current = _getSettings().Profiles.ToList();
                foreach (var p in current)
                {
                    if (!p.Enabled || string.IsNullOrEmpty(p.Exe)) continue;
                    bool isRunning = running.Contains(p.Exe);
                    // The profile object is stored alongside the exe so it can still be reverted
                    // after it is edited out of settings. Apply runs on this thread, so its 3 s
                    // settle sleep delays checks for the other profiles.
                    if (isRunning && !Active.Contains(p.Exe)) { Active.Add(p.Exe); _activeProf[p.Exe] = p; Apply(p); }
                    else if (!isRunning && Active.Contains(p.Exe)) { Active.Remove(p.Exe); _activeProf.Remove(p.Exe); Revert(p); }
                }
                // Safety net: revert games whose profile was disabled, removed or renamed while active.
                foreach (var exe in Active.ToList())
                    if (!current.Any(p => p.Enabled && p.Exe.Equals(exe, StringComparison.OrdinalIgnoreCase)))
                    {
                        Active.Remove(exe);
                        // With no stored profile there is nothing to undo, so the UI is only told
                        // that Active changed.
                        if (_activeProf.TryGetValue(exe, out var prof)) { _activeProf.Remove(exe); Revert(prof); }
                        else Changed?.Invoke();
                    }
            }
            catch (Exception ex) { Log.Write("profiles: " + ex.Message); }
            Thread.Sleep(2500);
        }
    }

    void Apply(GameProfile p)
    {
        Log.Write("profile applied: " + p.Name);
        Notify?.Invoke($"{p.Name} detected — applying Game Profile");

        var snapshot = new List<string>();
        foreach (var app in p.CloseApps)
            foreach (var proc in Process.GetProcessesByName(app))
            { try { string? exe = null; try { exe = proc.MainModule?.FileName; } catch { } proc.Kill(); if (exe != null && !snapshot.Contains(exe)) snapshot.Add(exe); } catch { } finally { proc.Dispose(); } }
        _snapshotByGame[p.Exe] = snapshot;

        if (p.CloseLeaks)
        {
            var guarded = AntiCheat.GamePids();
            // Any process above 200,000 handles counts as leaking. Processes reported by
            // AntiCheat.GamePids are never killed.
            foreach (var proc in ProcSnap.Take().Where(x => x.Handles > 200_000 && !guarded.Contains(x.Pid)))
            { try { using var pr = Process.GetProcessById(proc.Pid); pr.Kill(); } catch { } }
        }
        if (p.FreeRam) { try { Native.FreeRam(); } catch { } }
        if (p.PowerPlan || p.PauseUpdates) _engine.Fire("Game Profile: " + p.Name, "profile apply",
            new Dictionary<string, object?> { ["powerPlan"] = p.PowerPlan, ["pauseUpdates"] = p.PauseUpdates }, null);

        // The mask is clipped to existing cores. 0 means "leave affinity alone", and it is also
        // forced when topology is unsupported or the game is anti-cheat protected.
        long mask = CpuTopology.Supported && !AntiCheat.IsProtected(p.Exe) ? (p.CoreMask & CpuTopology.AllMask) : 0; // never touch anti-cheat-guarded games
        if (mask == CpuTopology.AllMask) mask = 0; // selecting every core is the same as no pin
        if (p.HighPriority || mask != 0)
        {
            Thread.Sleep(3000); // let the game's process settle
            foreach (var proc in Process.GetProcessesByName(p.Exe))
            {
                try { if (p.HighPriority) proc.PriorityClass = ProcessPriorityClass.High; } catch { }
                try { if (mask != 0) { proc.ProcessorAffinity = (IntPtr)mask; Log.Write($"Game Profile: {p.Name} pinned to {CpuTopology.Bits(mask)} of {CpuTopology.Count} cores"); } }
                catch (Exception ex) { Log.Write($"profile: pin {p.Name} failed: {ex.Message}"); }
                finally { proc.Dispose(); }
            }
        }
        Changed?.Invoke();
    }

    void Revert(GameProfile p)
    {
        Log.Write("profile reverted: " + p.Name);
        Notify?.Invoke($"{p.Name} closed — reverting changes");
        // Only the power plan is restored through the engine here.
        if (p.PowerPlan) _engine.Fire("profile reverted: " + p.Name, "restore power plan", null, null);
        if (p.ReopenApps && _snapshotByGame.TryGetValue(p.Exe, out var snap))
            foreach (var exe in snap)
                try { Process.Start(new ProcessStartInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"), "\"" + exe + "\"") { UseShellExecute = false }); } catch { }
        Changed?.Invoke();
    }
}
