// Game lists: game_profiles (the games that start a game session, from catalog.json) and known_games (where those
// games are installed, found in the Steam libraries and the Epic Games launcher's manifests).
'use strict';
const fs = require('fs');
const fsp = fs.promises;
const path = require('path');
const library = require('./lib/library');

const games = require('./catalog.json').games;

async function steamGameFolders() {
  const out = [];
  for (const lib of await library.steamLibraries()) {
    const common = path.join(lib, 'steamapps', 'common');
    for (const n of await fsp.readdir(common).catch(() => [])) out.push(path.join(common, n));
  }
  return out;
}

async function epicGameFolders() {
  return (await library.epicManifests()).map((m) => m.InstallLocation).filter(Boolean);
}

// the game executables (by the catalog's process names) at most four folders below a game's install folder
async function findExes(root, names, depth, found) {
  const entries = await fsp.readdir(root, { withFileTypes: true }).catch(() => []);
  for (const e of entries) {
    const p = path.join(root, e.name);
    if (e.isDirectory() && depth < 4) await findExes(p, names, depth + 1, found);
    else if (e.isFile() && e.name.toLowerCase().endsWith('.exe') && names.has(e.name.slice(0, -4).toLowerCase())) found.push(p);
  }
}

module.exports = {
  // the catalog's games and the library's enabled ones
  async game_profiles() {
    const mine = library.read().filter((g) => g.enabled).map((g) => ({ name: g.name, exe: path.basename(g.id, path.extname(g.id)) }));
    return { profiles: [...games.map(({ name, exe }) => ({ name, exe })), ...mine] };
  },

  async known_games() {
    const names = new Set(games.map((g) => g.exe.toLowerCase()));
    const found = [];
    for (const root of [...(await steamGameFolders()), ...(await epicGameFolders())]) await findExes(root, names, 0, found);
    return { found: found.map((p) => ({ path: p })) };
  },
};
