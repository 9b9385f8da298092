namespace Rendara.Core;

// Texts, defaults and ids of the session tracker, alerts, scheduler and settings in App.Core.cs.
public sealed class self_strings
{
    /// <summary>
    /// The single shared instance is created once, when the type is first used. Instance() always
    /// returns that same object.
    /// </summary>
    private static readonly self_strings _instance = new();
    public static self_strings Instance() => _instance;

    /// <summary>
    /// Str195 holds a #RRGGBB hex colour string. Keep the leading '#' and six hex digits, or colour
    /// parsing rejects it.
    /// </summary>
    public string Str185() => "Compact";
    public string Str195() => "#8B5CF6";
    public string Str4085() => "true";
    public string Str4086() => "false";
    public string Str4239() => "";
    public string Str4240() => "Session tracker: ";
    public string Str4241() => "Game session started: ";
    public string Str4242() => "Session too short, not saved: ";
    public string Str4243() => " (";
    public string Str4244() => " min)";
    public string Str4245() => "Session saved: ";
    public string Str4246() => ": ";
    public string Str4247() => " min, avg ";
    public string Str4248() => " FPS";
    public string Str4249() => "cpu-temp";
    public string Str4250() => "CPU is running hot: ";
    public string Str4251() => " °C (alert at ";
    public string Str4252() => " °C)";
    public string Str4253() => "gpu-temp";
    public string Str4254() => "GPU is running hot: ";
    public string Str4255() => " °C (alert at ";
    public string Str4256() => " °C)";
    public string Str4257() => "ram";
    public string Str4258() => "Memory is almost full: ";
    public string Str4259() => "% in use";
    public string Str4260() => "handles:";
    public string Str4261() => " holds ";
    /// <summary>
    /// "N0" is a .NET numeric format: group separators and no decimals. For example, 12345 becomes
    /// "12,345" under an English culture.
    /// </summary>
    public string Str4262() => "N0";
    public string Str4263() => " handles and may be leaking. Restart it to free them.";
    public string Str4264() => "Alert: ";
    public string Str4265() => "Auto free RAM at ";
    public string Str4266() => "%: freed ";
    public string Str4267() => " MB";
    public string Str4268() => "RAM was at ";
    public string Str4269() => "%, freed ";
    public string Str4270() => " MB automatically";
    public string Str4271() => "Auto free RAM failed: ";
    public string Str4272() => "safe";
    public string Str4273() => "id";
    public string Str4274() => "";
    public string Str4275() => "Scheduled clean";
    public string Str4276() => "ids";
    public string Str4277() => "Scheduled clean freed ";
    public string Str4278() => "cleaned";
    public string Str4279() => "";
    public string Str4280() => "Scheduled clean failed: ";
    public string Str4281() => "";
    public string Str4282() => "";
}

// Engine script names used by App.Core.cs.
public sealed class self_queries
{
    /// <summary>
    /// Same single-instance pattern as self_strings. Every call returns the one object built at
    /// type initialisation.
    /// </summary>
    private static readonly self_queries _instance = new();
    public static self_queries Instance() => _instance;

    public string QuGameProfilesFull() => "game_profiles";
    public string DoClean() => "silent_filter_clean";
}
