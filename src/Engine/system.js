// System commands: restore points, the security status games check, running processes, and the per-game boosts
// (GameSetup's profile.boost, ProfileWatcher's "profile apply" / "restore power plan").
'use strict';
const path = require('path');
const { must, ps, psJson, reg, RENDARA, SYSTEM_RESTORE } = require('./lib/win');

const HVCI = 'HKLM\\SYSTEM\\CurrentControlSet\\Control\\DeviceGuard\\Scenarios\\HypervisorEnforcedCodeIntegrity';
const IFEO = 'HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Image File Execution Options';
const LAYERS = 'HKCU\\Software\\Microsoft\\Windows NT\\CurrentVersion\\AppCompatFlags\\Layers';
const UPDATES = 'HKLM\\SOFTWARE\\Microsoft\\WindowsUpdate\\UX\\Settings';
// Rendara's copy of Ultimate Performance (the power_ultimate tweak), Ultimate Performance, High performance
const GAME_PLANS = ['3ff9831b-6f80-4830-8178-736cd4229e7b', 'e9a42b02-d5df-448d-aa00-03f14749eb61', '8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c'];
const PRIORITY = { 3: 'High', 6: 'AboveNormal' };   // Image File Execution Options' CpuPriorityClass values

const RESTORE_POINT = [
  "$ErrorActionPreference = 'Stop'",
  "Enable-ComputerRestore -Drive ($env:SystemDrive + '\\')",
  '$before = @(Get-ComputerRestorePoint).Count',
  "Checkpoint-Computer -Description 'Rendara' -RestorePointType MODIFY_SETTINGS -WarningAction SilentlyContinue",
  '$after = @(Get-ComputerRestorePoint).Count',
  '@{ created = $after -gt $before; count = $after } | ConvertTo-Json -Compress',
].join('; ');

// Windows makes at most one restore point a day; `force` lifts that limit for this one.
async function restorePoint(force, ctx) {
  const FREQ = 'SystemRestorePointCreationFrequency';
  const old = force ? await reg.get(SYSTEM_RESTORE, FREQ) : null;
  if (force) await reg.set(SYSTEM_RESTORE, FREQ, 'REG_DWORD', 0);
  try {
    const r = await psJson(RESTORE_POINT, { timeout: 600000 });
    ctx.log(r.created ? '✓ Restore point created' : 'Windows kept the restore point it made in the last 24 hours', r.created ? 'ok' : 'info');
    return r;
  } finally {
    if (force) { if (old) await reg.set(SYSTEM_RESTORE, FREQ, old.type, old.data); else await reg.remove(SYSTEM_RESTORE, FREQ); }
  }
}

const guid = (text) => (/[0-9a-f]{8}-[0-9a-f]{4}-[0-9a-f]{4}-[0-9a-f]{4}-[0-9a-f]{12}/i.exec(text) || [''])[0].toLowerCase();
const iso = (d) => d.toISOString().replace(/\.\d+Z$/, 'Z');

