using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Rendara.Core;
using Xunit;
using static Rendara.Tests.AbaAhi;

namespace Rendara.Tests;

/// <summary>The engine commands of the NVIDIA Optimizer and Network pages, with the field names the pages read.</summary>
public partial class EngineTests
{
    // an engine started with one more environment variable (the engine reads its environment when it starts)
    static async Task<T> WithEngine<T>(string name, string value, Func<Engine, Task<T>> use)
    {
        Environment.SetEnvironmentVariable(name, value);
        var eng = new Engine();
        // The engine is shut down and the variable cleared even when use throws, so the next test
        // starts without it.
        try { eng.Start(); return await use(eng); }
        finally { eng.Shutdown(); Environment.SetEnvironmentVariable(name, null); }
    }

    static Dictionary<string, object> NvidiaSettings(string id, string value) => new()
    {
        [A("q")] = new List<object> { new Dictionary<string, object> { [A("mF")] = id, [A("Mx")] = value, [A("DG")] = id } },
    };

    // SystemRoot of the test's own (its System32 holds nvapi64.dll once the driver is "installed")
    string WindowsFolder() => Directory.CreateDirectory(Path.Combine(_dir, "Windows", "System32")).Parent!.FullName;

    /// <summary>
    /// Writes the whole registry file, replacing anything a test wrote there earlier.
    /// </summary>
    void NvidiaCard() => Registry(new()
    {
        [DisplayAdapter] = new() { ["DriverDesc"] = "NVIDIA GeForce RTX 4070", ["MatchingDeviceId"] = @"PCI\VEN_10DE&DEV_2786" },
    });

    [Fact]
    public async Task NvidiaStatusIsReadyOnlyWithAnNvidiaCardAndItsDriverAndApplyRefusesWithoutThem()
    {
        var windows = WindowsFolder();
        var none = await WithEngine("SystemRoot", windows, e => e.Query(A("aaC")));
        Assert.False(none.GetProperty(A("aac")).GetBoolean());
        Assert.False(none.GetProperty(A("aaD")).GetBoolean());

        // A card is present but nvapi64.dll isn't yet; apply in the same engine must be refused.
        NvidiaCard();
        var (noDriver, refused) = await WithEngine("SystemRoot", windows, async e => (await e.Query(A("aaC")),
            await Assert.ThrowsAnyAsync<Exception>(() => e.Act.Run(A("aAZ"), NvidiaSettings(A("UJ"), A("Uj"))))));
        Assert.True(noDriver.GetProperty(A("aac")).GetBoolean());
        Assert.False(noDriver.GetProperty(A("aaD")).GetBoolean());
        Assert.Contains("NVIDIA GeForce RTX 4070", noDriver.GetProperty(A("mi")).GetString());
        Assert.Equal(noDriver.GetProperty(A("mi")).GetString(), refused.Message);   // the page shows the same words

        // Each step starts its own engine, because SystemRoot is read only when an engine starts.
        File.WriteAllText(Path.Combine(windows, "System32", "nvapi64.dll"), "");
        var ready = await WithEngine("SystemRoot", windows, e => e.Query(A("aaC")));
        Assert.True(ready.GetProperty(A("aaD")).GetBoolean());
        Assert.Equal("", ready.GetProperty(A("mi")).GetString());
    }

    [Fact]
    public async Task NvidiaApplyCountsASettingTheDriverHasNoPlaceForAsFailed()
    {
        var windows = WindowsFolder();
        File.WriteAllText(Path.Combine(windows, "System32", "nvapi64.dll"), "");
        NvidiaCard();
        // A setting id the driver lacks: the call still returns and counts it as failed instead of
        // throwing.
        var r = await WithEngine("SystemRoot", windows, e => e.Act.Run(A("aAZ"), NvidiaSettings("no_such_setting", A("Uh"))));
        Assert.False(r.GetProperty(A("mX")).GetBoolean());
        Assert.Equal(0, r.GetProperty(A("aaa")).GetInt32());
        Assert.Equal(1, r.GetProperty(A("nV")).GetInt32());
    }

    [Fact]
    public async Task DnsBenchmarkTimesEachServerAndNamesTheFastestThatAnswered()
    {
        // a DNS server on this machine that answers every question with "no such name", and a port where nobody answers
        using var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        using var cts = new CancellationTokenSource();
        // The fake server answers until cts is cancelled after the benchmark.
        _ = Task.Run(async () =>
        {
            while (!cts.IsCancellationRequested)
            {
                var q = await server.ReceiveAsync(cts.Token);
                var a = q.Buffer.ToArray();
                a[2] |= 0x80; a[3] = 0x83;   // a response, recursion available, NXDOMAIN
                await server.SendAsync(a, q.RemoteEndPoint, cts.Token);
            }
        });
        int live = ((IPEndPoint)server.Client.LocalEndPoint!).Port, dead;
        // The socket is bound and closed at once, so nothing listens on this port and queries to
        // it time out.
        using (var gone = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) dead = ((IPEndPoint)gone.Client.LocalEndPoint!).Port;

        // The dead server is listed first, so a timeout must not stop the live one from being
        // measured.
        var r = await WithEngine("RENDARA_DNS_SERVERS", $"{A("to")}=127.0.0.1:{dead},{A("tO")}=127.0.0.1:{live}",
            e => e.Act.Run(A("aAN"), null));
        cts.Cancel();
        var servers = r.GetProperty(A("aAn")).EnumerateArray().ToDictionary(s => s.GetProperty(A("DG")).GetString()!, s => s.GetProperty(A("aAA")).GetDouble());
        Assert.Equal(9999, servers[A("to")]);   // the page shows "timeout"
        Assert.InRange(servers[A("tO")], 0, 2000);
        Assert.Equal(A("tO"), r.GetProperty(A("aAO")).GetString());   // a pill value, so "Use" can switch to it
    }

    [Fact]
    public async Task DnsSwitchTakesAPillOfTheNetworkPageAndRefusesOtherNames()
    {
        // on this machine it gets as far as powershell, which Linux lacks
        var ex = await Assert.ThrowsAnyAsync<Exception>(() => _eng.Act.Run(A("aAK"), new Dictionary<string, object> { [A("aAk")] = A("tO") }));
        // Getting past the name check is what matters here; the later failure is expected.
        Assert.DoesNotContain("no DNS provider", ex.Message);
        var no = await Assert.ThrowsAnyAsync<Exception>(() => _eng.Act.Run(A("aAK"), new Dictionary<string, object> { [A("aAk")] = "Nowhere" }));
        // The exact message is checked, so changing its wording means changing this test.
        Assert.Equal("Rendara has no DNS provider \"Nowhere\".", no.Message);
    }
}
