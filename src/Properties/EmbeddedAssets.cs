namespace Rendara.Properties;

/// <summary>Pack URIs of the images built into the assembly as resources.</summary>
public static class EmbeddedAssets
{
    /// <summary>
    /// This pack URI resolves only if logo.png is compiled as a Resource of the Rendara assembly.
    /// </summary>
    public const string LogoPng = "pack://application:,,,/Rendara;component/Assets/logo.png";
}
