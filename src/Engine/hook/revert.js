// Run by Rendara's uninstall entry (see safety.js, uninstall_hook_on) from the copy of the engine it keeps in
// %ProgramData%\Rendara\uninstall: puts every tweak back and stops the memory timers and the memory page's auto purge
// before Rendara is removed.
// It sits in a subfolder, so slow-engine.js doesn't load it as a command module.
'use strict';
const fs = require('fs');
const path = require('path');
const { reg, RENDARA, expand } = require('../lib/win');

const data = expand('%ProgramData%');
const logPath = data && path.join(data, 'Rendara', 'Rendara.log');
const log = (text) => { try { if (logPath) fs.appendFileSync(logPath, `[uninstall] ${text}\n`); } catch { /* best-effort */ } };
const ctx = { log, progress() {} };

(async () => {
  const r = await require('../tweaks').revert_all({}, ctx);
  log(`${r.reverted} tweaks put back, ${r.failed} failed`);
  for (const option of ['trim_interval', 'purge_interval']) {
    await require('../tools').set_option({ option, minutes: 0 }, ctx).catch((e) => log(e.message));
  }
  await require('../memory').mem_autopurge_off({}, ctx).catch((e) => log(e.message));
  for (const name of ['UninstallHook', 'UninstallString']) await reg.remove(RENDARA, name).catch(() => {});
})().catch((e) => { log(`✗ ${e.message}`); process.exitCode = 1; });
