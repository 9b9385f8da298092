namespace Rendara.Pages;

/// <summary>Texts, badge tones, button kinds and glyphs of the Profile page.</summary>
public static class Loc
{
    // page and sections
    public const string Profile = "Profile";
    public const string ProfileSub = "Your account and license";
    public const string Account = "Account";
    public const string Licence = "License";

    // badge tones (Ui.Badge), button kinds (Ui.Btn), text colour (Ui.B)
    public const string Muted = "dim";
    public const string Warning = "warn";
    public const string Holo = "info";
    public const string Success = "good";
    /// <summary>
    /// Small and Accent are style keys and must match App.xaml.
    /// </summary>
    public const string Small = "GhostButton";
    public const string Accent = "AccentButton";
    /// <summary>
    /// Passed to Ui.B as an #RRGGBB colour, not as a resource key.
    /// </summary>
    public const string TextSecondary = "#908BA4";

    // glyphs (Segoe Fluent Icons); LicenceKey is also the key box placeholder
    public const string Discord = "\uE77B";
    public const string Devices = "\uE772";
    public const string LicenceKey = "License key";

    // header
    public const string UserBadge = "?";
    public const string NoLicence = "No license";
    public const string Trial = "Trial";
    public const string Lifetime = "Lifetime";
    /// <summary>
    /// The leading space and dot let it follow the status text directly.
    /// </summary>
    public const string ExpiresPrefix = " · expires ";
    /// <summary>
    /// Day without a leading zero, abbreviated month name in the current culture, and a four-digit
    /// year.
    /// </summary>
    public const string DateFormat = "d MMM yyyy";
    public const string StatusNone = "No license";
    public const string StatusTrial = "Trial";
    public const string StatusActive = "Active";
    public const string StatusExpiring = "Expiring";
    public const string StatusExpired = "Expired";
    public const string StatusLifetime = "Lifetime";
    public const string StatusIncomplete = "Incomplete";

    // Discord
    public const string DiscordLinked = "Linked as ";
    public const string LinkedSuffix = ".";
    public const string DiscordNoHwid = "Discord not linked";
    public const string DescWaiting = "Finish signing in with Discord in your browser…";
    public const string Cancel = "Cancel";
    public const string DescUnlink = "Your Discord account is linked. Sign in again to link another one.";
    public const string Unlink = "Relink";
    public const string DescNotConfigured = "Discord linking is not available in this build.";
    public const string Link = "Link";
    public const string DescLink = "Link your Discord account to this license.";
    public const string LinkFailedHttp = "Discord sign-in did not finish. Try again.";
    /// <summary>
    /// Prefix for log lines, not for text shown in the window.
    /// </summary>
    public const string LinkLogPrefix = "[discord] link: ";
    public const string LinkFailedGeneric = "Could not link Discord. Try again.";

    // license key
    public const string EmptyNoKeyTitle = "No license key";
    public const string EmptyNoKeyDesc = "Activate Rendara with a key to see it here.";
    public const string Show = "Show";
    public const string Hide = "Hide";
    public const string Copy = "Copy";
    public const string Apply = "Apply";
    public const string Active = "Active license";
    public const string DescObfuscated = "Hidden for privacy. Use Show to reveal it.";
    public const string DescPartialKey = "Only the start of your key is stored on this device.";
    public const string DescPartialDevice = "Save the full key";
    public const string DescSwitchKey = "Enter the full key to store it, or another key to switch.";
    public const string DescSeats = "Devices";
    public const string DevicesSuffix = " devices";
    /// <summary>
    /// Appended after the visible start of the key to stand in for the hidden rest.
    /// </summary>
    public const string KeyMaskTail = "-••••-••••";
    public const string ToastCopiedKey = "License key copied.";
    public const string ToastCopyFailed = "Could not copy the key.";
    public const string ToastEnterKey = "Enter your license key first.";
    public const string ActApplying = "Applying…";
    public const string OpActivationFailed = "Activation failed.";
    /// <summary>
    /// Ends in ": " so the error message can follow it.
    /// </summary>
    public const string OpManualApplyFailed = "Manual key apply failed: ";
    public const string ToastPartialSaved = "License key saved on this device.";
}
