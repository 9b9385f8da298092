// Settings › Safety and Options: the restore point info line, and the uninstall clean-up (Rendara's entry in Windows'
// installed apps first puts every tweak back, then runs the uninstaller it had).
'use strict';
const fs = require('fs');
const path = require('path');
// RENDARA: UninstallHook = the uninstall entry hooked, UninstallString = its own command
const { psJson, reg, RENDARA, SYSTEM_RESTORE, dataDir } = require('./lib/win');

const UNINSTALL = [
  'HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall',
  'HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall',
  'HKLM\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall',
];

const RESTORE_POINTS = [
  '$p = @(Get-ComputerRestorePoint -ErrorAction SilentlyContinue | Sort-Object SequenceNumber)',
  "$last = if ($p.Count) { [Management.ManagementDateTimeConverter]::ToDateTime($p[-1].CreationTime).ToString('d MMM yyyy, HH:mm', "
    + '[Globalization.CultureInfo]::InvariantCulture) } else { "" }',
  '@{ count = $p.Count; last = $last } | ConvertTo-Json -Compress',
].join('; ');

const hookDir = () => path.join(dataDir(), 'uninstall');

const norm = (p) => path.win32.normalize(String(p || '').replace(/^"|"$/g, '')).replace(/\\+$/, '').toLowerCase();
const inside = (file, dir) => dir !== '' && dir !== '.' && (file === dir || file.startsWith(dir + '\\'));

// the installed-apps entry whose install folder holds the exe (or whose icon is the exe)
async function entryOf(exe) {
  const file = norm(exe);
  for (const root of UNINSTALL) {
    for (const key of (await reg.read(root))?.subkeys ?? []) {
      const v = (await reg.read(key))?.values ?? {};
      const s = (n) => (v[n] && typeof v[n].data === 'string' ? v[n].data : '');
      if (!s('UninstallString')) continue;
      if (inside(file, norm(s('InstallLocation'))) || norm(s('DisplayIcon').split(',')[0]) === file) return { key, values: v };
    }
  }
  return null;
}

module.exports = {
  // -> {last, count}: the newest restore point (or why there is none) and how many Windows keeps
  async restore_info() {
    const off = (await reg.get(SYSTEM_RESTORE, 'RPSessionInterval'))?.data === 0;
    const r = await psJson(RESTORE_POINTS);
    const count = Number(r?.count) || 0;
    const last = count ? `Last restore point: ${r.last}` : off ? 'System Restore is off on this PC' : 'No restore point yet';
    return { last, count };
  },

  // args: exe (Rendara.exe's full path). Hooks the uninstall entry of the installed copy that holds it.
  async uninstall_hook_on({ exe } = {}, ctx) {
    if (!exe) throw new Error('Rendara did not say where it is installed.');
    const hooked = await reg.get(RENDARA, 'UninstallHook');
    const entry = await entryOf(exe);
    if (!entry) throw new Error(`This copy of Rendara is not installed (no entry in Windows' installed apps holds ${exe}).`);
    const dir = hookDir();
    const command = `cmd.exe /c "${path.join(dir, 'uninstall.cmd')}"`;
    const current = entry.values.UninstallString.data;
    const original = hooked && current === command ? (await reg.get(RENDARA, 'UninstallString')).data : current;

    // a copy of the engine that outlives this run's folder, and the script the entry runs
    fs.rmSync(dir, { recursive: true, force: true });
    fs.cpSync(__dirname, dir, { recursive: true });
    const revert = path.join(dir, 'hook', 'revert.js');
    fs.writeFileSync(path.join(dir, 'uninstall.cmd'), [
      '@echo off',
      'rem Rendara: puts every tweak back before Rendara is uninstalled (Settings > Uninstall clean-up)',
      `powershell -NoProfile -WindowStyle Hidden -Command "Start-Process -FilePath '${process.execPath}' -ArgumentList '\\"${revert}\\"' -Verb RunAs -Wait"`,
      original,
      'rd /s /q "%~dp0" 2>nul',
      '',
    ].join('\r\n'));
    await reg.set(RENDARA, 'UninstallString', 'REG_SZ', original);
    await reg.set(RENDARA, 'UninstallHook', 'REG_SZ', entry.key);
    await reg.set(entry.key, 'UninstallString', 'REG_SZ', command);
    ctx.log('✓ Uninstall clean-up on: uninstalling Rendara puts every tweak back first', 'ok');
    return { on: true, entry: entry.key };
  },

  // Gives the uninstall entry its own command back
  async uninstall_hook_off(args, ctx) {
    const key = await reg.get(RENDARA, 'UninstallHook');
    if (key) {
      const original = await reg.get(RENDARA, 'UninstallString');
      if (original && (await reg.read(key.data))) await reg.set(key.data, 'UninstallString', 'REG_SZ', original.data);
      await reg.remove(RENDARA, 'UninstallHook');
      if (original) await reg.remove(RENDARA, 'UninstallString');
    }
    fs.rmSync(hookDir(), { recursive: true, force: true });
    ctx.log('↺ Uninstall clean-up off', 'ok');
    return { on: false };
  },
};
