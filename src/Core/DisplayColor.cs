using System;

using System.Runtime.InteropServices;

namespace Rendara.Core;

// Monitor colour path.
//   Brightness/Contrast/Gamma -> gamma ramp via GDI SetDeviceGammaRamp (every monitor)
//   Vibrance                  -> NVIDIA private API (nvapi DVC), reports unavailable elsewhere
// NVAPI is only queried when vibrance != 50.
public static class DisplayColor
{
    // ---- gamma ramp (brightness / contrast / gamma) -------------------------------------
    [DllImport("gdi32.dll")] private static extern IntPtr CreateDC(string drv, string dev, string port, IntPtr init);
    [DllImport("gdi32.dll")] private static extern bool DeleteDC(IntPtr hdc);
    [DllImport("gdi32.dll")] private static extern bool SetDeviceGammaRamp(IntPtr hdc, ushort[] ramp);

    /// <summary>Applies brightness/contrast/gamma to every attached display. Returns true if set.</summary>
    public static bool ApplyRamp(DisplaySettings s)
    {
        // Red, green and blue blocks of 256 entries each. All three get the same curve, so there
        // is no tint.
        var ramp = new ushort[3 * 256];
        // Gamma is floored at 0.1, so the exponent 1/gamma is at most 10 and never infinite.
        double b = s.Brightness / 100.0, c = s.Contrast / 100.0, gamma = Math.Max(0.1, s.Gamma / 100.0);
        for (int i = 0; i < 256; i++)
        {
            // Brightness 0 and Contrast 100 give x = i/255, the identity. Contrast 50 maps i=0 to
            // 0.25.
            double x = (i / 255.0 - 0.5) * c + 0.5 + b;          // contrast, brightness offset
            x = Math.Clamp(x, 0, 1);
            // With Gamma 200, x=0.25 becomes 0.25^0.5 = 0.5, stored as about 32768.
            ushort v = (ushort)Math.Round(Math.Clamp(Math.Pow(x, 1.0 / gamma), 0, 1) * 65535);
            ramp[i] = ramp[256 + i] = ramp[512 + i] = v;
        }
        bool ok = true;
        foreach (var d in System.Windows.Forms.Screen.AllScreens)
        {
            IntPtr hdc = CreateDC(null, d.DeviceName, null, IntPtr.Zero);
            // A display without a DC makes the result false, but the remaining displays are still
            // set.
            if (hdc == IntPtr.Zero) { ok = false; continue; }
            // DeleteDC is in finally so the DC is released even if the set call throws.
            try { if (!SetDeviceGammaRamp(hdc, ramp)) ok = false; } finally { DeleteDC(hdc); }
        }
        return ok;
    }

    // ---- NVIDIA vibrance ----------------------------------------------------------------
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NvQueryIface();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NvEnum(int i, out IntPtr outHandle);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NvGet(IntPtr h, uint outputId, ref NvDvcInfo info);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NvSet(IntPtr h, uint outputId, int level);
    [DllImport("nvapi64.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr nvapi_QueryInterface(uint id);

    // info struct = { u32 version; i32 cur, min, max } ; version = size | (1<<16)
    [StructLayout(LayoutKind.Sequential)]
    private struct NvDvcInfo { public uint Version; public int Cur, Min, Max; }

    private static NvEnum nEnum;
    private static NvGet nGet;
    private static NvSet nSet;
    private static bool nTried;

    private static T Resolve<T>(uint id) where T : Delegate
    {
        IntPtr p = nvapi_QueryInterface(id);
        return p == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer<T>(p);
    }

    public static bool VibranceAvailable
    {
        get
        {
            // The lookup is tried once. nTried is set first, so a missing nvapi64.dll or a failed
            // initialise is not retried on every read. The other three are resolved only if
            // initialise returns 0.
            if (!nTried) { nTried = true; try { var init = Resolve<NvQueryIface>(0x0150E828); if (init != null && init() == 0) { nEnum = Resolve<NvEnum>(0x9ABDD40D); nGet = Resolve<NvGet>(0x4085DE45); nSet = Resolve<NvSet>(0x172409B4); } } catch (Exception ex) { Log.Write("[rendara] " + Log.Describe(ex)); } }
            // Vibrance counts as available only when all three entry points resolved.
            return nEnum != null && nGet != null && nSet != null;
        }
    }

    /// <summary>Sets vibrance for up to 8 attached displays by ramping the DVC min..max range (50% = min, the driver default).</summary>
    public static bool SetVibrance(int percent)
    {
        if (!VibranceAvailable) return false;
        bool any = false;
        for (int d = 0; d < 8; d++)
        {
            // A non-zero result from the enumerator is taken as the end of the display list.
            if (nEnum(d, out IntPtr h) != 0) break;
            // The size goes in the low word and 1 in the high word. The 16-byte struct gives
            // 0x10010.
            var info = new NvDvcInfo { Version = (uint)(Marshal.SizeOf<NvDvcInfo>() | (1 << 16)) };
            // A display whose query fails is skipped, and later displays are still tried.
            if (nGet(h, 0, ref info) != 0) continue;
            // 50% or less -> Min, 100% -> Max
            double k = Math.Clamp((percent - 50) / 50.0, 0, 1);
            // 75% on a 0..63 range gives k=0.5, so level = round(31.5) = 32.
            int level = info.Min + (int)Math.Round(k * (info.Max - info.Min));
            if (nSet(h, 0, level) == 0) any = true;
        }
        return any;
    }

    /// <summary>Applies the saved colour settings (ramp + vibrance). No-op at defaults.</summary>
    public static void ApplySaved(DisplaySettings s)
    {
        // Null or default settings write no ramp and never load NVAPI.
        if (s == null || s.IsDefault) return;
        // Each part runs only when it differs from neutral. Failures are logged, not thrown.
        try { if (s.Brightness != 0 || s.Contrast != 100 || s.Gamma != 100) ApplyRamp(s); if (s.Vibrance != 50) SetVibrance(s.Vibrance); }
        catch (Exception ex) { Log.Write("[rendara] " + Log.Describe(ex)); }
    }
}
