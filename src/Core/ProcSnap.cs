/*
 * Lists the running processes by asking the native system for one packed block of process records.
 * It walks that block into ProcInfo objects holding name, pid, thread and handle counts, combined
 * CPU ticks and working set. One unmanaged buffer is kept across calls and grown on demand, so the
 * lock serializes callers, while each call builds a new list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rendara.Core;

/// <summary>Per-process snapshot with CPU time — used by the Game Profile watcher to see WHICH
/// apps are open and to close leaking ones.</summary>
public static class ProcSnap
{
    static nint _buf = IntPtr.Zero;
    static int _cap = 0;
    static readonly object _lock = new object();

    public static List<ProcInfo> Take()
    {
        lock (_lock)
        {
            var list = new List<ProcInfo>(400);
            // The first call allocates 1 MiB, and later calls reuse that buffer.
            if (_cap == 0) { _cap = 1 << 20; _buf = Marshal.AllocHGlobal(_cap); }
            uint status;
            int needed;
            while ((status = NtQuerySystemInformation(5, _buf, _cap, out needed)) == 0xC0000004) // STATUS_INFO_LENGTH_MISMATCH
            {
                Marshal.FreeHGlobal(_buf);
                // Retry until the data fits. For example, cap 1 MiB and needed 1.5 MiB gives max(2
                // MiB, 1.5 MiB + 64 KiB) = 2 MiB, which leaves headroom for processes started
                // between calls.
                _cap = Math.Max(_cap * 2, needed + 65536);
                _buf = Marshal.AllocHGlobal(_cap);
            }
            // Any other failure status returns an empty list instead of throwing.
            if (status != 0) return list;

            long off = 0;
            while (true)
            {
                var p = IntPtr.Add(_buf, (int)off);
                int next = Marshal.ReadInt32(p, 0);
                var info = new ProcInfo
                {
                    Threads = Marshal.ReadInt32(p, 4),
                    CpuTicks = Marshal.ReadInt64(p, 40) + Marshal.ReadInt64(p, 48),
                };
                ushort nameLen = (ushort)Marshal.ReadInt16(p, 56);
                var namePtr = Marshal.ReadIntPtr(p, 64);
                // A record without a name buffer is labelled Idle when its id field reads zero,
                // otherwise System.
                info.Name = namePtr != IntPtr.Zero ? Marshal.PtrToStringUni(namePtr, nameLen / 2)! : (Marshal.ReadInt64(p, 80) == 0 ? "Idle" : "System");
                if (info.Name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) info.Name = info.Name[..^4];
                info.Pid = (int)Marshal.ReadInt64(p, 80);
                info.Handles = Marshal.ReadInt32(p, 96);
                info.WorkingSet = Marshal.ReadInt64(p, 144);
                list.Add(info);
                // Each record's first field is the byte offset to the next record, and zero marks
                // the last one.
                if (next == 0) break;
                off += next;
            }
            return list;
        }
    }

    [DllImport("ntdll.dll")]
    static extern uint NtQuerySystemInformation(int infoClass, IntPtr buffer, int length, out int returnLength);
}
