using System;
using System.Runtime.InteropServices;

namespace Rendara.Core;

/// <summary>One reading of the first NVIDIA GPU. -1 where the driver gives no value.</summary>
public struct NvmlReading
{
    public double Util;
    public int Temp;
    public int CoreMHz;
    public int MemMHz;
    public double VramUsedGB;
    public double VramTotalGB;
    public double PowerW;
    public int Fan;
}

/// <summary>NVIDIA GPU telemetry through NVML (nvml.dll, installed with the driver).</summary>
public static class Nvml
{
    private static readonly object Sync = new();
    private static bool _tried, _ok;
    private static IntPtr _dev;

    /// <summary>True once NVML started and found GPU 0; false where the library is absent.</summary>
    public static bool Available
    {
        get
        {
            lock (Sync)
            {
                if (_tried) return _ok;
                _tried = true;
                try { _ok = nvmlInit_v2() == 0 && nvmlDeviceGetHandleByIndex_v2(0, out _dev) == 0; }
                catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) { _ok = false; }
                return _ok;
            }
        }
    }

    public static NvmlReading Read()
    {
        var r = new NvmlReading { Util = -1, Temp = -1, CoreMHz = -1, MemMHz = -1, VramUsedGB = -1, VramTotalGB = -1, PowerW = -1, Fan = -1 };
        if (!Available) return r;
        if (nvmlDeviceGetUtilizationRates(_dev, out var u) == 0) r.Util = u.Gpu;
        if (nvmlDeviceGetTemperature(_dev, 0, out uint t) == 0) r.Temp = (int)t;           // NVML_TEMPERATURE_GPU
        if (nvmlDeviceGetClockInfo(_dev, 0, out uint core) == 0) r.CoreMHz = (int)core;    // NVML_CLOCK_GRAPHICS
        if (nvmlDeviceGetClockInfo(_dev, 2, out uint mem) == 0) r.MemMHz = (int)mem;       // NVML_CLOCK_MEM
        if (nvmlDeviceGetMemoryInfo(_dev, out var m) == 0)
        {
            r.VramUsedGB = m.Used / 1_073_741_824.0;
            r.VramTotalGB = m.Total / 1_073_741_824.0;
        }
        if (nvmlDeviceGetPowerUsage(_dev, out uint mw) == 0) r.PowerW = mw / 1000.0;
        if (nvmlDeviceGetFanSpeed(_dev, out uint fan) == 0) r.Fan = (int)fan;
        return r;
    }

    [StructLayout(LayoutKind.Sequential)] private struct Utilization { public uint Gpu, Memory; }
    [StructLayout(LayoutKind.Sequential)] private struct Memory { public ulong Total, Free, Used; }

    [DllImport("nvml.dll")] private static extern int nvmlInit_v2();
    [DllImport("nvml.dll")] private static extern int nvmlDeviceGetHandleByIndex_v2(uint index, out IntPtr device);
    [DllImport("nvml.dll")] private static extern int nvmlDeviceGetUtilizationRates(IntPtr device, out Utilization util);
    [DllImport("nvml.dll")] private static extern int nvmlDeviceGetTemperature(IntPtr device, int sensor, out uint temp);
    [DllImport("nvml.dll")] private static extern int nvmlDeviceGetClockInfo(IntPtr device, int type, out uint mhz);
    [DllImport("nvml.dll")] private static extern int nvmlDeviceGetMemoryInfo(IntPtr device, out Memory memory);
    [DllImport("nvml.dll")] private static extern int nvmlDeviceGetPowerUsage(IntPtr device, out uint milliwatts);
    [DllImport("nvml.dll")] private static extern int nvmlDeviceGetFanSpeed(IntPtr device, out uint percent);
}
