# Rendara FPS monitor: finds PresentMon (2.x console build) and passes its per-frame CSV
# through to standard output, where Rendara's FpsMonitor reads it.
# PresentMon is looked for in RENDARA_PRESENTMON (full path to the exe), beside Rendara.exe,
# and on PATH.
function Find-PresentMon {
    if ($env:RENDARA_PRESENTMON -and (Test-Path -LiteralPath $env:RENDARA_PRESENTMON -PathType Leaf)) {
        return $env:RENDARA_PRESENTMON
    }
    if ($env:RENDARA_SELF) {
        $hit = Get-ChildItem -LiteralPath (Split-Path -Parent $env:RENDARA_SELF) -Filter 'PresentMon*.exe' -File -ErrorAction SilentlyContinue |
            Sort-Object Name -Descending | Select-Object -First 1
        if ($hit) { return $hit.FullName }
    }
    $cmd = Get-Command 'PresentMon*.exe' -CommandType Application -ErrorAction SilentlyContinue |
        Sort-Object Name -Descending | Select-Object -First 1
    if ($cmd) { return $cmd.Source }
    return $null
}

$exe = Find-PresentMon
if (-not $exe) {
    [Console]::Error.WriteLine('PresentMon not found: set RENDARA_PRESENTMON or put PresentMon beside Rendara.exe')
    exit 1
}

# one CSV line per frame on stdout: Application, ProcessID, ..., TimeInSeconds, MsBetweenPresents, ...
$pmArgs = @('--output_stdout', '--v1_metrics', '--stop_existing_session', '--no_console_stats')
& $exe @pmArgs | ForEach-Object { [Console]::Out.WriteLine($_) }
exit $LASTEXITCODE
