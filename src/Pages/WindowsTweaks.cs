namespace Rendara.Pages;

/// <summary>Registry key holding the Windows version (DisplayVersion).</summary>
public static class WindowsTweaks
{
    /// <summary>
    /// The value includes the hive name, so it is a full key name and not a path below a root key.
    /// </summary>
    public const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
}