module.exports = {
  // Optimize now: a restore point before the changes (Windows keeps one from the last 24 hours instead)
  async restore_point(args, ctx) { return restorePoint(false, ctx); },

  // Settings' "Create": a new restore point now
  async restore_point_new(args, ctx) { return restorePoint(true, ctx); },

  // IOMMU (kernel DMA protection available), Memory Integrity running, and Memory Integrity switched on
  async status() {
    const [dg, mi] = await Promise.all([
      psJson('Get-CimInstance -Namespace root\\Microsoft\\Windows\\DeviceGuard -ClassName Win32_DeviceGuard | '
        + 'Select-Object AvailableSecurityProperties, SecurityServicesRunning | ConvertTo-Json -Compress'),
      reg.get(HVCI, 'Enabled'),
    ]);
    const has = (list, n) => [].concat(list ?? []).includes(n);
    return { iommu: has(dg?.AvailableSecurityProperties, 3), hvci: has(dg?.SecurityServicesRunning, 2), mem_mgmt: mi?.data === 1 };
  },

  async procs() {
    const procs = [];
    for (const line of (await must('tasklist', ['/fo', 'csv', '/nh'])).split(/\r?\n/)) {
      const f = [...line.matchAll(/"([^"]*)"/g)].map((m) => m[1]);
      if (f.length >= 2) procs.push({ exe: f[0], pid: Number(f[1]) });
    }
    return { procs };
  },

  // args: session (the game's process, e.g. "cs2.exe"), priority (CpuPriorityClass: 3 high, 6 above normal, 0 leave it),
  // nofullscreen (turn off fullscreen optimizations for the game's exe)
  async 'profile.boost'({ session, priority = 0, nofullscreen = false } = {}, ctx) {
    const base = path.win32.basename(String(session ?? ''));
    if (!base) throw new Error('No game process was given.');
    const exe = /\.exe$/i.test(base) ? base : base + '.exe';
    const name = exe.slice(0, -4).replace(/'/g, "''");
    const r = { exe, priority: '', fullscreen: false };
    if (PRIORITY[priority]) {
      await reg.set(`${IFEO}\\${exe}\\PerfOptions`, 'CpuPriorityClass', 'REG_DWORD', priority);
      await ps(`Get-Process -Name '${name}' -ErrorAction SilentlyContinue | ForEach-Object { $_.PriorityClass = '${PRIORITY[priority]}' }`);
      r.priority = PRIORITY[priority];
    }
    if (nofullscreen) {
      const paths = (await ps(`Get-Process -Name '${name}' -ErrorAction SilentlyContinue | ForEach-Object { $_.Path }`))
        .split(/\r?\n/).map((s) => s.trim()).filter(Boolean);
      for (const p of new Set(paths)) await reg.set(LAYERS, p, 'REG_SZ', '~ DISABLEDXMAXIMIZEDWINDOWEDMODE');
      r.fullscreen = paths.length > 0;
    }
    ctx.log(`✓ ${exe}: ${[r.priority && r.priority + ' priority', r.fullscreen && 'fullscreen optimizations off'].filter(Boolean).join(', ') || 'left as it is'}`, 'ok');
    return r;
  },

  // A game profile started: the fastest power plan (the one before it is kept for "restore power plan") and Windows
  // Update paused for a day (the pause ends on its own).
  async 'profile apply'({ powerPlan = false, pauseUpdates = false } = {}, ctx) {
    const r = {};
    if (powerPlan) {
      const active = guid(await must('powercfg', ['/getactivescheme']));
      const list = (await must('powercfg', ['/list'])).toLowerCase();
      const plan = GAME_PLANS.find((g) => list.includes(g)) || GAME_PLANS[2];
      if (active !== plan) {
        if (!(await reg.get(RENDARA, 'ProfilePowerPlan'))) await reg.set(RENDARA, 'ProfilePowerPlan', 'REG_SZ', active);
        await must('powercfg', ['/setactive', plan]);
      }
      r.powerPlan = plan;
    }
    if (pauseUpdates) {
      const now = new Date(), until = new Date(now.getTime() + 86400000);
      const cur = Date.parse((await reg.get(UPDATES, 'PauseUpdatesExpiryTime'))?.data ?? '');
      if (!(cur > until.getTime())) {   // a longer pause the user set stays
        for (const [n, d] of [['PauseUpdatesStartTime', now], ['PauseUpdatesExpiryTime', until], ['PauseFeatureUpdatesStartTime', now],
          ['PauseFeatureUpdatesEndTime', until], ['PauseQualityUpdatesStartTime', now], ['PauseQualityUpdatesEndTime', until]]) {
          await reg.set(UPDATES, n, 'REG_SZ', iso(d));
        }
      }
      r.updatesPausedUntil = iso(cur > until.getTime() ? new Date(cur) : until);
    }
    ctx.log('✓ Game profile applied', 'ok');
    return r;
  },

  // The game closed: back to the power plan that was active before "profile apply"
  async 'restore power plan'(args, ctx) {
    const saved = await reg.get(RENDARA, 'ProfilePowerPlan');
    if (!saved) return { restored: false };
    await must('powercfg', ['/setactive', saved.data]);
    await reg.remove(RENDARA, 'ProfilePowerPlan');
    ctx.log('↺ Power plan restored', 'ok');
    return { restored: true, plan: saved.data };
  },
};
