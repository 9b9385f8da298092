namespace Rendara.Pages;

/// <summary>Product name and the names the welcome overlay puts into its texts.</summary>
public static class AppConfig
{
    /// <summary>
    /// As consts, these values are compiled into every caller, so changing one means rebuilding its
    /// users.
    /// </summary>
    public const string AppName = "Rendara";
    public const string PinnedPower = "Pins";
    public const string GpuScheduling = "HwSchMode";
}
