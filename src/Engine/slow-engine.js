// Rendara's engine. Run as `node slow-engine.js <logPath>`; one JSON message per line:
//   in:  {"id":1,"script":"catalog","args":{...}}
//   out: {"id":1,"ok":true,"result":...} | {"id":1,"ok":false,"error":"readable message"}
//        {"log":"text","level":"info|ok|warn|err|task"}  {"progress":0..100,"status":"..."}  {"ready":true} once
// Commands: every other *.js file in this folder exports { "<script name>": async (args, ctx) => result };
// ctx.log(text, level = "info") and ctx.progress(pct, status) report while a command runs.
'use strict';
const fs = require('fs');
const path = require('path');
const readline = require('readline');

const logPath = process.argv[2] || null;
const send = (msg) => process.stdout.write(JSON.stringify(msg) + '\n');

function stamp() {
  const d = new Date(), p = (n) => String(n).padStart(2, '0');
  return `${d.getFullYear()}-${p(d.getMonth() + 1)}-${p(d.getDate())} ${p(d.getHours())}:${p(d.getMinutes())}:${p(d.getSeconds())}`;
}

function log(text, level = 'info') {
  text = String(text);
  if (logPath) {
    try { fs.appendFileSync(logPath, `[${stamp()}] [engine] ${text}\n`); } catch { /* the log is best-effort, as in Log.Write */ }
  }
  send({ log: text, level });
}

function progress(pct, status) {
  send({ progress: pct, status: status ?? null });
}

const ctx = { log, progress };
const commands = {};
for (const file of fs.readdirSync(__dirname).sort()) {
  if (!file.endsWith('.js') || file === path.basename(__filename)) continue;
  try { Object.assign(commands, require(path.join(__dirname, file))); }
  catch (e) { log(`✗ ${file} could not be loaded: ${e.message}`, 'err'); }
}

async function handle({ id, script, args }) {
  if (!Object.hasOwn(commands, script) || typeof commands[script] !== 'function') {
    return send({ id, ok: false, error: `The engine has no command "${script}".` });
  }
  try {
    const result = await commands[script](args ?? {}, ctx);
    send({ id, ok: true, result: result ?? null });
  } catch (e) {
    log(`✗ ${script}: ${e && e.message ? e.message : e}`, 'err');
    send({ id, ok: false, error: e && e.message ? e.message : String(e) });
  }
}

readline.createInterface({ input: process.stdin })
  .on('line', (line) => { if (line.trim()) handle(JSON.parse(line)); })
  .on('close', () => process.exit(0));
send({ ready: true });
