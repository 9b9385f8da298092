using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Rendara.Core;

/// <summary>
/// One engine process (node slow-engine.js): a request per line on its stdin, a reply or an
/// event per line on its stdout. Replies are matched to requests by id, so calls may overlap.
/// </summary>
public sealed class EngineLane
{
    private readonly string name;
    private readonly object sync = new();
    private readonly Dictionary<int, TaskCompletionSource<JsonElement>> pending = new();
    private Process? proc;
    private int nextId;
    private string? dead;   // why the lane can't take requests any more

    public EngineLane(string name) { this.name = name; }

    /// <summary>true once the engine said it is ready; false if it could not start or died first.</summary>
    public TaskCompletionSource<bool> Ready { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    public event Action<string, string>? LogLine;       // (text, level)
    public event Action<double, string?>? Progress;     // (0..100, status)

    /// <summary>Spawns the engine and returns at once; Ready tells how the start went.</summary>
    public void Start(string scriptPath, string? logPath)
    {
        var psi = new ProcessStartInfo("node")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardInputEncoding = new UTF8Encoding(false),
            StandardOutputEncoding = Encoding.UTF8,
            StandardErrorEncoding = Encoding.UTF8,
        };
        psi.ArgumentList.Add(scriptPath);
        if (logPath != null) psi.ArgumentList.Add(logPath);
        var p = new Process { StartInfo = psi };
        p.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null) Fail("The engine (" + name + ") has stopped.");
            else OnLine(e.Data);
        };
        p.ErrorDataReceived += (_, e) => { if (!string.IsNullOrWhiteSpace(e.Data)) Log.Write("[engine " + name + "] " + e.Data); };
        try
        {
            p.Start();
            lock (sync) proc = p;
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }
        catch (Exception ex)
        {
            Log.Write("[engine " + name + "] start failed: " + Log.Describe(ex));
            Fail("The engine could not start (is Node.js installed?): " + ex.Message);
        }
    }

    /// <summary>Runs one engine script; the reply's result, or an exception with the engine's message.</summary>
    public Task<JsonElement> Run(string script, object? args)
    {
        var done = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (sync)
        {
            if (dead != null || proc == null) return Task.FromException<JsonElement>(new Exception(dead ?? "The engine (" + name + ") is not running."));
            int id = ++nextId;
            pending[id] = done;
            try
            {
                proc.StandardInput.WriteLine(JsonSerializer.Serialize(new { id, script, args }));
                proc.StandardInput.Flush();
            }
            catch (IOException ex)
            {
                pending.Remove(id);
                return Task.FromException<JsonElement>(new Exception("The engine (" + name + ") can't be reached: " + ex.Message));
            }
        }
        return done.Task;
    }

    /// <summary>Ends the engine and fails what is still waiting on it. Blocks; safe to call twice.</summary>
    public void Stop()
    {
        Process? p;
        lock (sync) { p = proc; proc = null; }
        if (p == null) return;
        try
        {
            p.StandardInput.Close();                  // the engine exits when its input ends
            if (!p.WaitForExit(2000)) p.Kill(true);
            p.WaitForExit();
        }
        catch (Exception ex) { Log.Write("[engine " + name + "] stop: " + Log.Describe(ex)); }
        Fail("The engine (" + name + ") was stopped.");
        p.Dispose();
    }

    private void Fail(string why)
    {
        List<TaskCompletionSource<JsonElement>> waiting;
        lock (sync)
        {
            dead ??= why;
            waiting = new(pending.Values);
            pending.Clear();
        }
        Ready.TrySetResult(false);
        foreach (var w in waiting) w.TrySetException(new Exception(why));
    }

    private void OnLine(string line)
    {
        JsonElement m;
        try { using var doc = JsonDocument.Parse(line); m = doc.RootElement.Clone(); }
        catch (JsonException) { Log.Write("[engine " + name + "] " + line); return; }
        if (m.ValueKind != JsonValueKind.Object) return;

        if (m.TryGetProperty("id", out var idv) && idv.TryGetInt32(out int id))
        {
            TaskCompletionSource<JsonElement>? done;
            lock (sync) { if (!pending.Remove(id, out done)) return; }
            if (m.TryGetProperty("ok", out var ok) && ok.ValueKind == JsonValueKind.True)
                done.TrySetResult(m.TryGetProperty("result", out var r) ? r : default);
            else
                done.TrySetException(new Exception(Str(m, "error") ?? "The engine failed without saying why."));
        }
        else if (m.TryGetProperty("log", out _))
            LogLine?.Invoke(Str(m, "log") ?? "", Str(m, "level") ?? "");
        else if (m.TryGetProperty("progress", out var pr) && pr.ValueKind == JsonValueKind.Number)
            Progress?.Invoke(pr.GetDouble(), Str(m, "status"));
        else if (m.TryGetProperty("ready", out var rd) && rd.ValueKind == JsonValueKind.True)
            Ready.TrySetResult(true);
    }

    private static string? Str(JsonElement m, string p)
        => m.TryGetProperty(p, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
}
