using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rendara.Core;

/// <summary>
/// One PDH query (pdh.dll) holding performance counters added by their English path.
/// Readings are taken from the last two Collect() calls; Get/GetArray look a counter
/// up by its path or its alias.
/// </summary>
public sealed class Pdh
{
    private const uint FmtDouble = 0x00000200, FmtNoCap100 = 0x00008000, MoreData = 0x800007D2;

    private readonly IntPtr _query;
    private readonly Dictionary<string, IntPtr> _counters = new(StringComparer.OrdinalIgnoreCase);

    public Pdh()
    {
        uint rc = PdhOpenQueryW(null, IntPtr.Zero, out _query);
        if (rc != 0) throw new InvalidOperationException("PdhOpenQuery failed: 0x" + rc.ToString("X8"));
    }

    ~Pdh() { if (_query != IntPtr.Zero) PdhCloseQuery(_query); }

    /// <summary>Adds a counter; false when this machine doesn't have it.</summary>
    public bool Add(string path, string? alias = null)
    {
        if (PdhAddEnglishCounterW(_query, path, IntPtr.Zero, out var counter) != 0) return false;
        _counters[path] = counter;
        if (alias != null) _counters[alias] = counter;
        return true;
    }

    public void Collect() => PdhCollectQueryData(_query);

    /// <summary>The counter's current value, or NaN when it is missing or has no valid data.</summary>
    public double Get(string path)
    {
        if (!_counters.TryGetValue(path, out var counter)) return double.NaN;
        if (PdhGetFormattedCounterValue(counter, FmtDouble | FmtNoCap100, out _, out var v) != 0) return double.NaN;
        return v.CStatus <= 1 ? v.Value : double.NaN;
    }

    /// <summary>Every instance of a wildcard counter as (instance name, value).</summary>
    public IReadOnlyList<KeyValuePair<string, double>> GetArray(string path)
    {
        var list = new List<KeyValuePair<string, double>>();
        if (!_counters.TryGetValue(path, out var counter)) return list;
        uint size = 0;
        if (PdhGetFormattedCounterArrayW(counter, FmtDouble | FmtNoCap100, ref size, out _, IntPtr.Zero) != MoreData || size == 0) return list;
        IntPtr buf = Marshal.AllocHGlobal((int)size);
        try
        {
            if (PdhGetFormattedCounterArrayW(counter, FmtDouble | FmtNoCap100, ref size, out uint count, buf) != 0) return list;
            int stride = Marshal.SizeOf<Item>();
            for (int i = 0; i < count; i++)
            {
                var item = Marshal.PtrToStructure<Item>(buf + i * stride);
                if (item.Value.CStatus <= 1)
                    list.Add(new(Marshal.PtrToStringUni(item.Name) ?? "", item.Value.Value));
            }
        }
        finally { Marshal.FreeHGlobal(buf); }
        return list;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct FmtValue { public uint CStatus; public double Value; }   // PDH_FMT_COUNTERVALUE (double member)

    [StructLayout(LayoutKind.Sequential)]
    private struct Item { public IntPtr Name; public FmtValue Value; }     // PDH_FMT_COUNTERVALUE_ITEM_W

    [DllImport("pdh.dll", CharSet = CharSet.Unicode)]
    private static extern uint PdhOpenQueryW(string? dataSource, IntPtr userData, out IntPtr query);

    [DllImport("pdh.dll", CharSet = CharSet.Unicode)]
    private static extern uint PdhAddEnglishCounterW(IntPtr query, string path, IntPtr userData, out IntPtr counter);

    [DllImport("pdh.dll")]
    private static extern uint PdhCollectQueryData(IntPtr query);

    [DllImport("pdh.dll")]
    private static extern uint PdhGetFormattedCounterValue(IntPtr counter, uint format, out uint type, out FmtValue value);

    [DllImport("pdh.dll", CharSet = CharSet.Unicode)]
    private static extern uint PdhGetFormattedCounterArrayW(IntPtr counter, uint format, ref uint bufferSize, out uint itemCount, IntPtr buffer);

    [DllImport("pdh.dll")]
    private static extern uint PdhCloseQuery(IntPtr query);
}
