using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;

namespace Rendara.Core;

/// <summary>
/// Logical CPU layout read once from GetLogicalProcessorInformationEx: the affinity mask of all
/// CPUs, the performance cores of a hybrid CPU and the CPUs sharing the largest L3 cache.
/// Masks fit one processor group, so pinning is only offered where every CPU is in group 0.
/// </summary>
public static class CpuTopology
{
    /// <summary>All logical CPUs sit in one group of at most 64, so one affinity mask covers them.</summary>
    public static bool Supported { get; }
    public static int Count { get; }
    public static long AllMask { get; }
    /// <summary>CPUs of the fastest core class on a hybrid CPU (P-cores); 0 when all cores are alike.</summary>
    public static long PerformanceMask { get; }
    /// <summary>CPUs sharing the largest L3 cache when L3 caches differ (e.g. the V-Cache die); 0 when uniform.</summary>
    public static long CacheMask { get; }

    public static int Bits(long mask) => BitOperations.PopCount((ulong)mask);

    static CpuTopology()
    {
        try
        {
            var cores = new List<(byte Class, long Mask)>();
            var l3 = new List<(uint Size, long Mask)>();
            bool otherGroup = false;
            // The offsets follow the comment on Walk. A non-zero group number on any core marks
            // the machine as multi-group.
            Walk(0, p => { cores.Add((Marshal.ReadByte(p, 9), Marshal.ReadInt64(p, 32))); otherGroup |= Marshal.ReadInt16(p, 40) != 0; });
            // Only level-3 caches are kept.
            Walk(2, p => { if (Marshal.ReadByte(p, 8) == 3) l3.Add(((uint)Marshal.ReadInt32(p, 12), Marshal.ReadInt64(p, 40))); });

            long all = 0;
            foreach (var c in cores) all |= c.Mask;
            AllMask = all;
            Count = Bits(all);
            // One active group is also required, because the masks describe group 0 only.
            Supported = !otherGroup && Count > 0 && GetActiveProcessorGroupCount() == 1;

            // The highest efficiency class is treated as the fast cores. If every core has the
            // same class, PerformanceMask stays 0.
            byte top = 0, low = byte.MaxValue;
            foreach (var c in cores) { top = Math.Max(top, c.Class); low = Math.Min(low, c.Class); }
            if (top != low) foreach (var c in cores) if (c.Class == top) PerformanceMask |= c.Mask;

            uint big = 0, small = uint.MaxValue;
            foreach (var c in l3) { big = Math.Max(big, c.Size); small = Math.Min(small, c.Size); }
            // For example, with one 96 MB and one 32 MB L3, CacheMask gets the CPUs of the 96 MB
            // cache. If this block throws, every property stays 0 and Supported stays false.
            if (big != small) foreach (var c in l3) if (c.Size == big) CacheMask |= c.Mask;
        }
        catch (Exception ex) { Log.Write("cpu topology: " + ex.Message); }
    }

    // Calls back with a pointer to each SYSTEM_LOGICAL_PROCESSOR_INFORMATION_EX record of one relation
    // (0 = processor core: EfficiencyClass @9, GroupMask @32/@40; 2 = cache: Level @8, CacheSize @12, GroupMask @40).
    private static void Walk(int relation, Action<IntPtr> each)
    {
        uint len = 0;
        // The first call only reports the needed buffer size in len.
        GetLogicalProcessorInformationEx(relation, IntPtr.Zero, ref len);
        if (len == 0) return;
        IntPtr buf = Marshal.AllocHGlobal((int)len);
        try
        {
            if (!GetLogicalProcessorInformationEx(relation, buf, ref len)) return;
            // Records differ in length, so the walk advances by each record's own size, read at
            // offset 4.
            for (long off = 0; off < len;)
            {
                IntPtr p = buf + (int)off;
                each(p);
                off += Marshal.ReadInt32(p, 4);
            }
        }
        finally { Marshal.FreeHGlobal(buf); }
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GetLogicalProcessorInformationEx(int relation, IntPtr buffer, ref uint length);

    [DllImport("kernel32.dll")]
    private static extern ushort GetActiveProcessorGroupCount();
}
