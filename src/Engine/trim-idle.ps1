# Rendara's idle-app trim. Extras > Windows tools > "Trim idle apps" has a scheduled task run this as SYSTEM on a
# timer: processes that used no CPU during a short sample give back the memory they are not using (EmptyWorkingSet;
# Windows pages it back in when they need it again). A game that is running uses CPU, so it is left alone.
param([int]$SampleSeconds = 2)

Add-Type -TypeDefinition @'
using System;
using System.Runtime.InteropServices;
public static class IdleTrim
{
    [DllImport("psapi.dll")] public static extern bool EmptyWorkingSet(IntPtr process);
}
'@

$skip = @('Idle', 'System', 'Registry', 'Memory Compression', 'smss', 'csrss', 'wininit', 'winlogon', 'lsass', 'services')
$before = @{}
foreach ($p in Get-Process) { try { $before[$p.Id] = $p.TotalProcessorTime } catch { } }
Start-Sleep -Seconds $SampleSeconds
foreach ($p in Get-Process) {
    if ($skip -contains $p.ProcessName -or -not $before.ContainsKey($p.Id)) { continue }
    try { if ($p.TotalProcessorTime -eq $before[$p.Id]) { [void][IdleTrim]::EmptyWorkingSet($p.Handle) } } catch { }
}
exit 0
