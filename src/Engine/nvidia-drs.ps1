# Rendara's NVIDIA settings: writes DWORD settings into the global driver profile (the one the NVIDIA Control Panel's
# "Global settings" edit) through the driver's nvapi64.dll, then saves the profile.
# Argument: "settingId=value,settingId=value,..." (decimal). Output: the NVAPI status of each write, comma-separated (0 = set).
param([Parameter(Mandatory = $true)][string]$Writes)
$ErrorActionPreference = 'Stop'

Add-Type -TypeDefinition @'
using System;
using System.Runtime.InteropServices;
public static class RendaraDrs
{
    [DllImport("nvapi64.dll", EntryPoint = "nvapi_QueryInterface", CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr QueryInterface(uint id);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int NoArgs();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int NewSession(out IntPtr session);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int OnSession(IntPtr session);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int GetProfile(IntPtr session, out IntPtr profile);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int SetSetting(IntPtr session, IntPtr profile, IntPtr setting);

    static T Fn<T>(uint id) where T : class
    {
        IntPtr p = QueryInterface(id);
        if (p == IntPtr.Zero) throw new Exception("This NVIDIA driver lacks a function Rendara needs (0x" + id.ToString("X8") + ").");
        return (T)(object)Marshal.GetDelegateForFunctionPointer(p, typeof(T));
    }

    static void Check(int status, string what)
    {
        if (status != 0) throw new Exception(what + " failed (NVAPI status " + status + ").");
    }

    const int SettingSize = 0x3020;   // NVDRS_SETTING_V1
    public static string Apply(string writes)
    {
        Check(Fn<NoArgs>(0x0150E828)(), "Starting NVAPI");
        IntPtr session;
        Check(Fn<NewSession>(0x0694D52E)(out session), "Opening the driver settings");
        try
        {
            Check(Fn<OnSession>(0x375DBD6B)(session), "Loading the driver settings");
            IntPtr profile;
            Check(Fn<GetProfile>(0x617BFF9F)(session, out profile), "Finding the global profile");
            SetSetting set = Fn<SetSetting>(0x577DD202);
            string[] pairs = writes.Split(',');
            int[] codes = new int[pairs.Length];
            IntPtr buf = Marshal.AllocHGlobal(SettingSize);
            try
            {
                for (int i = 0; i < pairs.Length; i++)
                {
                    string[] kv = pairs[i].Split('=');
                    Marshal.Copy(new byte[SettingSize], 0, buf, SettingSize);
                    Marshal.WriteInt32(buf, 0, SettingSize | (1 << 16));                 // version
                    Marshal.WriteInt32(buf, 4100, (int)uint.Parse(kv[0]));               // settingId
                    Marshal.WriteInt32(buf, 4104, 0);                                    // NVDRS_DWORD_TYPE
                    Marshal.WriteInt32(buf, 8220, (int)uint.Parse(kv[1]));               // u32CurrentValue
                    codes[i] = set(session, profile, buf);
                }
            }
            finally { Marshal.FreeHGlobal(buf); }
            Check(Fn<OnSession>(0xFCBC7E14)(session), "Saving the driver settings");
            return string.Join(",", codes);
        }
        finally { Fn<OnSession>(0xDAD9CFF8)(session); }
    }
}
'@

try { [RendaraDrs]::Apply($Writes) }
catch { [Console]::Error.WriteLine($(if ($_.Exception.InnerException) { $_.Exception.InnerException.Message } else { $_.Exception.Message })); exit 1 }
