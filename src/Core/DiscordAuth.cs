using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Rendara.Licensing;

namespace Rendara.Core;

/// <summary>
/// Discord sign-in (OAuth2 in the browser, back to a loopback page) and the linked account kept in the
/// settings. Linking needs the product's Discord application id, RENDARA_DISCORD_CLIENT_ID.
/// </summary>
public static class DiscordAuth
{
    /// <summary>
    /// This must exactly match the redirect URI registered for the Discord application. It is sent
    /// again in the token request.
    /// </summary>
    private const string RedirectUri = "http://127.0.0.1:53790/discord/callback/";
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };

    private static string? ClientId => Environment.GetEnvironmentVariable("RENDARA_DISCORD_CLIENT_ID");

    public static bool IsConfigured => !string.IsNullOrEmpty(ClientId);

    public static bool Linked => !string.IsNullOrEmpty(App.Set?.App?.DiscordUsername);

    public static string DisplayName() => App.Set?.App?.DiscordUsername ?? "";

    public sealed class DiscordUser
    {
        public string Username { get; init; } = "";
        public byte[]? Avatar { get; init; }
    }

    /// <summary>Opens Discord's sign-in page and waits for its answer; null when it was refused.</summary>
    public static async Task<DiscordUser?> LoginAsync(CancellationToken ct)
    {
        // A random state ties the callback to this sign-in. A callback with any other state yields
        // no code.
        string state = Guid.NewGuid().ToString("N");
        using var listener = new HttpListener();
        listener.Prefixes.Add(RedirectUri);
        listener.Start();
        Process.Start(new ProcessStartInfo("https://discord.com/oauth2/authorize?response_type=code&scope=identify&client_id=" +
            Uri.EscapeDataString(ClientId ?? "") + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri) + "&state=" + state) { UseShellExecute = true });
        HttpListenerContext ctx;
        // Cancelling stops the listener, which makes GetContextAsync throw. That error is then
        // rethrown as OperationCanceledException.
        using (ct.Register(listener.Stop))
        {
            try { ctx = await listener.GetContextAsync().ConfigureAwait(false); }
            catch (Exception) when (ct.IsCancellationRequested) { throw new OperationCanceledException(ct); }
        }
        // A wrong or missing state, or a refusal that carries no code, gives null.
        string? code = ctx.Request.QueryString["state"] == state ? ctx.Request.QueryString["code"] : null;
        byte[] page = Encoding.UTF8.GetBytes("<html><body style=\"font-family:sans-serif\">You can close this tab and return to Rendara.</body></html>");
        ctx.Response.ContentType = "text/html; charset=utf-8";
        // The page is answered before the code is checked, so the browser tab always gets a reply.
        await ctx.Response.OutputStream.WriteAsync(page, ct).ConfigureAwait(false);
        ctx.Response.Close();
        if (code == null) return null;

        // Exchanges the code for a token. redirect_uri must equal the one sent in the authorize
        // request.
        using var tokenReply = await Http.PostAsync("https://discord.com/api/oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = ClientId ?? "", ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = RedirectUri
        }), ct).ConfigureAwait(false);
        if (!tokenReply.IsSuccessStatusCode) return null;
        using var token = JsonDocument.Parse(await tokenReply.Content.ReadAsStringAsync(ct).ConfigureAwait(false));

        using var meRequest = new HttpRequestMessage(HttpMethod.Get, "https://discord.com/api/users/@me");
        // GetProperty throws if the token reply has no access_token.
        meRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.RootElement.GetProperty("access_token").GetString());
        using var meReply = await Http.SendAsync(meRequest, ct).ConfigureAwait(false);
        if (!meReply.IsSuccessStatusCode) return null;
        using var me = JsonDocument.Parse(await meReply.Content.ReadAsStringAsync(ct).ConfigureAwait(false));
        string id = me.RootElement.GetProperty("id").GetString() ?? "";
        byte[]? avatar = null;
        // The avatar is null for accounts without one. GetString then returns null and the
        // download is skipped.
        if (me.RootElement.TryGetProperty("avatar", out var hash) && hash.GetString() is { } h)
        {
            // A failed avatar download is logged and sign-in goes on without it. Cancellation
            // through ct still propagates.
            try { avatar = await Http.GetByteArrayAsync("https://cdn.discordapp.com/avatars/" + id + "/" + h + ".png?size=128", ct).ConfigureAwait(false); }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException && !ct.IsCancellationRequested) { Log.Write("[discord] avatar: " + Log.Describe(ex)); }
        }
        return new DiscordUser { Username = me.RootElement.GetProperty("username").GetString() ?? "", Avatar = avatar };
    }

    /// <summary>Keeps the signed-in account (name and avatar) in the settings.</summary>
    public static void Save(DiscordUser user)
    {
        string? cache = null;
        if (user.Avatar != null)
        {
            cache = Path.Combine(Assets.DataDir!, "discord-avatar.png");
            try { File.WriteAllBytes(cache, user.Avatar); }
            catch (Exception ex) { cache = null; Log.Write("[discord] avatar: " + Log.Describe(ex)); }
        }
        App.Set.App.DiscordUsername = user.Username;
        App.Set.App.DiscordAvatarCache = cache;
        App.Set.Save();
    }

    public static ImageSource? LoadCachedAvatar(string? cachePath)
    {
        if (string.IsNullOrEmpty(cachePath) || !File.Exists(cachePath)) return null;
        try
        {
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole file at EndInit, so the file is not left locked. Freeze lets
            // the image be used from other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(cachePath);
            image.EndInit();
            image.Freeze();
            return image;
        }
        catch (Exception ex) { Log.Write("[discord] avatar: " + Log.Describe(ex)); return null; }
    }
}

/// <summary>Tells the licence server which Discord account is linked to this licence.</summary>
public static class LinkReport
{
    /// <summary>
    /// Sends the current display name, which is an empty string when no account is linked.
    /// </summary>
    public static void Send() =>
        License.Fire("v1/discord/link", new() { ["discord_username"] = DiscordAuth.DisplayName() });
}
