using System.IO;
using System.Net;
using System.Net.Sockets;
using Rendara.Core;
using Rendara.Licensing;
using Xunit;

namespace Rendara.Tests;

/// <summary>Starts stubs/licence-server.js (the stand-in that refuses everything) for the licence tests.</summary>
public sealed class LicenceServerStandIn() : NodeStandIn("licence-server.js", "0");

/// <summary>
/// Assets.DataDir is static; the shared collection keeps tests that set it from running at once.
/// </summary>
[Collection("Assets")]
public sealed class LicenseTests : IClassFixture<LicenceServerStandIn>, IDisposable
{
    private const string Refused = "This license server is a stand-in: it refuses every request.";

    public LicenseTests(LicenceServerStandIn server)
    {
        // A fresh data folder per test, so a license.json saved in one test is never read by
        // another.
        Assets.DataDir = Directory.CreateTempSubdirectory("rendara-lic").FullName;
        // Reset for every test, because some tests point it at a closed or silent port.
        Environment.SetEnvironmentVariable("RENDARA_LICENSE_URL", server.Url);
    }

    public void Dispose() => Directory.Delete(Assets.DataDir!, true);

    /// <summary>
    /// lease_until is 7 days ahead in round-trip format, so the saved lease counts as valid
    /// offline.
    /// </summary>
    private static void SaveLicence() => File.WriteAllText(Path.Combine(Assets.DataDir!, "license.json"),
        "{\"token\":\"tok-1\",\"status\":\"active\",\"key\":\"RENDARA-AAAA-BBBB-CCCC\",\"lease_until\":\"" +
        DateTimeOffset.UtcNow.AddDays(7).ToString("o") + "\"}");

    [Fact]
    public async Task StartWithoutSavedLicenceNeedsKey()
    {
        Assert.Equal((License.Startup.NeedKey, (string?)null), await License.CheckAsync());
        Assert.False(License.HasValidOfflineLease());
    }

    [Fact]
    public async Task ActivationIsRefusedWithTheServersMessage()
    {
        // The key carries a trailing space. The refusal is still the server's own message.
        Assert.Equal((false, Refused), await License.ActivateAsync("RENDARA-AAAA-BBBB-CCCC "));
        Assert.False(License.HasKey);
    }

    [Fact]
    public async Task SavedLicenceTheServerRefusesIsInvalidAndLosesItsLease()
    {
        SaveLicence();
        Assert.True(License.HasValidOfflineLease());

        Assert.Equal((License.Startup.Invalid, Refused), await License.CheckAsync());
        Assert.False(License.HasValidOfflineLease());
        Assert.False(License.HasKey);
    }

    [Fact]
    public async Task SavedLicenceOfflineKeepsItsLease()
    {
        SaveLicence();
        Environment.SetEnvironmentVariable("RENDARA_LICENSE_URL", "http://127.0.0.1:" + ClosedPort() + "/");

        // Active with the reason it could not check: the saved lease decides, at start and in the watch
        Assert.Equal((License.Startup.Active, "Could not reach the license server. Check your internet connection."), await License.CheckAsync());
        Assert.True(License.HasValidOfflineLease());
    }

    [Fact]
    public async Task UnreachableServerGivesTheNetworkError()
    {
        Environment.SetEnvironmentVariable("RENDARA_LICENSE_URL", "http://127.0.0.1:" + ClosedPort() + "/");

        var (ok, message) = await License.ActivateAsync("RENDARA-AAAA-BBBB-CCCC");
        Assert.False(ok);
        Assert.Equal("Could not reach the license server. Check your internet connection.", message);
    }

    [Fact]
    public async Task SilentServerGivesTheTimeoutError()
    {
        using var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // The listener accepts connections but never answers, so activation waits out the 10 s
        // timeout.
        Environment.SetEnvironmentVariable("RENDARA_LICENSE_URL", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");

        var (ok, message) = await License.ActivateAsync("RENDARA-AAAA-BBBB-CCCC");
        Assert.False(ok);
        Assert.Equal(new LicAuth.LicAuthTimeoutException(TimeSpan.FromSeconds(10)).Message, message);
    }

    /// <summary>
    /// The port is freed at once so connections to it are refused. Another process could take it in
    /// the meantime.
    /// </summary>
    private static int ClosedPort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
}
