/*
 * Sends JSON POSTs to the licence server and maps the replies. RequestSupportCodeAsync wraps the
 * product in a one-entry body and calls PostAsync. PostAsync checks the base URL, adds an Accept
 * header, an optional Authorization header and JSON content, then sends through one shared
 * HttpClient under a 10-second deadline per request. Status 400 and above becomes
 * LicAuthException, a timeout or HttpRequestException becomes a transport subclass, and any other
 * reply is deserialized into T.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace Rendara.Licensing;

internal static class SupportCodeClient
{
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Redirects are not followed. The client's own timeout is disabled so that the linked token in
    /// PostAsync is the only deadline; otherwise HttpClient's default timeout would raise its own
    /// cancellation.
    /// </summary>
    private static readonly HttpClient Http = new(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = Timeout.InfiniteTimeSpan };

    /// <summary>
    /// The result is null when the server answers with an empty body, because PostAsync then
    /// returns default.
    /// </summary>
    public static Task<SupportCodeResult> RequestSupportCodeAsync(string baseUrl, string product, string token, CancellationToken ct = default)
    {
        var body = new Dictionary<string, object?> { [aba.ahi.fg()] = product };
        return PostAsync<SupportCodeResult>(baseUrl, aba.ahi.fH(), body, token, ct);
    }

    internal static async Task<T?> PostAsync<T>(string baseUrl, string path, object body, string? token, CancellationToken ct)
    {
        // Trailing slashes are removed from the base URL before a fixed suffix is appended. The
        // endpoint path is then resolved against that URI using Uri's relative-resolution rules.
        Uri uri = new(baseUrl.TrimEnd('/') + aba.ahi.xK());
        bool isLocal = uri.Host == aba.ahi.xk() || uri.Host == aba.ahi.xL() || uri.Host == aba.ahi.xl();
        // Any other scheme is rejected unless the host is one of the three tested in isLocal; this
        // check runs before any request is built.
        if (uri.Scheme != aba.ahi.xM() && !isLocal)
        {
            throw new ArgumentException(aba.ahi.xm());
        }
        using HttpRequestMessage request = new(HttpMethod.Post, new Uri(uri, path));
        request.Headers.Accept.ParseAdd(aba.ahi.xN());
        if (token != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue(aba.ahi.xn(), token);
        }
        request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, aba.ahi.xN());
        using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(RequestTimeout);
        string text;
        HttpResponseMessage httpResponseMessage;
        try
        {
            httpResponseMessage = await Http.SendAsync(request, cts.Token).ConfigureAwait(continueOnCapturedContext: false);
            text = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            throw new LicAuth.LicAuthTimeoutException(RequestTimeout);
        }
        catch (HttpRequestException ex)
        {
            throw new LicAuth.LicAuthNetworkException(aba.ahi.xO(), ex);
        }
        using (httpResponseMessage)
        {
            if ((int)httpResponseMessage.StatusCode >= 400)
            {
                // These defaults stay when the body is not JSON or lacks the fields. The code is a
                // prefix followed by the status, so 429 gives that prefix plus 429.
                string message = aba.ahi.xo();
                string code = aba.ahi.xP() + (int)httpResponseMessage.StatusCode;
                string? requestId = null;
                try
                {
                    JsonDocument jsonDocument = JsonDocument.Parse(text);
                    try
                    {
                        JsonElement rootElement = jsonDocument.RootElement;
                        // The error details sit in a nested object. Each field found there
                        // overrides its default, but a JSON null keeps the default message and
                        // code.
                        if (rootElement.TryGetProperty(aba.ahi.Ir(), out var property))
                        {
                            if (property.TryGetProperty(aba.ahi.xp(), out var value))
                            {
                                message = value.GetString() ?? message;
                            }
                            if (property.TryGetProperty(aba.ahi.xQ(), out value))
                            {
                                code = value.GetString() ?? code;
                            }
                            if (property.TryGetProperty(aba.ahi.xq(), out value))
                            {
                                requestId = value.GetString();
                            }
                        }
                    }
                    finally
                    {
                        jsonDocument.Dispose();
                    }
                }
                catch (JsonException)
                {
                }
                // Only the delta form of Retry-After is used, so "Retry-After: 120" gives 120. A
                // date-form header, or no header, leaves RetryAfterSeconds null.
                TimeSpan? delta = httpResponseMessage.Headers.RetryAfter?.Delta;
                int? retryAfterSeconds = delta.HasValue ? (int)delta.GetValueOrDefault().TotalSeconds : null;
                throw new LicAuth.LicAuthException((int)httpResponseMessage.StatusCode, message, code, requestId, retryAfterSeconds, null, false);
            }
            // An empty success body yields default(T) instead of a deserialization error.
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(text);
        }
    }
}
