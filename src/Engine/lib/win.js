// Shared helpers for the engine's command modules: Windows work goes through Windows' own programs.
// (This folder holds no commands: slow-engine.js only loads the *.js files beside it.)
//   run(file, args, {timeout, input})  -> {code, out, err}; throws only when the program can't start or times out
//   must(file, args, opts)             -> stdout; throws the program's own message when it exits non-zero
//   ps(script, opts) / psJson(script)  -> powershell's stdout / its ConvertTo-Json output parsed
//   powershellFile(file, args)         -> powershell's arguments that run a script file of the engine's
//   reg.read(key)                      -> {key, values: {name: {type, data}}, subkeys: [full paths]} or null
//   reg.get(key, name)                 -> {type, data} or null;  reg.set(key, name, type, data);  reg.remove(key, name?)
//   reg.value(read, name)              -> the same from what reg.read gave (or null); names match without case, as in Windows
//   reg.expand(key)                    -> the keys a pattern with one "*" segment stands for (e.g. ...\Interfaces\*)
//   RENDARA, SYSTEM_RESTORE            -> the keys of what the engine remembers between calls, and of System Restore
//   expand(text)                       -> %VAR% replaced from the environment; null when a variable is not set
//   mapLimit(items, n, fn)             -> Promise.all(items.map(fn)) with at most n running at once
//   dataDir()                          -> %ProgramData%\Rendara, what outlives the engine's folder (new at every start)
//   tasks.xml(name)                    -> a scheduled task's definition (XML), or null when the task is not there
//   tasks.create(name, minutes, script, {copy, args}) / tasks.remove(name)   Rendara's timers (see below)
// REG_DWORD/REG_QWORD data are numbers, REG_MULTI_SZ an array of strings, the other types strings.
'use strict';
const fs = require('fs');
const path = require('path');
const { spawn } = require('child_process');

function run(file, args = [], { timeout = 120000, input } = {}) {
  return new Promise((resolve, reject) => {
    let child;
    try { child = spawn(file, args, { windowsHide: true }); }
    catch (e) { return reject(new Error(`${file} could not be started: ${e.message}`)); }
    const out = [], err = [];
    const timer = setTimeout(() => { child.kill(); reject(new Error(`${file} did not finish within ${Math.round(timeout / 1000)} s.`)); }, timeout);
    child.stdout.on('data', (d) => out.push(d));
    child.stderr.on('data', (d) => err.push(d));
    child.on('error', (e) => {
      clearTimeout(timer);
      reject(new Error(e.code === 'ENOENT' ? `${file} was not found on this PC.` : `${file} could not be started: ${e.message}`));
    });
    child.on('close', (code) => {
      clearTimeout(timer);
      resolve({ code, out: Buffer.concat(out).toString('utf8'), err: Buffer.concat(err).toString('utf8') });
    });
    if (input != null) child.stdin.end(input); else child.stdin.end();
  });
}

async function must(file, args, opts) {
  const r = await run(file, args, opts);
  if (r.code !== 0) throw new Error((r.err.trim() || r.out.trim() || `${file} failed with exit code ${r.code}.`).split(/\r?\n/)[0]);
  return r.out;
}

const ps = (script, opts) => must('powershell', ['-NoProfile', '-NonInteractive', '-ExecutionPolicy', 'Bypass', '-Command',
  '[Console]::OutputEncoding = [Text.Encoding]::UTF8; ' + script], opts);

const powershellFile = (file, args = []) =>
  ['-NoProfile', '-NonInteractive', '-WindowStyle', 'Hidden', '-ExecutionPolicy', 'Bypass', '-File', file, ...args];

async function psJson(script, opts) {
  const out = (await ps(script, opts)).trim();
  return out ? JSON.parse(out) : null;
}

const RENDARA = 'HKLM\\SOFTWARE\\Rendara';
const SYSTEM_RESTORE = 'HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\SystemRestore';
const NUMERIC = new Set(['REG_DWORD', 'REG_QWORD']);

function toData(type, text) {
  if (NUMERIC.has(type)) return Number(BigInt(text));
  if (type === 'REG_MULTI_SZ') return text === '' ? [] : text.split('\\0');
  return text;
}

