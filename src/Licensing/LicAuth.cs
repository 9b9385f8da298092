using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Rendara.Licensing;

/// <summary>Support code result model</summary>
public sealed class SupportCodeResult
{
    [JsonPropertyName("code")] public string Code { get; set; } = aba.ahi.a();
    [JsonPropertyName("expires_in_seconds")] public int ExpiresInSeconds { get; set; }
}
