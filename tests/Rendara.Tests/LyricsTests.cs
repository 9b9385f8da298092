using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

/// <summary>Starts stubs/lrclib.js (the LRCLIB stand-in) on a folder of lyrics files, and points Lyrics at it.</summary>
public sealed class LrclibStandIn : NodeStandIn
{
    public string Folder { get; }

    public LrclibStandIn() : this(Directory.CreateTempSubdirectory("rendara-lrclib").FullName) { }

    private LrclibStandIn(string folder) : base("lrclib.js", folder)
    {
        Folder = folder;
        // Set after the base constructor, which supplies Url.
        Environment.SetEnvironmentVariable("RENDARA_LYRICS_URL", Url);
    }

    public void Track(string file, object track) => File.WriteAllText(Path.Combine(Folder, file + ".json"), JsonSerializer.Serialize(track));

    public override void Dispose()
    {
        base.Dispose();
        Directory.Delete(Folder, true);
    }
}

/// <summary>
/// Shares the Assets collection, since the constructor sets the static Assets.DataDir.
/// </summary>
[Collection("Assets")]
public sealed class LyricsTests : IClassFixture<LrclibStandIn>, IDisposable
{
    private readonly LrclibStandIn _lrclib;

    public LyricsTests(LrclibStandIn lrclib)
    {
        _lrclib = lrclib;
        Assets.DataDir = Directory.CreateTempSubdirectory("rendara-lyrics").FullName;
    }

    public void Dispose() => Directory.Delete(Assets.DataDir!, true);

    private static TimeSpan S(double seconds) => TimeSpan.FromSeconds(seconds);

    [Fact]
    public async Task SyncedLyricsAreFoundAndParsedIntoTimedLinesAndWords()
    {
        // "[00:30.00][00:20.00]Again" gives one line per tag, so the sorted lines are at 12.5, 16,
        // 20 and 30 s.
        _lrclib.Track("neon", new
        {
            trackName = "Neon Sky", artistName = "The Testers", albumName = "Stand-in", duration = 200, instrumental = false,
            plainLyrics = "Hold on tight\nWe run into the night\nAgain",
            syncedLyrics = "[00:12.50]<00:12.50>Hold <00:13.10>on <00:13.80>tight\n[00:16.00]We run into the night\n[00:30.00][00:20.00]Again\n",
        });

        // the player's title and artist carry a featured artist; LRCLIB is asked for the track itself
        var r = await Lyrics.Get("Neon Sky (feat. Guest)", "The Testers feat. Guest", "Stand-in", S(201));

        Assert.True(r.Synced);
        Assert.Equal([S(12.5), S(16), S(20), S(30)], r.Lines.Select(l => l.At));
        Assert.Equal("Hold on tight", r.Lines[0].Text);
        Assert.True(r.Lines[0].WordTimed);
        // Each word keeps a trailing space, the last one too.
        Assert.Equal(["Hold ", "on ", "tight "], r.Lines[0].Words.Select(w => w.Text));
        Assert.Equal([S(12.5), S(13.1), S(13.8)], r.Lines[0].Words.Select(w => w.At));
        // a line without word tags gets its words spread over the time until the next line
        var run = r.Lines[1];
        Assert.False(run.WordTimed);
        Assert.Equal(["We ", "run ", "into ", "the ", "night "], run.Words.Select(w => w.Text));
        Assert.Equal(S(16), run.Words[0].At);
        // The five words keep rising in time, from 16 s to just before 20 s.
        Assert.True(run.Words.Zip(run.Words.Skip(1)).All(p => p.First.At < p.Second.At) && run.Words[^1].At < S(20));
        Assert.Equal("Again", r.Lines[3].Text);

        // Before the first line the index is -1; after the last line it stays on the last one.
        Assert.Equal(-1, r.IndexAt(S(5)));
        Assert.Equal(0, r.IndexAt(S(13.5)));
        Assert.Equal(3, r.IndexAt(S(45)));
        // 13.5 s falls between "on " at 13.1 and "tight " at 13.8, so the word index is 1.
        Assert.Equal(1, r.Lines[0].WordAt(S(13.5)));
    }

    [Fact]
    public async Task PlainLyricsAreFoundWithoutTimedLines()
    {
        // The surrounding spaces are trimmed from Plain.
        _lrclib.Track("paper", new { trackName = "Paper Walls", artistName = "Quiet Room", albumName = "Rooms", duration = 180, instrumental = false, plainLyrics = "  Paper walls\nthin as air  ", syncedLyrics = (string?)null });

        var r = await Lyrics.Get("Paper Walls", "Quiet Room", "Rooms", S(180));

        Assert.True(r.Found);
        Assert.False(r.Synced);
        Assert.Equal("Paper walls\nthin as air", r.Plain);
    }

    [Fact]
    public async Task UnknownTrackIsNotFound()
    {
        // A null album is allowed.
        var r = await Lyrics.Get("No Such Song", "Nobody", null, S(100));

        Assert.False(r.Found);
    }

    [Fact]
    public async Task WhenTheExactTrackIsMissingTheSearchPicksTheSyncedVersion()
    {
        // asked with another album: /api/get has no match, so Lyrics searches and prefers the synced candidate
        _lrclib.Track("echo-live", new { trackName = "Echo Lane", artistName = "Mirrors", albumName = "Live", duration = 215, instrumental = false, plainLyrics = "Echo lane", syncedLyrics = (string?)null });
        // At 230 s it is further from the asked 215 s than echo-live, yet it is picked for being
        // synced.
        _lrclib.Track("echo", new { trackName = "Echo Lane", artistName = "Mirrors", albumName = "Reflections", duration = 230, instrumental = false, plainLyrics = "Echo lane", syncedLyrics = "[00:05.00]Echo lane" });

        var r = await Lyrics.Get("Echo Lane", "Mirrors", "Deluxe Edition", S(215));

        Assert.True(r.Synced);
        Assert.Equal(S(5), r.Lines.Single().At);
    }

    [Fact]
    public async Task LyricsFromTheDiskCacheAreUsedOnTheNextRunWithoutAskingAgain()
    {
        _lrclib.Track("cache", new { trackName = "Kept", artistName = "Archive", albumName = "Shelf", duration = 150, instrumental = false, plainLyrics = "Kept on the shelf", syncedLyrics = "[00:01.00]Kept on the shelf" });
        Assert.True((await Lyrics.Get("Kept", "Archive", "Shelf", S(150))).Synced);
        // Exactly one file per fetched track in DataDir/lyrics.
        Assert.Single(Directory.GetFiles(Path.Combine(Assets.DataDir!, "lyrics"), "*.json"));

        // LRCLIB no longer has it, and the next run starts with an empty memory cache
        File.Delete(Path.Combine(_lrclib.Folder, "cache.json"));
        ((IDictionary)typeof(Lyrics).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();

        var again = await Lyrics.Get("Kept", "Archive", "Shelf", S(150));
        Assert.Equal("Kept on the shelf", again.Lines.Single().Text);
    }
}
