# Rendara's standby memory trim. The "standby_trim" tweak copies this file to %ProgramData%\Rendara and has a
# scheduled task run it as SYSTEM every 5 minutes: when free memory falls below MinFreePercent, it empties the
# standby list (the same call Rendara's "Free RAM" makes). The Memory page's auto purge runs a copy of it every minute
# with -StandbyKB: then it empties the standby list once that list holds StandbyKB or more.
param([int]$MinFreePercent = 15, [long]$StandbyKB = 0)

if ($StandbyKB -gt 0) {
    $m = Get-CimInstance Win32_PerfRawData_PerfOS_Memory
    if (($m.StandbyCacheCoreBytes + $m.StandbyCacheNormalPriorityBytes + $m.StandbyCacheReserveBytes) / 1KB -lt $StandbyKB) { exit 0 }
} else {
    $os = Get-CimInstance Win32_OperatingSystem
    if ($os.FreePhysicalMemory * 100 / $os.TotalVisibleMemorySize -ge $MinFreePercent) { exit 0 }
}

Add-Type -TypeDefinition @'
using System;
using System.Runtime.InteropServices;
public static class StandbyTrim
{
    [DllImport("ntdll.dll")] static extern int NtSetSystemInformation(int infoClass, ref int info, int length);
    [DllImport("ntdll.dll")] static extern int RtlAdjustPrivilege(int privilege, bool enable, bool currentThread, out bool wasEnabled);
    public static int Purge()
    {
        bool was;
        RtlAdjustPrivilege(13, true, false, out was);    // SeProfileSingleProcessPrivilege
        int command = 4;                                  // MemoryPurgeStandbyList
        return NtSetSystemInformation(80, ref command, 4); // SystemMemoryListInformation
    }
}
'@
exit [StandbyTrim]::Purge()
