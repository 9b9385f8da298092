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

module.exports = {
  // the catalog's games and the library's enabled ones
  async game_profiles() {
    const mine = library.read().filter((g) => g.enabled).map((g) => ({ name: g.name, exe: path.basename(g.id, path.extname(g.id)) }));
    return { profiles: [...games.map(({ name, exe }) => ({ name, exe })), ...mine] };
  },

  async known_games() {
    const names = new Set(games.map((g) => g.exe.toLowerCase()));
    const found = [];
    // the game executables (by the catalog's process names) at most four folders below a game's install folder
    for (const root of [...(await steamGameFolders()), ...(await epicGameFolders())]) {
      found.push(...(await library.exesUnder(root, 4)).filter((p) => names.has(path.basename(p).slice(0, -4).toLowerCase())));
    }
    return { found: found.map((p) => ({ path: p })) };
  },
};
