// Hardware and health reads for Cache (Home's checks, the Hardware page, Settings' uninstall switch).
//
// hardware_info, no args -> { system: {          (Cache.Hardware is reply.system; Home and the Hardware page read it)
//   sys:    { name, cores, threads, maxClock }   processor; maxClock in MHz; 0 when not known
//   mb:     { mfr, product, version, date, biosAgeYears }
//             board maker and model (Actions.BiosPage(mfr, product) searches the model), BIOS version, BIOS date
//             "yyyy-mm-dd"; biosAgeYears is the BIOS age in MONTHS (the name is what the pages read; 0 when not known)
//   health: { status, summary, temp, mem, percentUsed, Free, disks: [disk] }   storage
//             status "ok" (every drive healthy) | "warn" (a drive failing) | "check" (a warning or worn out) | "" unknown;
//             summary one sentence; temp the hottest drive in °C (0 unknown); mem "2 drives, 1.5 TB";
//             percentUsed % of all volumes' space used; Free GB free on all volumes
//             disk: { Volume ("C: D: · model"), mfr (Windows' health word: Healthy, Warning, Unhealthy), wear ("3%" or ""),
//                     freeGB, usedGB, percentUsed, hours (powered-on hours, 0 unknown) }
//   fans:   { state, message }                   state "warn" when a fan reports a fault, "ok", or "" when none is reported
//   temps:  [ { label, value } ]                  ACPI thermal zones, °C (Home warns at 80)
//   cells:  [ { name, id, ssid, ch, maxPass, mbit, linkVisible } ]   Wi-Fi adapters: description, interface name,
//             network, channel, signal %, receive rate in Mbit/s; linkVisible "" when connected, "no" when not
//   aps:    [ { label, band, ch, pass } ]         Wi-Fi bands around: label "2.4 GHz", band "7 networks", ch the channels
//             the band has, pass the channels in use (the page bars the free share)                               }}
// system_health, no args -> { health: { batteryHealth, clean, auto } }   (Cache.Health is reply.health)
//   batteryHealth % of the design capacity (100 without a battery); clean false after an unexpected shutdown in the
//   last 14 days; auto true while the uninstall clean-up is on: HKLM\SOFTWARE\Rendara value UninstallHook
//   (uninstall_hook_on writes it, uninstall_hook_off removes it).
// What Windows can't tell is left empty and said in the log.
'use strict';
const { run, psJson, reg, RENDARA } = require('./lib/win');

const BIOS = 'HKLM\\HARDWARE\\DESCRIPTION\\System\\BIOS';
const CPU = 'HKLM\\HARDWARE\\DESCRIPTION\\System\\CentralProcessor';
const BATTERY = 'HKLM\\SYSTEM\\CurrentControlSet\\Enum\\ACPI\\PNP0C0A';
const GB = 1024 ** 3;

const DETAILS = [
  "$ErrorActionPreference = 'SilentlyContinue'",
  '$o = [ordered]@{}',
  '$o.cores = [int](Get-CimInstance Win32_Processor | Measure-Object NumberOfCores -Sum).Sum',
  '$o.temps = @(Get-CimInstance -Namespace root/wmi -ClassName MSAcpi_ThermalZoneTemperature | ForEach-Object { @{ name = $_.InstanceName; k10 = $_.CurrentTemperature } })',
  '$o.fans = @(Get-CimInstance Win32_Fan | ForEach-Object { @{ name = $_.Name; status = [string]$_.Status } })',
  '$vols = @{}',
  'Get-Volume | Where-Object DriveLetter | ForEach-Object { $vols[[string]$_.DriveLetter] = @($_.Size, $_.SizeRemaining) }',
  '$parts = @(Get-Partition | Where-Object DriveLetter)',
  '$o.disks = @(Get-PhysicalDisk | ForEach-Object { $p = $_; $r = $p | Get-StorageReliabilityCounter; @{ model = $p.FriendlyName; '
    + 'health = [string]$p.HealthStatus; size = $p.Size; wear = $r.Wear; temp = $r.Temperature; hours = $r.PowerOnHours; '
    + 'vols = @($parts | Where-Object { $_.DiskNumber -eq [int]$p.DeviceId } | ForEach-Object { $l = [string]$_.DriveLetter; '
    + '@{ letter = $l; size = $vols[$l][0]; free = $vols[$l][1] } }) } })',
  '$o | ConvertTo-Json -Depth 5 -Compress',
].join('; ');

