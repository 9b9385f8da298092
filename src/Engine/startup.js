// Startup apps: startup.list (what starts at sign-in: the registry Run keys and the Startup folders) and startup.toggle.
// Enabling and disabling works as Task Manager does it: the entry stays where it is and its StartupApproved value says
// whether Windows starts it (first byte even = enabled, odd = disabled; a disabled value carries the time it was turned off).
'use strict';
const fs = require('fs');
const path = require('path');
const { reg, expand } = require('./lib/win');

const CV = 'SOFTWARE\\Microsoft\\Windows\\CurrentVersion';
const APPROVED = CV + '\\Explorer\\StartupApproved';
const FOLDER = 'Microsoft/Windows/Start Menu/Programs/Startup';
const SOURCES = [
  { source: 'Registry (this user)', run: 'HKCU\\' + CV + '\\Run', approved: 'HKCU\\' + APPROVED + '\\Run' },
  { source: 'Registry (all users)', run: 'HKLM\\' + CV + '\\Run', approved: 'HKLM\\' + APPROVED + '\\Run' },
  { source: 'Registry (all users, 32-bit)', run: 'HKLM\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Run',
    approved: 'HKLM\\' + APPROVED + '\\Run32' },
  { source: 'Startup folder (this user)', folder: '%APPDATA%/' + FOLDER, approved: 'HKCU\\' + APPROVED + '\\StartupFolder' },
  { source: 'Startup folder (all users)', folder: '%ProgramData%/' + FOLDER, approved: 'HKLM\\' + APPROVED + '\\StartupFolder' },
];

const ENABLED = '02' + '00'.repeat(11);

// 03 00 00 00 and the FILETIME (100 ns since 1601, little-endian) of the moment it was disabled
function disabled() {
  let t = BigInt(Date.now()) * 10000n + 116444736000000000n, hex = '';
  for (let i = 0; i < 8; i++, t >>= 8n) hex += Number(t & 0xffn).toString(16).padStart(2, '0');
  return '03000000' + hex.toUpperCase();
}

// [entry, command] pairs: a Run key's values, or the files in a Startup folder
async function entries(src) {
  if (src.run) {
    const k = await reg.read(src.run);
    return k ? Object.entries(k.values).filter(([n]) => n !== '').map(([n, v]) => [n, String(v.data)]) : [];
  }
  const dir = expand(src.folder) && path.resolve(expand(src.folder));
  const files = dir ? await fs.promises.readdir(dir, { withFileTypes: true }).catch(() => []) : [];
  return files.filter((f) => f.isFile() && f.name.toLowerCase() !== 'desktop.ini').map((f) => [f.name, path.join(dir, f.name)]);
}

module.exports = {
  // items: {name, command, source, enabled, entry (the value or file name, for startup.toggle)}
  async 'startup.list'() {
    const items = [];
    for (const src of SOURCES) {
      const approved = await reg.read(src.approved);
      for (const [entry, command] of (await entries(src)).sort(([a], [b]) => a.localeCompare(b))) {
        const v = reg.value(approved, entry);
        const first = v && typeof v.data === 'string' ? parseInt(v.data.slice(0, 2), 16) : 2;
        items.push({ name: src.folder ? entry.replace(/\.[^.]+$/, '') : entry, command, source: src.source,
          enabled: (first & 1) === 0, entry });
      }
    }
    return { items };
  },

  // args: item (as startup.list gave it), on
  async 'startup.toggle'({ item, on } = {}, ctx) {
    const src = SOURCES.find((s) => s.source === item?.source);
    if (!src || !item.entry) throw new Error('Rendara does not know this startup entry.');
    await reg.set(src.approved, item.entry, 'REG_BINARY', on ? ENABLED : disabled());
    ctx.log(`${on ? '✓' : '↺'} ${item.name || item.entry} ${on ? 'starts with Windows again' : 'no longer starts with Windows'}`, 'ok');
    return { name: item.name, enabled: !!on };
  },
};
