using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Rendara.Core;

/// A word in a timed line. At = the moment in the music when this word is actually sung.
public sealed class LyricWord
{
    public string Text = "";
    public TimeSpan At;
}

/// One line. Plain form: Text = the whole line, Words estimated by spreading the time by syllables.
/// Word-by-word form (enhanced LRC tags): Text = the line without tags, so that search
/// and the fallback without word rendering still work.

public sealed class LyricLine
{
    public TimeSpan At;
    public string Text = "";
    public List<LyricWord> Words = new();
    public bool WordTimed;

    /// Index of the word that should be lit at t; -1 = none lit yet.
    public int WordAt(TimeSpan t)
    {
        var idx = -1;
        // Assumes Words are in time order, and stops at the first word still in the future.
        for (var k = 0; k < Words.Count && Words[k].At <= t; k++) idx = k;
        return idx;
    }
}

public sealed class LyricsResult
{
    public List<LyricLine> Lines = new();
    public string Plain = "";
    public bool Instrumental;
    /// <summary>
    /// Found can be true with no lines, for example instrumental or plain-only results. Synced
    /// needs timed lines.
    /// </summary>
    public bool Found => Instrumental || Lines.Count > 0 || Plain.Length > 0;
    public bool Synced => Lines.Count > 0;

    /// Index of the line that should be active at time t (-1 = singing has not started).
    public int IndexAt(TimeSpan t)
    {
        // Binary search; Lines must be sorted by At, which Parse ensures. Returns the last line
        // with At at or before t.
        var lo = 0;
        var hi = Lines.Count - 1;
        var ans = -1;
        while (lo <= hi)
        {
            var mid = (lo + hi) / 2;
            if (Lines[mid].At <= t) { ans = mid; lo = mid + 1; }
            else hi = mid - 1;
        }
        return ans;
    }
}

/// Lyrics from LRCLIB, with a RAM and disk cache.
public static class Lyrics
{
    private static readonly HttpClient Http = CreateHttp();
    private static HttpClient CreateHttp()
    {
        // RENDARA_LYRICS_URL points Lyrics at another LRCLIB (e.g. the stand-in in stubs/); relative paths need the trailing "/"
        var url = Environment.GetEnvironmentVariable("RENDARA_LYRICS_URL") is { Length: > 0 } u ? u.TrimEnd('/') + "/" : "https://lrclib.net/";
        // Each request gives up after 8 s.
        var h = new HttpClient { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(8) };
        h.DefaultRequestHeaders.UserAgent.ParseAdd("Rendara/1.0 (https://rendara.example)");
        return h;
    }

    private static readonly ConcurrentDictionary<string, Task<LyricsResult>> cache = new();

    public static Task<LyricsResult> Get(string title, string artist, string? album, TimeSpan duration)
    {
        // Album and duration are not part of the key, so the first call for a song decides them
        // for the session. Concurrent callers share the same Task.
        var key = (artist + "|" + title).ToLowerInvariant();
        return cache.GetOrAdd(key, _ => FetchAsync(title, artist, album, duration));
    }

    /// Disk cache file: its name is the SHA1 of the same key as the RAM cache's.
    private static string CachePath(string title, string artist)
    {
        // 20 hex characters are the first 10 bytes of the hash. The temp folder is used when
        // DataDir is null.
        var hash = SHA1.HashData(Encoding.UTF8.GetBytes((artist + "|" + title).ToLowerInvariant()));
        return Path.Combine(Assets.DataDir ?? Path.GetTempPath(), "lyrics",
            Convert.ToHexString(hash).Substring(0, 20) + ".json");
    }

