// Game library: library (the games Rendara found or was given; the enabled ones start game sessions, see game_profiles)
// and library.set, one action for the Gaming page's buttons, told apart by its args: none = scan Steam's libraries and the
// Epic Games launcher's manifests; {id, on} = turn a game on or off, adding the exe at id when it isn't in the library;
// {id} = open the folder of a game in the library.
'use strict';
const fs = require('fs');
const fsp = fs.promises;
const path = require('path');
const { run } = require('./lib/win');
const store = require('./lib/library');

const known = require('./catalog.json').games;
const HELPER = /^(unins|setup|install|vc_?redist|dxsetup|dotnet|oalinst|physx|ue\dprereq|crash|report|easyanticheat|battleye|.*launcher|.*helper)/i;
const REDIST = '228980';   // Steamworks Common Redistributables

const same = (a, b) => a.toLowerCase() === b.toLowerCase();
const nameOf = (exe) => known.find((g) => same(g.exe, path.basename(exe, path.extname(exe))))?.name;

// a game folder's main exe: one the catalog knows, else the biggest that isn't an installer, a launcher or a helper
async function mainExe(root) {
  const exes = [];
  for (const p of await store.exesUnder(root, 3)) exes.push({ p, size: (await fsp.stat(p)).size });
  const best = exes.find((x) => nameOf(x.p))
    || exes.filter((x) => !HELPER.test(path.basename(x.p))).sort((a, b) => b.size - a.size)[0];
  return best ? best.p : null;
}

async function steamGames() {
  const out = [];
  for (const lib of await store.steamLibraries()) {
    const apps = path.join(lib, 'steamapps');
    for (const n of await fsp.readdir(apps).catch(() => [])) {
      if (!/^appmanifest_\d+\.acf$/i.test(n) || n.includes(REDIST)) continue;
      const acf = await fsp.readFile(path.join(apps, n), 'utf8').catch(() => '');
      const field = (f) => (new RegExp(`"${f}"\\s+"([^"]*)"`, 'i').exec(acf) || [])[1];
      const exe = field('installdir') && await mainExe(path.join(apps, 'common', field('installdir')));
      if (exe) out.push({ id: exe, name: field('name') || path.basename(exe, '.exe'), launcher: 'Steam' });
    }
  }
  return out;
}

async function epicGames() {
  const out = [];
  for (const m of await store.epicManifests()) {
    const exe = m.InstallLocation && m.LaunchExecutable && path.join(m.InstallLocation, m.LaunchExecutable);
    if (exe && fs.existsSync(exe)) out.push({ id: exe, name: m.DisplayName || path.basename(exe, '.exe'), launcher: 'Epic Games' });
  }
  return out;
}

module.exports = {
  // games: {id (the game's exe), name, launcher, enabled}
  async library() {
    return { games: store.read() };
  },

  // args: none, {id, on} or {id} (above)
  async 'library.set'({ id, on } = {}, ctx) {
    const games = store.read();
    if (id == null) {
      const kept = games.filter((g) => fs.existsSync(g.id));   // a game whose exe is gone leaves the library
      let added = 0;
      for (const f of [...(await steamGames()), ...(await epicGames())]) {
        if (!kept.some((g) => same(g.id, f.id))) { kept.push({ ...f, enabled: true }); added++; }
      }
      store.write(kept);
      ctx.log(`✓ ${kept.length} games in the library, ${added} new`, 'ok');
      return { games: kept.length, added };
    }
    const game = games.find((g) => same(g.id, String(id)));
    if (on === undefined) {
      if (!game) throw new Error(`${id} is not in the game library.`);
      await run('explorer', [path.dirname(game.id)]);   // explorer answers 1 even when it opened the folder
      return { opened: path.dirname(game.id) };
    }
    if (game) game.enabled = !!on;
    else {
      if (!/\.exe$/i.test(id) || !fs.existsSync(id)) throw new Error(`${id} is not a program on this PC.`);
      games.push({ id, name: nameOf(id) || path.basename(id, path.extname(id)), launcher: 'Added by you', enabled: !!on });
      ctx.log('✓ Added to the game library: ' + games[games.length - 1].name, 'ok');
    }
    store.write(games);
    return { games: games.length };
  },
};
