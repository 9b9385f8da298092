using System.Collections.Concurrent;
using System.IO;
using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

public class EngineLaneTests
{
    [Fact]
    public async Task CommandModulesAnswerByIdReportEventsAndStopFailsWaitingCalls()
    {
        var dir = Directory.CreateTempSubdirectory("rendara-engine-").FullName;
        File.Copy(Repo.At("src", "Engine", "slow-engine.js"), Path.Combine(dir, "slow-engine.js"));
        File.WriteAllText(Path.Combine(dir, "probe.js"), """
            let release; const gate = new Promise(r => release = r);
            module.exports = {
              slow: async (args) => { await gate; return { got: args.n }; },
              release: async () => release(),
              fast: async (args, ctx) => { ctx.log('fast ran', 'ok'); ctx.progress(40, 'Applying: X'); return { got: args.n }; },
              fails: async () => { throw new Error('disk is full'); },
              hangs: () => new Promise(() => {}),
            };
            """);
        var logFile = Path.Combine(dir, "engine.log");
        var lane = new EngineLane("act");
        var logs = new ConcurrentQueue<(string, string)>();
        var progress = new ConcurrentQueue<(double, string?)>();
        lane.LogLine += (t, l) => logs.Enqueue((t, l));
        lane.Progress += (v, s) => progress.Enqueue((v, s));
        lane.Start(Path.Combine(dir, "slow-engine.js"), logFile);
        try
        {
            // Left unawaited: fast must come back while slow still waits on the gate, so answers
            // are matched by id, not by order.
            var slow = lane.Run("slow", new Dictionary<string, object> { ["n"] = 1 });
            var fast = await lane.Run("fast", new Dictionary<string, object?> { ["n"] = 2 });
            Assert.False(slow.IsCompleted);
            Assert.Equal(2, fast.GetProperty("got").GetInt32());
            // Opens the gate; only after this can slow complete, with its own args.
            await lane.Run("release", null);
            Assert.Equal(1, (await slow).GetProperty("got").GetInt32());
            Assert.Contains(("fast ran", "ok"), logs);
            Assert.Contains((40d, "Applying: X"), progress);
            // Log lines also reach the file passed to Start.
            Assert.Contains("fast ran", File.ReadAllText(logFile));
            var ex = await Assert.ThrowsAnyAsync<Exception>(() => lane.Run("fails", null));
            Assert.Equal("disk is full", ex.Message);
            // This call never settles; Stop must fault it rather than leave the test hanging.
            var hung = lane.Run("hangs", null);
            lane.Stop();
            await Assert.ThrowsAnyAsync<Exception>(() => hung);
            // After Stop the lane refuses new calls.
            await Assert.ThrowsAnyAsync<Exception>(() => lane.Run("fast", null));
        }
        finally { lane.Stop(); Directory.Delete(dir, true); }
    }

    [Fact]
    public async Task MissingEngineFileGivesReadyFalse()
    {
        var lane = new EngineLane("read");
        lane.Start(Path.Combine(Path.GetTempPath(), "no-such-dir", "slow-engine.js"), null);
        // The 20-second bound turns a Ready that never completes into a failure instead of a hang.
        Assert.False(await lane.Ready.Task.WaitAsync(TimeSpan.FromSeconds(20)));
        await Assert.ThrowsAnyAsync<Exception>(() => lane.Run("state", null));
        lane.Stop();
    }
}
