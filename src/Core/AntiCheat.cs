using System;
using System.Collections.Generic;

namespace Rendara.Core;

/// <summary>
/// Games guarded by anti-cheat (the presets that name one; the overlays' safe mode uses the
/// same rule) and the anti-cheat services themselves. Such processes are never killed, and
/// protected games are never pinned to cores.
/// </summary>
public static class AntiCheat
{
    // anti-cheat services and their helpers: Vanguard, Easy Anti-Cheat, BattlEye, FACEIT,
    // EA Javelin, PunkBuster, ACE, nProtect GameGuard
    static readonly HashSet<string> Services = new(StringComparer.OrdinalIgnoreCase)
    {
        "vgc", "vgtray", "EasyAntiCheat", "EasyAntiCheat_EOS", "BEService", "BEService_x64", "FACEIT", "FACEITService",
        "EAAntiCheat.GameService", "PnkBstrA", "PnkBstrB", "SGuard64", "SGuardSvc64", "GameMon", "GameMon64"
    };

    /// <summary>The preset names an anti-cheat (not just its scripting backend, il2cpp or mono).</summary>
    public static bool Guards(GamePreset g)
    {
        // A null AntiCheat counts as empty, so a preset without one is never guarded.
        string ac = g.AntiCheat ?? "";
        // The same field can hold a scripting backend instead, so values starting with il2cpp or
        // mono do not count as an anti-cheat.
        return ac.Length > 0 && !ac.StartsWith("il2cpp", StringComparison.OrdinalIgnoreCase) && !ac.StartsWith("mono", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The process (name with or without ".exe") is a preset game that names an anti-cheat.</summary>
    public static bool IsProtected(string exe)
    {
        if (string.IsNullOrEmpty(exe)) return false;
        // The extension is stripped so the name can be compared with the preset Exe values.
        if (exe.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) exe = exe[..^4];
        foreach (var g in GamePreset.All)
            if (Guards(g) && string.Equals(g.Exe, exe, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }

    /// <summary>Pids of running anti-cheat services and protected games.</summary>
    public static HashSet<int> GamePids()
    {
        var pids = new HashSet<int>();
        foreach (var p in ProcSnap.Take())
            if (p.Name != null && (Services.Contains(p.Name) || IsProtected(p.Name))) pids.Add(p.Pid);
        return pids;
    }
}
