/*
 * Keeps the licence state in step with a licence server and on disk: ActivateAsync posts the typed
 * key and saves the server's State to license.json, CheckAsync posts the saved token and rewrites
 * or deletes that file, and StartWatch repeats CheckAsync on a timer. The activate, check,
 * deactivate and incident requests go through Post, which adds the product name and a hashed
 * device id to the body. No member caches the state: each property and check reads license.json
 * again through Load, so a Store or Forget is seen by the next read.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Rendara.Core;

namespace Rendara.Licensing;

/// <summary>
/// The licence: activation, the start-up check, the revocation watch and the offline lease, kept with the
/// licence server (RENDARA_LICENSE_URL, the product's server by default). What it needs between starts
/// lives in license.json in the protected data folder.
/// </summary>
public static class License
{
    /// <summary>
    /// Active means the licence holds or could not be checked, NeedKey means nothing is saved, and
    /// Invalid means the server refused the saved licence and it was removed.
    /// </summary>
    public enum Startup { Active, NeedKey, Invalid }

    private const string Product = "rendara";
    /// <summary>
    /// Used as both the first delay and the period of the watch timer.
    /// </summary>
    private static readonly TimeSpan WatchEvery = TimeSpan.FromMinutes(30);
    /// <summary>
    /// Replaced by StartWatch, and disposed from its own callback once it reports a revocation.
    /// </summary>
    private static Timer? _watch;

    public static string BuyUrl => "https://rendara.example/buy";

    /// <summary>
    /// A set, non-empty RENDARA_LICENSE_URL wins; an empty one falls back to the built-in address.
    /// </summary>
    private static string BaseUrl =>
        Environment.GetEnvironmentVariable("RENDARA_LICENSE_URL") is { Length: > 0 } url ? url : "https://rendara.example/api/";

    /// <summary>
    /// Assets.DataDir must be set before any licence member runs, since every read and write goes
    /// through this path.
    /// </summary>
    private static string FilePath => Path.Combine(Assets.DataDir!, "license.json");

    /// <summary>
    /// Each of these re-reads and parses license.json, so a missing or unreadable file makes them
    /// report no licence.
    /// </summary>
    public static bool HasKey => Load() != null;
    public static bool IsTrial => Load()?.Trial ?? false;
    public static bool IsLifetime => Load()?.Lifetime ?? false;
    public static DateTime? ExpiresAtLocal => Load()?.ExpiresAt?.LocalDateTime;
    public static string LicenceStatus => Load()?.Status ?? "";
    public static string? KeyHint => Load()?.KeyHint;
    public static string? FullKey => Load()?.Key;
    public static (int Active, int Max) Devices => Load() is { } s ? (s.DevicesActive, s.DevicesMax) : (0, 0);

    public static string? TimeLeftText
    {
        get
        {
            // Example: an end 2.5 days ahead truncates to 2 and gives "2 days left", while an end
            // 5 hours ahead gives 0 and so "less than a day left".
            if (IsLifetime || ExpiresAtLocal is not { } end) return null;
            int days = (int)(end - DateTime.Now).TotalDays;
            if (end <= DateTime.Now) return "expired";
            return days == 0 ? "less than a day left" : days + (days == 1 ? " day left" : " days left");
        }
    }

    /// <summary>Start-up check of the saved licence. Offline it is Active with the reason it could not check, and the
    /// saved lease decides (HasValidOfflineLease).</summary>
    public static async Task<(Startup, string? failed)> CheckAsync()
    {
        var saved = Load();
        if (saved == null) return (Startup.NeedKey, null);
        try
        {
            // The body is empty here; Post adds the product and device, and the saved token goes
            // with it.
            var fresh = await Post<State>("v1/check", new(), saved.Token).ConfigureAwait(false);
            // A null reply leaves the saved state as it was.
            if (fresh != null)
            {
                // The token falls back to the saved one and the activation key is carried over, or
                // the save below would drop them.
                fresh.Token ??= saved.Token;
                fresh.Key = saved.Key;
                Store(fresh);
            }
            return (Startup.Active, null);
        }
        catch (LicAuth.LicAuthException ex) when (!ex.IsTransport && ex.Status < 500)
        {
            // Only a non-transport refusal with a status below 500 (say 403) removes the saved
            // licence; transport errors and 500-range statuses fall to the offline branch.
            Forget();
            return (Startup.Invalid, ex.Message);
        }
        catch (Exception ex)
        {
            Log.Write("License check offline: " + Log.Describe(ex));
            // The status stays Active and carries the reason, so the caller decides by the lease.
            return (Startup.Active, ex.Message);
        }
    }

    /// <summary>
    /// False when nothing is saved or there is no lease; the lease must end strictly after the
    /// current UTC time.
    /// </summary>
    public static bool HasValidOfflineLease() => Load() is { LeaseUntil: { } until } && until > DateTimeOffset.UtcNow;

    public static async Task<(bool ok, string message)> ActivateAsync(string key)
    {
        // The trimmed key is both sent and saved.
        key = key.Trim();
        try
        {
            // Activation sends no token, and a null reply becomes an exception so it is returned
            // as a failure with a message.
            var s = await Post<State>("v1/activate", new() { ["key"] = key }, null).ConfigureAwait(false)
                    ?? throw new InvalidDataException("The license server sent an empty answer.");
            s.Key = key;
            Store(s);
            return (true, "");
        }
        catch (Exception ex)
        {
            Log.Write("License activation failed: " + Log.Describe(ex));
            return (false, ex.Message);
        }
    }

    /// <summary>Stores the full key on this device (or switches to another licence) by activating it.</summary>
    public static Task<(bool ok, string message)> RememberKeyAsync(string key) => ActivateAsync(key);

    public static async Task DeactivateAsync()
    {
        var s = Load();
        if (s == null) return;
        try { await Post<JsonElement>("v1/deactivate", new(), s.Token).ConfigureAwait(false); }
        catch (Exception ex) { Log.Write("License deactivation failed: " + Log.Describe(ex)); }
        // The local state is deleted whether or not the server accepted the deactivation.
        Forget();
    }

    public static async Task<(bool ok, string? code, string error)> SupportCodeAsync()
    {
        try
        {
            // This request goes to SupportCodeClient directly, without the product and device
            // fields that Post adds.
            var r = await SupportCodeClient.RequestSupportCodeAsync(BaseUrl, Product, Load()?.Token!).ConfigureAwait(false);
            // Success needs a non-empty code; a reply without one is reported as a failure.
            return r is { Code.Length: > 0 } ? (true, r.Code, "") : (false, null, "The license server sent no support code.");
        }
        catch (Exception ex)
        {
            Log.Write("Support code failed: " + Log.Describe(ex));
            return (false, null, ex.Message);
        }
    }

    /// <summary>Re-checks the licence every 30 minutes; a refusal (or a licence gone, or offline past the lease) calls
    /// onRevoked, on a pool thread.</summary>
    public static void StartWatch(Action<string> onRevoked)
    {
        // Disposing the old timer first keeps a single watch running across repeated calls.
        _watch?.Dispose();
        _watch = new Timer(async _ =>
        {
            var (st, why) = await CheckAsync().ConfigureAwait(false);
            // A check that succeeded online passes, and so does an offline check while the lease
            // holds; an Invalid, a NeedKey (file gone) or offline past the lease goes on to
            // revoke.
            if (st == Startup.Active && (why == null || HasValidOfflineLease())) return;
            // The timer is stopped before onRevoked runs, so later ticks stop checking.
            _watch?.Dispose();
            onRevoked(why ?? "");
        }, null, WatchEvery, WatchEvery);
    }

    public static void Report(LicAuth.IncidentKind kind, string detail) =>
        Fire("v1/incident", new() { ["kind"] = kind.ToString(), ["detail"] = detail });

    /// <summary>Fire-and-forget request with the licence's token; a failure is only logged.</summary>
    internal static void Fire(string path, Dictionary<string, object?> body)
    {
        // Runs on the thread pool and is not awaited, so the caller sees neither a result nor an
        // error.
        _ = Task.Run(async () =>
        {
            try { await Post<JsonElement>(path, body, Load()?.Token).ConfigureAwait(false); }
            catch (Exception ex) { Log.Write("License " + path + " failed: " + Log.Describe(ex)); }
        });
    }

    private static Task<T?> Post<T>(string path, Dictionary<string, object?> body, string? token)
    {
        body[aba.ahi.fg()] = Product;
        // These fields are written into the caller's dictionary, so a body passed in comes back
        // with them added.
        body["device"] = DeviceId();
        return SupportCodeClient.PostAsync<T>(BaseUrl, path, body, token, CancellationToken.None);
    }

    private static string DeviceId()
    {
        // Uses the Windows MachineGuid when it can be read, and the machine name elsewhere or when
        // it is missing.
        string? id = OperatingSystem.IsWindows()
            ? Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string
            : null;
        // The identifier is hashed with SHA-256 and sent as 64 upper-case hex characters, so the
        // raw value never leaves the device.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(id ?? Environment.MachineName)));
    }

    private static State? Load()
    {
        // A missing file gives null quietly; a read or JSON error is logged and also treated as no
        // licence.
        try { return File.Exists(FilePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(FilePath)) : null; }
        catch (Exception ex) { Log.Write("License state unreadable: " + Log.Describe(ex)); return null; }
    }

    /// <summary>
    /// Overwrites the whole file, and a write error is not caught here.
    /// </summary>
    private static void Store(State s) => File.WriteAllText(FilePath, JsonSerializer.Serialize(s));

    private static void Forget()
    {
        try { File.Delete(FilePath); }
        catch (Exception ex) { Log.Write("License state not removed: " + Log.Describe(ex)); }
    }

    /// <summary>The licence as the server sends it (activate, check) and as it is saved, plus the key typed here.</summary>
    private sealed class State
    {
        [JsonPropertyName("token")] public string? Token { get; set; }
        [JsonPropertyName("status")] public string Status { get; set; } = "";
        [JsonPropertyName("trial")] public bool Trial { get; set; }
        [JsonPropertyName("lifetime")] public bool Lifetime { get; set; }
        [JsonPropertyName("expires_at")] public DateTimeOffset? ExpiresAt { get; set; }
        [JsonPropertyName("key_hint")] public string? KeyHint { get; set; }
        [JsonPropertyName("devices_active")] public int DevicesActive { get; set; }
        [JsonPropertyName("devices_max")] public int DevicesMax { get; set; }
        /// <summary>
        /// Set by the server; HasValidOfflineLease compares it with the current UTC time.
        /// </summary>
        [JsonPropertyName("lease_until")] public DateTimeOffset? LeaseUntil { get; set; }
        /// <summary>
        /// Filled in locally from the typed key after activation, then carried forward by each
        /// check.
        /// </summary>
        [JsonPropertyName("key")] public string? Key { get; set; }
    }
}