const HEALTH = [
  "$ErrorActionPreference = 'SilentlyContinue'",
  '$full = (Get-CimInstance -Namespace root/wmi -ClassName BatteryFullChargedCapacity | Measure-Object FullChargedCapacity -Sum).Sum',
  '$design = (Get-CimInstance -Namespace root/wmi -ClassName BatteryStaticData | Measure-Object DesignedCapacity -Sum).Sum',
  "$since = (Get-Date).AddDays(-14)",
  "$crashes = @(Get-WinEvent -FilterHashtable @{ LogName = 'System'; ProviderName = 'Microsoft-Windows-Kernel-Power'; Id = 41; StartTime = $since } -MaxEvents 10).Count",
  '@{ full = [double]$full; design = [double]$design; crashes = $crashes } | ConvertTo-Json -Compress',
].join('; ');

const str = (v) => (v && typeof v.data === 'string' ? v.data.trim() : '');
const list = (v) => (v == null ? [] : [].concat(v));

// months from a date to today, counting only whole months
function monthsSince(y, m, d, now = new Date()) {
  return (now.getFullYear() - y) * 12 + (now.getMonth() + 1 - m) - (now.getDate() < d ? 1 : 0);
}

async function board() {
  const v = (await reg.read(BIOS))?.values ?? {};
  const date = /^(\d{1,2})\/(\d{1,2})\/(\d{4})$/.exec(str(v.BIOSReleaseDate));
  const [y, m, d] = date ? [Number(date[3]), Number(date[1]), Number(date[2])] : [];
  return {
    mfr: str(v.BaseBoardManufacturer) || str(v.SystemManufacturer),
    product: str(v.BaseBoardProduct) || str(v.SystemProductName),
    version: str(v.BIOSVersion),
    date: date ? `${y}-${String(m).padStart(2, '0')}-${String(d).padStart(2, '0')}` : '',
    biosAgeYears: date ? Math.max(0, monthsSince(y, m, d)) : 0,
  };
}

async function processor() {
  const cpu = await reg.read(CPU);
  const first = cpu ? (await reg.read(`${CPU}\\0`))?.values ?? {} : {};
  return {
    name: str(first.ProcessorNameString).replace(/\s+/g, ' '),
    cores: 0,
    threads: cpu ? cpu.subkeys.filter((k) => /\\\d+$/.test(k)).length : 0,
    maxClock: Number(first['~MHz']?.data) || 0,
  };
}

function storage(disks) {
  const rows = list(disks).map((d) => {
    const vols = list(d.vols);
    const size = vols.reduce((s, v) => s + (Number(v.size) || 0), 0), free = vols.reduce((s, v) => s + (Number(v.free) || 0), 0);
    return {
      Volume: [vols.map((v) => v.letter + ':').join(' '), d.model].filter(Boolean).join(' · '),
      mfr: d.health || '',
      wear: d.wear == null ? '' : `${d.wear}%`,
      freeGB: Math.round(free / GB),
      usedGB: Math.round((size - free) / GB),
      percentUsed: size > 0 ? Math.round(((size - free) * 100) / size) : 0,
      hours: Number(d.hours) || 0,
      size: Number(d.size) || 0, volSize: size, volFree: free, temp: Number(d.temp) || 0, wearPct: Number(d.wear) || 0,
    };
  });
  const failing = rows.filter((r) => r.mfr === 'Unhealthy'), worn = rows.filter((r) => r.mfr === 'Warning' || r.wearPct >= 80);
  const size = rows.reduce((s, r) => s + r.volSize, 0), free = rows.reduce((s, r) => s + r.volFree, 0);
  const total = rows.reduce((s, r) => s + r.size, 0);
  const tb = total >= 1000 * GB ? `${(total / (1024 * GB)).toFixed(1)} TB` : `${Math.round(total / GB)} GB`;
  const name = (r) => r.Volume || 'A drive';
  return {
    status: rows.length === 0 ? '' : failing.length ? 'warn' : worn.length ? 'check' : 'ok',
    summary: rows.length === 0 ? 'Windows did not report the drives.'
      : failing.length ? `${name(failing[0])} is failing. Back up your files now.`
        : worn.length ? `${name(worn[0])} reports wear. Keep a backup of your files.`
          : rows.length === 1 ? 'The drive reports healthy.' : `All ${rows.length} drives report healthy.`,
    temp: Math.max(0, ...rows.map((r) => r.temp)),
    mem: rows.length === 0 ? '' : `${rows.length} ${rows.length === 1 ? 'drive' : 'drives'}, ${tb}`,
    percentUsed: size > 0 ? Math.round(((size - free) * 100) / size) : 0,
    Free: Math.round(free / GB),
    disks: rows.map(({ Volume, mfr, wear, freeGB, usedGB, percentUsed, hours }) => ({ Volume, mfr, wear, freeGB, usedGB, percentUsed, hours })),
  };
}

