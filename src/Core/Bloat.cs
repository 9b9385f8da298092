using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Rendara.Core;

/// <summary>Closes heavy background apps before a game: sync, meeting and helper apps; the
/// aggressive mode also closes browsers, chat and music apps.</summary>
public static class Bloat
{
    static readonly string[] Normal =
    {
        "OneDrive", "Teams", "ms-teams", "Skype", "PhoneExperienceHost", "YourPhone", "Widgets", "WidgetService",
        "Dropbox", "GoogleDriveFS", "CCXProcess", "Adobe Desktop Service", "AdobeCollabSync"
    };

    static readonly string[] Aggressive =
    {
        "chrome", "msedge", "firefox", "opera", "brave", "Discord", "Spotify", "Slack", "Telegram"
    };

    /// <summary>Ends the listed processes; returns the names of those it closed.</summary>
    public static List<string> Close(bool aggressive)
    {
        var closed = new List<string>();
        var names = new List<string>(Normal);
        if (aggressive) names.AddRange(Aggressive);
        foreach (var name in names)
        {
            bool any = false;
            foreach (var p in Process.GetProcessesByName(name))
            {
                // The app's own process is never killed, even if its name is on a list.
                try { if (p.Id != Environment.ProcessId) { p.Kill(); any = true; } }
                catch (Exception ex) { Log.Write("close " + name + ": " + ex.Message); }
                finally { p.Dispose(); }
            }
            // A name is reported once however many of its processes ended. Names whose kills all
            // failed are not reported.
            if (any) closed.Add(name);
        }
        return closed;
    }
}