    /// A light sweep in the background, only once per session.
    private static int pruning;
    private static void Prune(string dir)
    {
        // Only the first caller starts the sweep; every later call returns at once.
        if (Interlocked.Exchange(ref pruning, 1) == 1) return;
        _ = Task.Run(() =>
        {
            try
            {
                if (!Directory.Exists(dir)) return;
                var files = new DirectoryInfo(dir).GetFiles("*.json")
                    .OrderByDescending(f => f.LastWriteTimeUtc).ToList();
                // Files are sorted newest first, so an index of 500 or more lies outside the
                // newest 500.
                for (var i = 0; i < files.Count; i++)
                    // Keep the newest 500 + delete those older than 90 days.
                    if (i >= 500 || (DateTime.UtcNow - files[i].LastWriteTimeUtc).TotalDays > 90)
                        files[i].Delete();
            }
            catch (Exception ex) { Log.Write("Lyrics.Prune " + Log.Describe(ex)); }
        });
    }

    private static async Task<LyricsResult> FetchAsync(string title, string artist, string? album, TimeSpan duration)
    {
        var path = CachePath(title, artist);
        Prune(Path.GetDirectoryName(path)!);
        try
        {
            if (File.Exists(path))
            {
                // Mark it as still in use, so that pruning removes those never opened again.
                try { File.SetLastWriteTimeUtc(path, DateTime.UtcNow); } catch { }
                // A cached miss is stored as "{}", which parses to an empty result, so misses are
                // not asked for again until pruned.
                return Parse(JsonDocument.Parse(await File.ReadAllTextAsync(path)).RootElement);
            }
        }
        catch { } // Broken cache file → treat it as absent and download again.

        try
        {
            var trackName = CleanTitle(title);
            // Only the first credited artist is sent. For example, "A & B" becomes "A".
            var artistName = artist.Split(new[] { " feat. ", " ft. ", " & " }, StringSplitOptions.RemoveEmptyEntries)
                              .FirstOrDefault()?.Trim() ?? artist;
            // Returned before the cache file is written, so nothing is stored on disk for this
            // song.
            if (string.IsNullOrWhiteSpace(trackName) || string.IsNullOrWhiteSpace(artistName)) return new LyricsResult();

            // Duration is sent only between 1 and 3600 s.
            var secs = (int)Math.Round(duration.TotalSeconds);
            JsonElement? hit = null;
            var url = "api/get?track_name=" + Uri.EscapeDataString(trackName) + "&artist_name=" + Uri.EscapeDataString(artistName)
                + (string.IsNullOrEmpty(album) ? "" : "&album_name=" + Uri.EscapeDataString(album))
                + (secs >= 1 && secs <= 3600 ? "&duration=" + secs : "");
            using (var res = await Http.GetAsync(url))
            {
                if (res.IsSuccessStatusCode)
                    hit = JsonDocument.Parse(await res.Content.ReadAsStringAsync()).RootElement.Clone();
                else if (res.StatusCode != HttpStatusCode.NotFound && res.StatusCode != HttpStatusCode.BadRequest)
                    throw new HttpRequestException("LRCLIB HTTP " + (int)res.StatusCode);
            }

            if (!hit.HasValue)
            {
                using var found = await Http.GetAsync("api/search?track_name=" + Uri.EscapeDataString(trackName)
                    + "&artist_name=" + Uri.EscapeDataString(artistName));
                if (found.IsSuccessStatusCode)
                {
                    var arr = JsonDocument.Parse(await found.Content.ReadAsStringAsync()).RootElement.Clone();
                    if (arr.ValueKind == JsonValueKind.Array)
                    {
                        var target = duration.TotalSeconds;
                        // Prefer candidates with timed lyrics, then the closest duration.
                        hit = arr.EnumerateArray()
                            .OrderBy(e => HasText(e, "syncedLyrics") ? 0 : 1)
                            .ThenBy(e => DurationDelta(e, target))
                            .Cast<JsonElement?>()
                            .FirstOrDefault();
                    }
                }
                else if (found.StatusCode != HttpStatusCode.NotFound && found.StatusCode != HttpStatusCode.BadRequest)
                    throw new HttpRequestException("LRCLIB HTTP " + (int)found.StatusCode);
            }

            var result = hit.HasValue ? Parse(hit.Value) : new LyricsResult();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                // A miss is written as "{}" so the next session finds it in the disk cache.
                await File.WriteAllTextAsync(path, hit.HasValue ? hit.Value.GetRawText() : "{}");
            }
            catch { }

            return result;
        }
        catch (Exception ex)
        {
            // Failed (network etc.): drop it from the RAM cache so that the next call tries again.
            cache.TryRemove((artist + "|" + title).ToLowerInvariant(), out _);
            Log.Write("Lyrics.Get " + Log.Describe(ex));
            return new LyricsResult();
        }
    }

    private static bool HasText(JsonElement track, string name) =>
        track.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String &&
        !string.IsNullOrWhiteSpace(v.GetString());

    /// <summary>
    /// Matches [mm:ss], [mm:ss.xx] and [mm:ss:xx]. ParseTime reads ':' as '.', so [01:02.50] is
    /// 62.5 s. Tags without digits never match, so such lines are skipped.
    /// </summary>
    private static readonly Regex Lrc = new(@"\[(\d+):(\d{1,2}(?:[.:]\d{1,3})?)\]", RegexOptions.Compiled);

    private static readonly Regex WordTag = new(@"<(\d+):(\d{1,2}(?:[.:]\d{1,3})?)>", RegexOptions.Compiled);

    private static string CleanTitle(string t)
    {
        // "Song (feat. X)" becomes "Song", and "Song - Live at Home" also becomes "Song".
        t = Regex.Replace(t, @"\s*[\(\[](?:feat\.?|ft\.?|with)\s[^\)\]]*[\)\]]", "", RegexOptions.IgnoreCase);
        t = Regex.Replace(t, @"\s*-\s*(?:remaster(?:ed)?|live|radio edit|single version)\b.*$", "", RegexOptions.IgnoreCase);
        return t.Trim();
    }

    public static LyricsResult Parse(JsonElement track)
    {
        var r = new LyricsResult();
        if (track.ValueKind != JsonValueKind.Object) return r;
        r.Instrumental = track.TryGetProperty("instrumental", out var inst) && inst.ValueKind == JsonValueKind.True;
        if (HasText(track, "plainLyrics")) r.Plain = track.GetProperty("plainLyrics").GetString()!.Trim();
        if (HasText(track, "syncedLyrics"))
        {
            foreach (var raw in track.GetProperty("syncedLyrics").GetString()!.Split('\n'))
            {
                var times = Lrc.Matches(raw);
                if (times.Count == 0) continue;
                var body = Lrc.Replace(raw, "").Trim();
                // Preferred: word-by-word lines (<mm:ss.xx> on every word).
                var wMatches = WordTag.Matches(body);
                // Word tags become spaces, then runs of spaces collapse, so Text reads as a plain
                // line.
                var text = WordTag.Replace(body, " ");
                text = Regex.Replace(text, @"\s{2,}", " ").Trim();
                // A line with several leading times becomes one LyricLine per time. Word tags are
                // applied only when there is a single time.
                foreach (Match m in times)
                {
                    var line = new LyricLine { At = ParseTime(m), Text = text };
                    if (wMatches.Count > 0 && times.Count == 1) ApplyWordTags(line, body, wMatches);
                    r.Lines.Add(line);
                }
            }
            r.Lines.Sort((a, b) => a.At.CompareTo(b.At));
            // A line without word tags: spread the words' times up to the next line.
            for (var i = 0; i < r.Lines.Count; i++)
            {
                if (r.Lines[i].Words.Count != 0) continue;
                var gap = 0.0;
                // Gap to the next line with a later time, skipping lines at the same time. It
                // stays 0 for the last line, which then uses the plain estimate.
                for (var j = i + 1; j < r.Lines.Count && gap <= 0; j++)
                    gap = (r.Lines[j].At - r.Lines[i].At).TotalSeconds;
                SpreadWords(r.Lines[i], gap);
            }
        }
        return r;
    }

    private static TimeSpan ParseTime(Match m) =>
        TimeSpan.FromMinutes(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)) +
        TimeSpan.FromSeconds(double.Parse(m.Groups[2].Value.Replace(':', '.'), CultureInfo.InvariantCulture));

    private static void ApplyWordTags(LyricLine line, string text, MatchCollection wMatches)
    {
        // Text before the first tag gets the line's own time.
        var lead = text.Substring(0, wMatches[0].Index).Trim();
        // Text before the first tag takes the line's own time.
        if (lead.Length > 0) line.Words.Add(new LyricWord { Text = lead + " ", At = line.At });
        for (var k = 0; k < wMatches.Count; k++)
        {
            var end = wMatches[k].Index + wMatches[k].Length;
            var next = k + 1 < wMatches.Count ? wMatches[k + 1].Index : text.Length;
            var chunk = text.Substring(end, next - end).Trim();
            // Each word takes its tag's time. Empty chunks between adjacent tags are dropped.
            if (chunk.Length > 0) line.Words.Add(new LyricWord { Text = chunk + " ", At = ParseTime(wMatches[k]) });
        }
        line.WordTimed = line.Words.Count > 0;
    }

    /// <summary>
    /// Hiragana and Katakana, CJK Unified Ideographs, and Hangul syllables.
    /// </summary>
    private static bool IsCjk(char c) =>
        (c >= 0x3040 && c <= 0x30FF) || (c >= 0x4E00 && c <= 0x9FFF) || (c >= 0xAC00 && c <= 0xD7AF);

    private static void SpreadWords(LyricLine line, double gap = 0)
    {
        if (string.IsNullOrWhiteSpace(line.Text)) return;
        var units = new List<double>();
        // Every CJK/Hangul character becomes its own "word" weighing one syllable.
        foreach (var tok in line.Text.Split((char[])null!, StringSplitOptions.RemoveEmptyEntries))
            if (tok.Any(IsCjk))
                for (var i = 0; i < tok.Length; i++)
                {
                    line.Words.Add(new LyricWord { Text = tok[i] + (i == tok.Length - 1 ? " " : "") });
                    units.Add(1);
                }
            else { line.Words.Add(new LyricWord { Text = tok + " " }); units.Add(Syllables(tok)); }
        var total = units.Sum();
        if (line.Words.Count == 0 || total <= 0) return;
        // About 0.30 s per syllable; if the gap to the next line is known,
        // limit it to 92% of that gap (at most 1.8× the estimate).
        var estimate = total * 0.30;
        // Example: 10 syllables give an estimate of 3.0 s. A 2 s gap gives 1.84 s; a 10 s gap
        // gives min(9.2, 5.4) = 5.4 s.
        var span = gap > 0 ? Math.Min(gap * 0.92, estimate * 1.80) : estimate;
        var acc = 0.0;
        for (var i = 0; i < line.Words.Count; i++)
        {
            // Each word starts at the share of syllables before it, so the first word sits exactly
            // on line.At.
            line.Words[i].At = line.At + TimeSpan.FromSeconds(span * acc / total);
            acc += units[i];
        }
    }

    /// <summary>
    /// Counts vowel groups, with y as a vowel. With no vowels it uses half the letters rounded up.
    /// A trailing punctuation mark adds 0.6 as a pause, and a token with no letters weighs 0.3.
    /// "hello," gives 2 + 0.6 = 2.6.
    /// </summary>
    private static double Syllables(string tok)
    {
        int vowels = 0, letters = 0;
        bool prev = false;
        foreach (var c in tok) if (char.IsLetterOrDigit(c))
            {
                letters++;
                var v = "aeiouy".IndexOf(char.ToLowerInvariant(c)) >= 0;
                if (v && !prev) vowels++;
                prev = v;
            }
        if (letters == 0) return 0.3;
        if (vowels == 0) vowels = Math.Max(1, (letters + 1) / 2);
        return vowels + (",.;:!?".IndexOf(tok[tok.Length - 1]) >= 0 ? 0.6 : 0);
    }

    /// Difference between a search candidate's duration and the song's; 0 when unknown.
    private static double DurationDelta(JsonElement e, double target)
    {
        // !(target > 0) also catches NaN. An unknown duration ranks all candidates equally.
        if (!(target > 0) || !e.TryGetProperty("duration", out var d) || d.ValueKind != JsonValueKind.Number) return 0;
        return Math.Abs(d.GetDouble() - target);
    }
}