const reg = {
  async read(key) {
    const r = await run('reg', ['query', key, '/reg:64']);
    if (r.code !== 0) return null;
    const lines = r.out.split(/\r?\n/);
    const at = lines.findIndex((l) => l.trim() !== '');
    const res = { key: (lines[at] || key).trim(), values: {}, subkeys: [] };
    for (const line of lines.slice(at + 1)) {
      const m = /^ {4}(.*?) {4}(REG_[A-Z_]+)(?: {4}(.*))?$/.exec(line);
      if (m) res.values[m[1] === '(Default)' ? '' : m[1]] = { type: m[2], data: toData(m[2], m[3] ?? '') };
      else if (line.trim()) res.subkeys.push(line.trim());
    }
    return res;
  },
  async get(key, name) {
    return reg.value(await reg.read(key), name);
  },
  value(k, name) {
    const n = k ? Object.keys(k.values).find((v) => v.toLowerCase() === name.toLowerCase()) : undefined;
    return n === undefined ? null : k.values[n];
  },
  async set(key, name, type, data) {
    const d = type === 'REG_MULTI_SZ' ? [].concat(data).join('\\0') : String(data);
    await must('reg', ['add', key, ...(name === '' ? ['/ve'] : ['/v', name]), '/t', type, '/d', d, '/f', '/reg:64']);
  },
  async remove(key, name) {
    const what = name === undefined ? [] : name === '' ? ['/ve'] : ['/v', name];
    await must('reg', ['delete', key, ...what, '/f', '/reg:64']);
  },
  async expand(pattern) {
    const i = pattern.indexOf('\\*');
    if (i < 0) return [pattern];
    const parent = await reg.read(pattern.slice(0, i));
    return parent ? parent.subkeys.map((s) => s + pattern.slice(i + 2)) : [];
  },
};

function expand(text) {
  let missing = false;
  const out = String(text).replace(/%([^%]+)%/g, (_, name) => {
    const k = Object.keys(process.env).find((e) => e.toLowerCase() === name.toLowerCase());
    if (k === undefined || process.env[k] === '') missing = true;
    return k === undefined ? '' : process.env[k];
  });
  return missing ? null : out;
}

async function mapLimit(items, n, fn) {
  const res = new Array(items.length);
  let next = 0;
  const worker = async () => { while (next < items.length) { const i = next++; res[i] = await fn(items[i], i); } };
  await Promise.all(Array.from({ length: Math.min(n, items.length) }, worker));
  return res;
}

function dataDir() {
  const dir = expand('%ProgramData%');
  if (!dir) throw new Error('The ProgramData folder is not set in the environment.');
  return path.join(dir, 'Rendara');
}

// Rendara's timers: scheduled tasks that run a copy of one of the engine's powershell scripts as SYSTEM
const tasks = {
  async xml(name) {
    const r = await run('schtasks', ['/query', '/tn', name, '/xml']);
    return r.code === 0 ? r.out : null;
  },
  // copies the script to dataDir() (as `copy`, or its own name) and has the task run it every `minutes` with `args`
  async create(name, minutes, script, { copy = script, args = '' } = {}) {
    const dest = path.join(dataDir(), copy);
    fs.mkdirSync(path.dirname(dest), { recursive: true });
    fs.copyFileSync(path.join(__dirname, '..', script), dest);
    await must('schtasks', ['/create', '/f', '/tn', name, '/sc', 'minute', '/mo', String(minutes), '/ru', 'SYSTEM', '/rl', 'HIGHEST',
      '/tr', `powershell -NoProfile -NonInteractive -WindowStyle Hidden -ExecutionPolicy Bypass -File "${dest}"${args}`]);
  },
  async remove(name) {
    if ((await run('schtasks', ['/query', '/tn', name])).code === 0) await must('schtasks', ['/delete', '/f', '/tn', name]);
  },
};

module.exports = { run, must, ps, psJson, powershellFile, reg, RENDARA, SYSTEM_RESTORE, expand, mapLimit, dataDir, tasks };
