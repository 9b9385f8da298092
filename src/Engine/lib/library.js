// The game library (library.js's commands; game_profiles reads the enabled games): library.json in Rendara's data folder
// (the engine runs from <data folder>/engine/<random>/), a list of {id: the game's exe, name, launcher, enabled}.
'use strict';
const fs = require('fs');
const path = require('path');

const FILE = path.resolve(__dirname, '..', '..', '..', 'library.json');

function read() {
  try { return JSON.parse(fs.readFileSync(FILE, 'utf8')); } catch { return []; }
}

function write(games) {
  fs.writeFileSync(FILE + '.tmp', JSON.stringify(games, null, 1));
  fs.renameSync(FILE + '.tmp', FILE);
}

module.exports = { read, write };
