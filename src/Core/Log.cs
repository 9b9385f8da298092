/*
 * Appends timestamped lines to a log file and turns exceptions into one-line summaries. Write
 * serializes appends under a lock, skips them while Path is null, and swallows any failure.
 * Describe unwraps an aggregate to its first inner exception, skips wrappers with blank messages,
 * and adds the hex HResult and the first stack frame found by FirstFrame.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Rendara.Core;

public static class Log
{
    public const string Stamp = "yyyy-MM-dd HH:mm:ss";
    /// <summary>Full path of the log file; null = logging is off.</summary>
    public static string? Path;
    private static readonly object Sync = new();

    public static void Write(string text)
    {
        try
        {
            lock (Sync)
            {
                if (Path != null)
                {
                    File.AppendAllText(Path,
                        "[" + DateTime.Now.ToString(Log.Stamp) + "] " + text + Environment.NewLine, Encoding.UTF8);
                }
            }
        }
        catch { }
    }

    /// <summary>A readable summary of an exception: type, message, HResult and the first StackTrace frame.</summary>
    public static string Describe(Exception ex)
    {
        if (ex == null) return "(null)";
        if (ex is AggregateException agg && agg.InnerExceptions.Count > 0)
            ex = agg.Flatten().InnerExceptions[0];
        // Stops at the first exception with a non-blank message, or at the innermost one.
        while (ex.InnerException != null && string.IsNullOrWhiteSpace(ex.Message))
            ex = ex.InnerException;

        var sb = new StringBuilder();
        sb.Append(ex.GetType().Name).Append(": ");
        sb.Append(string.IsNullOrWhiteSpace(ex.Message)
            ? "(tiada mesej)"
            : ex.Message.Trim().Replace("\r\n", " ").Replace("\n", " "));
        // X8 gives eight hex digits; for example, -2146233088 prints as 80131500.
        sb.Append(" [0x").Append(ex.HResult.ToString("X8")).Append(']');
        var at = FirstFrame(ex.StackTrace);
        if (at != null) sb.Append(" @ ").Append(at);
        return sb.ToString();
    }

    private static string? FirstFrame(string? stackTrace)
    {
        if (string.IsNullOrEmpty(stackTrace)) return null;
        foreach (var line in stackTrace.Split('\n'))
        {
            var frame = line.Trim();
            if (frame.StartsWith("at ")) frame = frame[3..];
            // Separator lines starting with "---" or "***" are skipped, so the result is the first
            // real frame without its "at " prefix.
            if (frame.Length > 0 && !frame.StartsWith("---") && !frame.StartsWith("***")) return frame;
        }
        return null;
    }
}
