// Extras › Windows tools and Updates: the two memory timers (scheduled tasks that run as SYSTEM), their one-shot
// versions (clear the standby list now, restart Explorer), and the check for driver, BIOS and Windows updates.
'use strict';
const path = require('path');
const { spawn } = require('child_process');
const { run, must, psJson, powershellFile, expand, tasks } = require('./lib/win');

// option name -> the scheduled task that runs it and the script it runs (tasks.create copies it to %ProgramData%\Rendara)
const TIMERS = {
  trim_interval: { task: 'Rendara\\Trim idle apps', script: 'trim-idle.ps1', args: '' },
  // its own copy: turning the standby_trim tweak off deletes standby-trim.ps1
  purge_interval: { task: 'Rendara\\Clear standby memory', script: 'standby-trim.ps1', copy: 'clear-standby.ps1', args: ' -MinFreePercent 100' },
};

// minutes between runs of a timer's task; 0 when the task is not there
async function interval(t) {
  const m = /<Interval>PT(?:(\d+)H)?(?:(\d+)M)?<\/Interval>/.exec((await tasks.xml(t.task)) ?? '');
  return m ? Number(m[1] || 0) * 60 + Number(m[2] || 0) : 0;
}

async function processCount(name) {
  const out = await must('tasklist', ['/fi', `imagename eq ${name}`, '/fo', 'csv', '/nh']);
  return out.split(/\r?\n/).filter((l) => l.toLowerCase().startsWith(`"${name}"`)).length;
}

const sleep = (ms) => new Promise((r) => setTimeout(r, ms));

// Windows Update's list of updates not yet installed, drivers included (the Windows Update Agent through COM)
const PENDING = [
  "$ErrorActionPreference = 'Stop'",
  '$found = (New-Object -ComObject Microsoft.Update.Session).CreateUpdateSearcher().Search("IsInstalled=0 and IsHidden=0")',
  'ConvertTo-Json -Compress -Depth 3 -InputObject @($found.Updates | ForEach-Object { [pscustomobject]@{ '
    + 'title = $_.Title; driver = ([int]$_.Type -eq 2); optional = [bool]$_.BrowseOnly; cls = [string]$_.DriverClass; '
    + "maker = [string]$_.DriverManufacturer; date = $(if ($_.DriverVerDate) { $_.DriverVerDate.ToString('yyyy-MM-dd') } else { '' }); "
    + "kb = (@($_.KBArticleIDs) | ForEach-Object { 'KB' + $_ }) -join ', '; size = [int64]$_.MaxDownloadSize } })",
].join('; ');

function kind(u) {
  if (u.driver && /^firmware$/i.test(u.cls)) return 'bios';
  if (u.driver && /^display$/i.test(u.cls)) return 'graphics';
  return u.optional ? 'optional' : 'windows';
}

module.exports = {
  // -> {trim, purge}: minutes between runs of each timer, 0 = off
  async tools_state() {
    const [trim, purge] = await Promise.all([interval(TIMERS.trim_interval), interval(TIMERS.purge_interval)]);
    return { trim, purge };
  },

  // args: option (trim_interval | purge_interval), minutes (0 = off)
  async set_option({ option, minutes } = {}, ctx) {
    const t = Object.hasOwn(TIMERS, String(option)) ? TIMERS[option] : null;
    if (!t) throw new Error(`Rendara has no option "${option}".`);
    const every = Number(minutes);
    if (!Number.isInteger(every) || every < 0 || every > 1439) throw new Error('Pick a time between 1 minute and a day, or Never.');
    if (every === 0) {
      await tasks.remove(t.task);
      ctx.log(`↺ ${t.task.split('\\')[1]}: off`, 'ok');
      return { option, minutes: 0 };
    }
    await tasks.create(t.task, every, t.script, { copy: t.copy, args: t.args });
    ctx.log(`✓ ${t.task.split('\\')[1]}: every ${every} min`, 'ok');
    return { option, minutes: every };
  },

  // Empties the standby list once (the script the purge timer runs)
  async purge_standby(args, ctx) {
    const r = await run('powershell', powershellFile(path.join(__dirname, 'standby-trim.ps1'), ['-MinFreePercent', '100']));
    if (r.code !== 0) {
      throw new Error(`Windows did not clear the standby list (status 0x${(r.code >>> 0).toString(16).toUpperCase()}).`);
    }
    ctx.log('✓ Standby memory cleared', 'ok');
    return { cleared: true };
  },

  // Ends Explorer and starts it again (Windows restarts the shell itself when it can; otherwise it is started here)
  async restart_explorer(args, ctx) {
    const windir = expand('%SystemRoot%') || expand('%windir%');
    if (!windir) throw new Error('The Windows folder is not set in the environment.');
    await run('taskkill', ['/f', '/im', 'explorer.exe']);
    for (let i = 0; i < 10 && (await processCount('explorer.exe')) === 0; i++) await sleep(300);
    if ((await processCount('explorer.exe')) === 0) {
      spawn(path.win32.join(windir, 'explorer.exe'), [], { detached: true, stdio: 'ignore', windowsHide: false }).unref();
    }
    ctx.log('✓ Explorer restarted', 'ok');
    return { restarted: true };
  },

  // -> {summary, items: [{kind, title, detail, version}]}: what Windows Update has waiting for this PC, drivers and
  // firmware (BIOS/UEFI) included; kind is bios, graphics, windows or optional (the kinds Extras › Updates shows)
  async update_check(args, ctx) {
    ctx.progress(10, 'Asking Windows Update');
    const found = (await psJson(PENDING, { timeout: 600000 })) || [];
    ctx.progress(100, null);
    const order = ['bios', 'graphics', 'windows', 'optional'];
    const items = found.map((u) => ({
      kind: kind(u),
      title: u.title,
      detail: u.driver ? [u.maker, u.cls].filter(Boolean).join(' · ')
        : (u.size > 0 ? `${Math.max(1, Math.round(u.size / 1048576))} MB download` : ''),
      version: u.driver ? u.date : u.kb,
    })).sort((a, b) => order.indexOf(a.kind) - order.indexOf(b.kind));
    const needed = items.filter((i) => i.kind !== 'optional').length;
    const summary = items.length === 0 ? 'Everything is up to date: Windows Update has nothing waiting for this PC.'
      : needed === 0 ? `Up to date. ${items.length} optional update${items.length > 1 ? 's' : ''} can be installed from Windows Update.`
        : `${needed} update${needed > 1 ? 's' : ''} waiting for this PC. Install them from Windows Update.`;
    return { summary, items };
  },
};
