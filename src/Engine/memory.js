// Memory page commands: the auto purge (mem_autopurge, mem_autopurge_on, mem_autopurge_off). A scheduled task runs
// a copy of standby-trim.ps1 as SYSTEM every minute; it empties the standby list once that list holds ThresholdKB
// or more, so it goes on after Rendara is closed. mem_autopurge also lists the memory the PC has.
'use strict';
const fs = require('fs');
const path = require('path');
const { psJson, dataDir, tasks } = require('./lib/win');

const TASK = 'Rendara\\Auto purge';
const COPY = 'auto-purge.ps1';   // its own copy of standby-trim.ps1, which turning it off deletes
const TYPES = { 20: 'DDR', 21: 'DDR2', 24: 'DDR3', 26: 'DDR4', 29: 'LPDDR3', 30: 'LPDDR4', 34: 'DDR5', 35: 'LPDDR5' };

const MEMORY = [
  '$mods = @(Get-CimInstance Win32_PhysicalMemory | ForEach-Object { @{ slot = $_.DeviceLocator; bytes = [double]$_.Capacity;'
    + ' type = [int]$_.SMBIOSMemoryType; speed = [int]$_.Speed; configured = [int]$_.ConfiguredClockSpeed } })',
  '$mm = try { Get-MMAgent } catch { $null }',
  '@{ modules = $mods; compression = $(if ($mm) { [bool]$mm.MemoryCompression }); combining = $(if ($mm) { [bool]$mm.PageCombining }) }'
    + ' | ConvertTo-Json -Compress -Depth 3',
].join('; ');

// {enabled, ThresholdKB} from the scheduled task
async function task() {
  const xml = await tasks.xml(TASK);
  if (xml == null) return { enabled: false, ThresholdKB: 0 };
  const settings = /<Settings>([\s\S]*?)<\/Settings>/i.exec(xml)?.[1] ?? '';
  return { enabled: !/<Enabled>false<\/Enabled>/i.test(settings), ThresholdKB: Number(/-StandbyKB (\d+)/.exec(xml)?.[1] ?? 0) };
}

// "DIMM A1: 16 GB DDR5, 4800 MT/s (rated 6000)", "Memory compression: on", ...
async function hardware() {
  const m = await psJson(MEMORY);
  const lines = [].concat(m?.modules ?? []).map((d) => {
    const speed = d.configured || d.speed;
    return `${d.slot || 'Module'}: ${Math.round(d.bytes / 1024 ** 3)} GB${TYPES[d.type] ? ' ' + TYPES[d.type] : ''}`
      + (speed ? `, ${speed} MT/s` : '') + (d.configured && d.speed > d.configured ? ` (rated ${d.speed})` : '');
  });
  if (m?.compression != null) lines.push(`Memory compression: ${m.compression ? 'on' : 'off'}`);
  if (m?.combining != null) lines.push(`Page combining: ${m.combining ? 'on' : 'off'}`);
  return lines;
}

module.exports = {
  // -> {enabled, ThresholdKB, hardware: [text]}
  async mem_autopurge() {
    const [t, hw] = await Promise.all([task(), hardware()]);
    return { ...t, hardware: hw };
  },

  // args: ThresholdKB (the standby list size that starts a purge)
  async mem_autopurge_on({ ThresholdKB } = {}, ctx) {
    const kb = Number(ThresholdKB);
    if (!Number.isInteger(kb) || kb <= 0) throw new Error('The auto purge needs a threshold in KB.');
    await tasks.create(TASK, 1, 'standby-trim.ps1', { copy: COPY, args: ` -StandbyKB ${kb}` });
    ctx.log(`✓ Auto purge on: the standby list is emptied once it holds ${Math.round(kb / 1024)} MB`, 'ok');
    return { enabled: true, ThresholdKB: kb };
  },

  async mem_autopurge_off(args, ctx) {
    await tasks.remove(TASK);
    fs.rmSync(path.join(dataDir(), COPY), { force: true });
    ctx.log('↺ Auto purge off', 'ok');
    return { enabled: false };
  },
};