// netsh's "Name : value" report as [name, value] pairs (a numbered name, "BSSID 1", without its number)
const fields = (text) => text.split(/\r?\n/).map((line) => /^\s*([^:]+?)\s+:\s(.*)$/.exec(line)).filter(Boolean)
  .map((m) => [m[1].replace(/\s+\d+$/, ''), m[2].trim()]);

// one object per block that starts with `first`
function blocks(text, first) {
  const out = [];
  for (const [key, val] of fields(text)) {
    if (key === first) out.push({});
    if (out.length) out[out.length - 1][key] = val;
  }
  return out;
}

const bandOf = (b, ch) => (b && /GHz/.test(b) ? b : Number(ch) <= 14 ? '2.4 GHz' : '5 GHz');
const CHANNELS = { '2.4 GHz': 13, '5 GHz': 25, '6 GHz': 59 };

async function wifi(ctx) {
  const netsh = (args) => run('netsh', args, { timeout: 20000 }).then((r) => (r.code === 0 ? r.out : ''));
  let ifs, nets;
  try { [ifs, nets] = [await netsh(['wlan', 'show', 'interfaces']), await netsh(['wlan', 'show', 'networks', 'mode=bssid'])]; }
  catch (e) { ctx.log(`Wi-Fi could not be read: ${e.message}`, 'warn'); return { cells: [], aps: [] }; }
  const cells = blocks(ifs, 'Name').map((i) => ({
    name: i.Description || i.Name, id: i.Name || '', ssid: i.SSID || '', ch: Number(i.Channel) || 0,
    maxPass: parseInt(i.Signal, 10) || 0, mbit: Number(i['Receive rate (Mbps)']) || 0,
    linkVisible: /^connected$/i.test(i.State || '') ? '' : 'no',
  }));
  // every BSSID line starts an access point; it inherits the SSID block it sits in
  const seen = new Map();
  let ssid = '', last = null;
  for (const [key, val] of fields(nets)) {
    if (key === 'SSID') ssid = val;
    if (key === 'BSSID') seen.set(val, last = { ssid, band: '', ch: 0 });
    if (last && key === 'Band') last.band = val;
    if (last && key === 'Channel') last.ch = Number(val) || 0;
  }
  const bands = new Map();
  for (const ap of seen.values()) {
    const band = bandOf(ap.band, ap.ch);
    if (!bands.has(band)) bands.set(band, { networks: new Set(), channels: new Set() });
    bands.get(band).networks.add(ap.ssid);
    bands.get(band).channels.add(ap.ch);
  }
  const aps = [...bands].map(([band, b]) => ({
    label: band, band: `${b.networks.size} ${b.networks.size === 1 ? 'network' : 'networks'}`,
    ch: CHANNELS[band] || b.channels.size, pass: b.channels.size,
  }));
  return { cells, aps };
}

module.exports = {
  async hardware_info(args, ctx) {
    const details = psJson(DETAILS).catch((e) => { ctx.log(`Hardware details could not be read: ${e.message}`, 'warn'); return null; });
    const [more, sys, mb, w] = await Promise.all([details.then((d) => d ?? {}), processor(), board(), wifi(ctx)]);
    sys.cores = Number(more.cores) || 0;
    const fans = list(more.fans), bad = fans.filter((f) => f.status && !/^ok$/i.test(f.status));
    return {
      system: {
        sys, mb,
        health: storage(more.disks),
        fans: {
          state: fans.length === 0 ? '' : bad.length ? 'warn' : 'ok',
          message: bad.length ? `${bad[0].name || 'A fan'} reports "${bad[0].status}". Check that it spins and is not blocked.` : '',
        },
        temps: list(more.temps).filter((t) => Number(t.k10) > 0).map((t) => ({
          label: String(t.name || '').split('\\').pop().replace(/_\d+$/, '') || 'Thermal zone',
          value: Math.round(Number(t.k10) / 10 - 273.15),
        })),
        ...w,
      },
    };
  },

  async system_health(args, ctx) {
    const [battery, hook] = await Promise.all([reg.read(BATTERY), reg.get(RENDARA, 'UninstallHook')]);
    let h = {};
    try { h = (await psJson(HEALTH)) ?? {}; }
    catch (e) { ctx.log(`Battery and shutdown history could not be read: ${e.message}`, 'warn'); }
    return {
      health: {
        batteryHealth: battery && h.design > 0 ? Math.round((h.full * 100) / h.design) : 100,
        clean: !(h.crashes > 0),
        auto: hook != null,
      },
    };
  },
};
