using System;
using Rendara.Core;
using Velopack;

namespace Rendara;

/// <summary>Startup update check through Velopack, on the feed RENDARA_UPDATE_URL names (or the product's).</summary>
public static class Update
{
    public static string Source =>
        Environment.GetEnvironmentVariable("RENDARA_UPDATE_URL") is { Length: > 0 } url ? url : "https://rendara.example/releases";

    /// <summary>true = an update is being applied and the process restarts into it.</summary>
    public static bool CheckAndApply()
    {
        try
        {
            var mgr = new UpdateManager(Source);
            if (!mgr.IsInstalled) return false;   // run from a build folder, not a Velopack install
            var info = mgr.CheckForUpdates();
            if (info == null) return false;
            mgr.DownloadUpdates(info);
            Log.Write("Updating to " + info.TargetFullRelease.Version);
            mgr.ApplyUpdatesAndRestart(info.TargetFullRelease);
            return true;
        }
        catch (Exception ex)
        {
            // Any exception is logged and counts as no update, so startup goes on.
            Log.Write("Update check failed: " + Log.Describe(ex));
            return false;
        }
    }
}
