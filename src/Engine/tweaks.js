// Tweak commands: catalog, state, tweaks, tweaks.apply, revert_all. The tweaks, with the Windows settings each one
// changes and restores, are data in catalog.json (its "about" says how to read them); the machine is read from the registry.
'use strict';
const fs = require('fs');
const os = require('os');
const path = require('path');
const { run, must, reg, expand, mapLimit } = require('./lib/win');
const { cards, directx } = require('./lib/gpu');

const data = require('./catalog.json');
const byId = new Map(data.tweaks.map((t) => [t.id, t]));

// ---- the machine ------------------------------------------------------------------------------------------------------

// a dedicated card before the graphics built into the CPU, with the DirectX it supports
async function readGpu() {
  const all = await cards();
  const card = all.find((c) => c.vendor === 'NVIDIA' || c.vendor === 'AMD') || all.find((c) => c.vendor);
  return card ? { ...card, api: await directx(card.name) } : null;
}

// win11: the Windows version the user chose in Rendara (true/false); without it the build number decides
async function machine(win11) {
  const [cv, battery, gpu] = await Promise.all([
    reg.read('HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion'),
    reg.read('HKLM\\SYSTEM\\CurrentControlSet\\Enum\\ACPI\\PNP0C0A'),   // the ACPI battery
    readGpu(),
  ]);
  if (typeof win11 !== 'boolean') win11 = Number(cv?.values.CurrentBuildNumber?.data) >= 22000;
  const laptop = battery != null;
  const vendor = gpu ? gpu.vendor || 'unknown' : 'unknown';
  const flags = new Set([laptop ? 'laptop' : 'desktop', win11 ? 'win11' : 'win10']);
  if (vendor === 'unknown') flags.add('no_gpu'); else flags.add(vendor.toLowerCase());
  if (os.totalmem() <= 17 * 1024 ** 3) flags.add('low_ram');   // "16 GB" machines report a little less
  return { win11, laptop, vendor, gpu, flags };
}

// ---- reading tweaks back from the machine -----------------------------------------------------------------------------

function same(cur, want) {
  if (want === null) return cur == null;
  if (cur == null) return false;
  if (typeof want === 'number') return Number(cur.data) === want;
  return [].concat(cur.data).join('\0') === [].concat(want).join('\0');
}

// id -> {parts: [true|false|null (can't be read here)], on, none, unknown}
async function probe(list) {
  const patterns = [...new Set(list.flatMap((t) => (t.reg || []).map((e) => e[0])))];
  const keysOf = new Map(await mapLimit(patterns, 16, async (p) => [p, await reg.expand(p)]));
  const concrete = [...new Set([...keysOf.values()].flat())];
  const read = new Map(await mapLimit(concrete, 16, async (k) => [k, await reg.read(k)]));
  const outputs = new Map();   // one run of each check command (two tweaks read netsh's one report)
  const output = (cmd) => { const k = JSON.stringify(cmd); if (!outputs.has(k)) outputs.set(k, runCheck(cmd)); return outputs.get(k); };
  const checks = new Map(await mapLimit(list.filter((t) => t.run && t.run.check), 4, async (t) => {
    const out = await output(t.run.check);
    return [t.id, out === null ? null : out !== false && (!t.run.match || new RegExp(t.run.match, 'im').test(out))];
  }));
  const state = new Map();
  for (const t of list) {
    const parts = [];
    for (const [key, name, , on] of t.reg || []) {
      const keys = keysOf.get(key);
      if (keys.length === 0) parts.push(false);
      for (const k of keys) parts.push(same(reg.value(read.get(k), name), on));
    }
    if (checks.has(t.id)) parts.push(checks.get(t.id));
    if (t.file) parts.push(fs.existsSync(expand(t.file[1]) || ''));
    state.set(t.id, {
      parts,
      on: parts.length > 0 && parts.every((p) => p === true),
      none: parts.every((p) => p === false),
      unknown: parts.includes(null),
    });
  }
  return state;
}

// a check command's output; false when it fails, null when it can't run here (the program isn't there or hung)
async function runCheck(cmd) {
  const args = cmd.slice(1).map(expand);
  if (args.includes(null)) return null;
  try {
    const r = await run(cmd[0], args, { timeout: 30000 });
    return r.code === 0 ? r.out : false;
  } catch { return null; }
}

// ---- changing them ----------------------------------------------------------------------------------------------------

async function runAll(cmds = []) {
  for (const cmd of cmds) {
    const optional = cmd[0] === '-';
    const [file, ...rest] = optional ? cmd.slice(1) : cmd;
    const args = rest.map(expand);
    if (args.includes(null)) throw new Error(`A setting ${file} needs is missing from the environment.`);
    try { await must(file, args); } catch (e) { if (!optional) throw e; }
  }
}

