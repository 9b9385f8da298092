using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;

namespace Rendara.Core;

/// <summary>
/// There are three lanes: act is serialised by actGate, read is unlocked, and slow is spawned on
/// demand and closed when idle.
/// </summary>
public sealed class Engine
{
    // ---- filter cache -------------------------------------------------------------------
    /// <summary>Idle seconds before the slow engine is closed.</summary>
    public static int SlowIdleSeconds = 300;  // 5 min

    // Two engines: action work (serialised by the gate below) and reads run concurrently,
    // so a heavy action can never starve what it's reporting on.
    public readonly EngineLane Act = new EngineLane("act");
    public readonly EngineLane Read = new EngineLane("read");
    private EngineLane slow;               // the SLOW engine — where the filter runs
    private int slowInFlight;              // filter requests in flight; never close under one
    private DateTime slowLastDone;         // last finished; the idle clock starts here
    private System.Threading.Timer reaper;
    private string enginePath;             // slow-engine.js path, remembered for lazy respawn
    private readonly object slowLock = new();
    private readonly System.Threading.SemaphoreSlim actGate = new(1, 1);
    /// <summary>
    /// Titles are compared ignoring case, so titles differing only in case count as one action.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> running = new(StringComparer.OrdinalIgnoreCase);
    private int inFlight;   // actions in flight
    public bool SlowRunning => slow != null;

    public void Start()
    {
        // The path is kept so QuerySlow can respawn the slow lane after the reaper closes it.
        enginePath = System.IO.Path.Combine(Assets.EngineDir, "slow-engine.js");
        Act.Start(enginePath, Log.Path);
        Read.Start(enginePath, Log.Path);
        // Idle reaper: the slow engine is closed after SlowIdleSeconds without a
        // filter request and respawns lazily on the next one.
        reaper = new System.Threading.Timer(_ => {
            EngineLane stale;
            lock (slowLock)
            {
                // The check runs every 30s, so closing happens 0–30s after the idle limit passes.
                // It never happens with a request in flight.
                if (slow == null || slowInFlight > 0 || (DateTime.UtcNow - slowLastDone).TotalSeconds < SlowIdleSeconds) return;
                // The lane is detached under the lock, so a new QuerySlow spawns a fresh lane
                // instead of getting the one being stopped.
                stale = slow; slow = null;
            }
            // Stop runs outside the lock so QuerySlow isn't blocked while it runs. Its failures
            // are ignored.
            try { stale.Stop(); } catch { }
        }, null, 30000, 30000);
    }

    /// <summary>
    /// FILTER READS — run in the SLOW engine, spawning it if it was reaped or never started.
    /// </summary>
    public async Task<JsonElement> QuerySlow(string script, object args = null)
    {
        EngineLane lane;
        lock (slowLock)
        {
            if (slow == null) { slow = new EngineLane("slow"); slow.Start(enginePath, Log.Path); }
            lane = slow;
            // The request is counted under the reaper's lock, so the lane cannot be reaped between
            // selection and Run.
            slowInFlight++;
        }
        try { return await lane.Run(script, args); }
        finally
        {
            // The idle clock restarts after every request, whether it failed or not.
            lock (slowLock) { slowInFlight--; slowLastDone = DateTime.UtcNow; }
        }
    }

    // Close the engines ON WORKER THREADS so the caller — the UI thread — isn't blocked,
    // with an outer 5s cap past which they are abandoned.
    public void Shutdown()
    {
        var t1 = Task.Run(() => Act.Stop());
        var t2 = Task.Run(() => Read.Stop());
        reaper?.Dispose();
        EngineLane slowLane;
        // Whichever of shutdown or the reaper takes the lane first is the one that stops it.
        lock (slowLock) { slowLane = slow; slow = null; }
        var t3 = Task.Run(() => slowLane?.Stop());
        // The wait is capped at 5s in total, and lanes still stopping after that are abandoned.
        Task.WaitAll(new[] { t1, t2, t3 }, 5000);
    }

    /// <summary>A READ — no lock. Runs on the read lane in parallel with actions.</summary>
    public Task<JsonElement> Query(string script, object args = null)
        => Read.Run(script, args);

    /// <summary>
    /// An ACTION, serialised against all the others.
    /// </summary>
    public async Task<JsonElement> Do(string title, string script, object args = null)
    {
        // A duplicate is rejected before the counter or gate is touched, so the cleanup below only
        // runs for the title's owner.
        if (!running.TryAdd(title, 0))
        {
            Log.Write("[engine] already working on '" + title + "' — the second request is just queued behind the first");
            throw new AlreadyRunningException(title);
        }
        // The counter is raised before waiting on the gate, so actions still queued count toward
        // Busy.
        Interlocked.Increment(ref inFlight);
        bool succeeded = false;
        try
        {
            await actGate.WaitAsync();
            try
            {
                TaskStarted?.Invoke(title);
                var r = await Act.Run(script, args);
                succeeded = true;
                // Filters report the bytes they cleaned; add them to the cumulative total.
                // Only counts on success — a failed/throwing filter must not bump it.
                if (script.StartsWith("silent_filter_", StringComparison.Ordinal) && r.ValueKind == JsonValueKind.Object
                    && r.TryGetProperty("cleaned", out var cleaned) && cleaned.ValueKind == JsonValueKind.Number
                    && App.Set != null)
                {
                    // The value is truncated to whole bytes, so 1536.9 adds 1536.
                    App.Set.TotalCleanedBytes += (long)cleaned.GetDouble();
                    App.Set.Save();
                }
                return r;
            }
            catch (Exception ex)
            {
                Log.Write("[engine] '" + title + "' failed: " + Log.Describe(ex));
                throw;
            }
            finally { actGate.Release(); }
        }
        finally
        {
            // Cleanup runs after the gate is released, on success and failure alike.
            Interlocked.Decrement(ref inFlight);
            running.TryRemove(title, out _);
            TaskFinished?.Invoke(title, succeeded);
            Changed?.Invoke();
        }
    }

    public event Action<string> TaskStarted;
    public event Action<string, bool> TaskFinished;
    public event Action Changed;
    public int Queued => inFlight;
    public bool Busy => inFlight > 0;

    /// <summary>
    /// FIRE-AND-FORGET ACTION. Same engine action as <see cref="Do"/>, but runs detached,
    /// hands the report to <paramref name="done"/> and swallows its own failure.
    /// </summary>
    public async void Fire(string title, string script, object args = null, Action<JsonElement> done = null)
    {
        // As async void, nothing may escape from here, so every exception is caught. The done
        // callback runs only on success.
        try
        {
            var report = await Do(title, script, args);
            done?.Invoke(report);
        }
        catch (AlreadyRunningException) { /* the same action is already in flight */ }
        catch (Exception ex) { Log.Write("[prefetch] " + title + " failed: " + Log.Describe(ex)); }
    }
}
