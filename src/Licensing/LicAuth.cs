/*
 * Defines the JSON shape of a support-code reply and the exceptions that report licence-server
 * failures. SupportCodeClient deserializes replies into SupportCodeResult and throws these
 * exceptions; the timeout and network subclasses carry status 0 with IsTransport set.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Rendara.Licensing;

/// <summary>Support code result model</summary>
public sealed class SupportCodeResult
{
    /// <summary>
    /// Property names follow the server's snake_case JSON keys; ExpiresInSeconds stays 0 when its
    /// key is absent.
    /// </summary>
    [JsonPropertyName("code")] public string Code { get; set; } = aba.ahi.a();
    [JsonPropertyName("expires_in_seconds")] public int ExpiresInSeconds { get; set; }
}

/// <summary>Licence server errors and incident kinds</summary>
public static class LicAuth
{
    public enum IncidentKind { TrustTampered }

    /// <summary>The licence server refused a request, or could not be reached (IsTransport).</summary>
    public class LicAuthException : Exception
    {
        public int Status { get; }
        public string Code { get; }
        public string? RequestId { get; }
        public int? RetryAfterSeconds { get; }
        public bool IsTransport { get; }

        /// <summary>
        /// Status is the HTTP status for refusals and 0 for transport failures; SupportCodeClient
        /// fills RetryAfterSeconds only from a delta-seconds Retry-After header.
        /// </summary>
        public LicAuthException(int status, string message, string code, string? requestId, int? retryAfterSeconds, Exception? inner, bool isTransport)
            : base(message, inner)
        {
            Status = status; Code = code; RequestId = requestId; RetryAfterSeconds = retryAfterSeconds; IsTransport = isTransport;
        }
    }

    public sealed class LicAuthTimeoutException : LicAuthException
    {
        /// <summary>
        /// The seconds count is truncated by the int cast, so a 10.9 s timeout reads as 10.
        /// </summary>
        public LicAuthTimeoutException(TimeSpan timeout)
            : base(0, "The license server did not answer within " + (int)timeout.TotalSeconds + " seconds. Try again.", "timeout", null, null, null, true) { }
    }

    public sealed class LicAuthNetworkException : LicAuthException
    {
        public LicAuthNetworkException(string message, Exception inner)
            : base(0, message, "network", null, null, inner, true) { }
    }
}