async function apply(t, on) {
  const dest = t.file && expand(t.file[1]);
  if (t.file && !dest) throw new Error('The folder this tweak writes to is not set in the environment.');
  if (on && t.file) {
    fs.mkdirSync(path.dirname(dest), { recursive: true });
    fs.copyFileSync(path.join(__dirname, t.file[0]), dest);
  }
  if (!on && t.run) await runAll(t.run.off);
  for (const [key, name, type, onValue, offValue] of t.reg || []) {
    const keys = await reg.expand(key);
    if (keys.length === 0 && on) throw new Error('This PC has none of the settings this tweak changes.');
    for (const k of keys) {
      const cur = await reg.get(k, name);
      if (on && !same(cur, onValue)) await reg.set(k, name, type, onValue);
      // turning off puts back only the values that are still the tweak's own
      if (!on && cur != null && same(cur, onValue)) {
        if (offValue === null) await reg.remove(k, name); else await reg.set(k, name, type, offValue);
      }
    }
  }
  if (on && t.run) await runAll(t.run.on);
  if (!on && t.file) fs.rmSync(dest, { force: true });
}

// One tweak turned on or off and read back: the result row App.SetTweaks reads.
async function change(t, on, before, ctx) {
  if (on ? before.on : before.none) {
    return { id: t.id, ok: true, error: '', note: on ? 'Already on.' : 'Already off.', verify: on ? 'active' : 'reverted' };
  }
  let error = '';
  try { await apply(t, on); } catch (e) { error = e.message; }
  const after = (await probe([t])).get(t.id);
  const known = after.parts.filter((p) => p !== null);
  const verify = after.on ? 'active' : after.none ? 'reverted'
    : !error && after.unknown && known.every((p) => p === on) ? 'set' : 'unchanged';
  if (!error && verify !== (on ? 'active' : 'reverted') && verify !== 'set') error = 'Windows did not keep the change.';
  ctx.log(error ? `✗ ${t.name}: ${error}` : `${on ? '✓' : '↺'} ${t.name}`, error ? 'err' : 'ok');
  return { id: t.id, ok: !error, error, note: '', verify };
}

async function setMany(ids, on, ctx) {
  const list = ids.map((id) => byId.get(id)).filter(Boolean);
  const before = await probe(list);
  const results = [];
  for (const [i, id] of ids.entries()) {
    const t = byId.get(id);
    if (!t) { results.push({ id, ok: false, error: `Rendara has no tweak "${id}".`, note: '', verify: '' }); continue; }
    ctx.progress(Math.round((i * 100) / ids.length), (on ? 'Applying: ' : 'Reverting ') + t.name);
    results.push(await change(t, on, before.get(id), ctx));
  }
  ctx.progress(100, null);
  return results;
}

module.exports = {
  // args: win11, the user's choice of Windows version (App.Win11Now)
  async catalog({ win11 }) {
    const m = await machine(win11);
    const tweaks = data.tweaks.map((t) => {
      const entry = { id: t.id, cat: t.cat, name: t.name, desc: t.desc, level: t.level, rec: !!t.rec, reboot: !!t.reboot, show: true, why: '', noFull: !!t.noFull };
      for (const [flag, over] of Object.entries(t.when || {})) if (m.flags.has(flag)) Object.assign(entry, over);
      return entry;
    });
    return {
      vendor: m.vendor, laptop: m.laptop, win11: m.win11,
      gpu: m.gpu ? { name: m.gpu.name, adapter: m.gpu.adapter, driver: m.gpu.driver, driverDate: m.gpu.driverDate, api: m.gpu.api } : null,
      defaults_by_profile: { balanced: m.laptop ? 'Balanced for laptops' : 'Balanced for desktops' },
      tweaks,
      clean: data.clean.map(({ id, name, desc, safe }) => ({ id, name, desc, safe })),
    };
  },

  async state() {
    const st = await probe(data.tweaks);
    return { tweaks: Object.fromEntries(data.tweaks.map((t) => [t.id, st.get(t.id).on])) };
  },

  // args: ids (tweak ids), value "on" | "off"
  async tweaks({ ids = [], value }, ctx) {
    if (value !== 'on' && value !== 'off') throw new Error('Say "on" or "off" for the tweaks.');
    return { results: await setMany(ids, value === 'on', ctx) };
  },

  // Finishes the tweaks that are half in place (Windows put some of their values back), or turns on the ids given.
  async 'tweaks.apply'({ ids } = {}, ctx) {
    if (!ids) {
      const st = await probe(data.tweaks);
      ids = data.tweaks.filter((t) => { const s = st.get(t.id); return !s.on && s.parts.includes(true); }).map((t) => t.id);
    }
    return { results: await setMany(ids, true, ctx) };
  },

  // Turns off every tweak that is on: counts of reverted and failed ones, and whether Windows needs a restart.
  async revert_all(args, ctx) {
    const st = await probe(data.tweaks);
    const on = data.tweaks.filter((t) => st.get(t.id).on).map((t) => t.id);
    const results = await setMany(on, false, ctx);
    const done = results.filter((r) => r.ok);
    return {
      reverted: done.length,
      failed: results.length - done.length,
      restart: done.some((r) => byId.get(r.id).reboot),
      results,
    };
  },
};
