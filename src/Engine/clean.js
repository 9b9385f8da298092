// Junk cleaning: clean_sizes (what each clean item of catalog.json would free) and silent_filter_clean (deletes it).
// Folders come from the environment as Windows has it (%TEMP%, %SystemRoot%, %LOCALAPPDATA%, %ProgramData%);
// files Windows or a program still holds open are left where they are.
'use strict';
const fs = require('fs');
const fsp = fs.promises;
const path = require('path');
const { expand } = require('./lib/win');

const items = require('./catalog.json').clean;

const glob = (p) => new RegExp('^' + p.replace(/[.+^${}()|[\]\\]/g, '\\$&').replace(/\*/g, '.*').replace(/\?/g, '.') + '$', 'i');

// the files and folders an item deletes: a folder's whole content, or the files in it that match the pattern
async function targets(item) {
  const out = [], seen = new Set();
  for (const [folder, pattern] of item.paths) {
    const dir = expand(folder) && path.resolve(expand(folder));
    if (!dir || seen.has(dir.toLowerCase() + '|' + pattern)) continue;
    seen.add(dir.toLowerCase() + '|' + pattern);
    let names;
    try { names = await fsp.readdir(dir); } catch { continue; }
    for (const n of pattern ? names.filter((x) => glob(pattern).test(x)) : names) out.push(path.join(dir, n));
  }
  return out;
}

async function size(p) {
  let st;
  try { st = await fsp.lstat(p); } catch { return 0; }
  if (!st.isDirectory()) return st.size;
  let total = 0;
  for (const n of await fsp.readdir(p).catch(() => [])) total += await size(path.join(p, n));
  return total;
}

// deletes what it can; the bytes of the files it deleted
async function remove(p) {
  let st;
  try { st = await fsp.lstat(p); } catch { return 0; }
  if (st.isDirectory()) {
    let freed = 0;
    for (const n of await fsp.readdir(p).catch(() => [])) freed += await remove(path.join(p, n));
    await fsp.rmdir(p).catch(() => {});
    return freed;
  }
  try { await fsp.rm(p, { force: true }); return st.size; } catch { return 0; }
}

async function itemSize(item) {
  let total = 0;
  for (const p of await targets(item)) total += await size(p);
  return total;
}

const mb = (b) => (b / 1048576).toFixed(1) + ' MB';

module.exports = {
  async clean_sizes() {
    const sizes = {};
    for (const item of items) sizes[item.id] = await itemSize(item);
    return { sizes };
  },

  // args: ids (clean item ids). Engine.Do adds "cleaned" to the total cleaned bytes shown on Home.
  async silent_filter_clean({ ids = [] } = {}, ctx) {
    const chosen = items.filter((i) => ids.includes(i.id));
    const freed = {};
    let cleaned = 0;
    for (const [n, item] of chosen.entries()) {
      ctx.progress(Math.round((n * 100) / chosen.length), 'Cleaning: ' + item.name);
      freed[item.id] = 0;
      for (const p of await targets(item)) freed[item.id] += await remove(p);
      cleaned += freed[item.id];
      ctx.log(`✓ ${item.name}: ${mb(freed[item.id])}`, 'ok');
    }
    ctx.progress(100, null);
    return { cleaned, items: freed };
  },
};
