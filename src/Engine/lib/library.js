// The game library (library.js's commands; game_profiles reads the enabled games): library.json in Rendara's data folder
// (the engine runs from <data folder>/engine/<random>/), a list of {id: the game's exe, name, launcher, enabled};
// and where the launchers keep their games (games.js's known_games reads them too).
'use strict';
const fs = require('fs');
const fsp = fs.promises;
const path = require('path');
const { reg, expand } = require('./win');

const FILE = path.resolve(__dirname, '..', '..', '..', 'library.json');

function read() {
  try { return JSON.parse(fs.readFileSync(FILE, 'utf8')); } catch { return []; }
}

function write(games) {
  fs.writeFileSync(FILE + '.tmp', JSON.stringify(games, null, 1));
  fs.renameSync(FILE + '.tmp', FILE);
}

// Steam's library folders: its own, and the ones libraryfolders.vdf names
async function steamLibraries() {
  const steam = await reg.get('HKCU\\Software\\Valve\\Steam', 'SteamPath');
  if (!steam || typeof steam.data !== 'string') return [];
  const libs = [steam.data];
  try {
    const vdf = await fsp.readFile(path.join(steam.data, 'steamapps', 'libraryfolders.vdf'), 'utf8');
    for (const m of vdf.matchAll(/"path"\s+"([^"]+)"/g)) libs.push(m[1].replace(/\\\\/g, '\\'));
  } catch { /* Steam keeps only its own folder */ }
  return [...new Set(libs.map((l) => path.resolve(l)))];
}

// the Epic Games launcher's install manifests, parsed
async function epicManifests() {
  const dir = expand('%ProgramData%/Epic/EpicGamesLauncher/Data/Manifests');
  const out = [];
  for (const n of dir ? await fsp.readdir(dir).catch(() => []) : []) {
    if (!n.toLowerCase().endsWith('.item')) continue;
    try { out.push(JSON.parse(await fsp.readFile(path.join(dir, n), 'utf8'))); } catch { /* not a manifest */ }
  }
  return out;
}

// the .exe files in a game's folder and at most `depth` folders below it
async function exesUnder(root, depth) {
  const out = [];
  for (const e of await fsp.readdir(root, { withFileTypes: true }).catch(() => [])) {
    const p = path.join(root, e.name);
    if (e.isDirectory() && depth > 0) out.push(...(await exesUnder(p, depth - 1)));
    else if (e.isFile() && /\.exe$/i.test(e.name)) out.push(p);
  }
  return out;
}

module.exports = { read, write, steamLibraries, epicManifests, exesUnder };
