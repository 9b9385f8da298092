// Network page commands: network_info (the connected adapters), dns_set, dns_bench, latency_test, and the quick fixes
// dns_flush, ip_renew, net_reset. The DNS providers are the page's pills; the setting RENDARA_DNS_SERVERS
// ("Name=address[:port],...") replaces them with other servers (e.g. ones on this machine).
'use strict';
const dns = require('dns');
const { run, must, ps, psJson, mapLimit } = require('./lib/win');

const DNS = {
  Cloudflare: ['1.1.1.1', '1.0.0.1'],
  Google: ['8.8.8.8', '8.8.4.4'],
  Quad9: ['9.9.9.9', '149.112.112.112'],
  OpenDNS: ['208.67.222.222', '208.67.220.220'],
  AdGuard: ['94.140.14.14', '94.140.15.15'],
};
const AUTO = 'auto';
const BENCH_NAMES = ['www.google.com', 'www.cloudflare.com', 'www.microsoft.com', 'store.steampowered.com', 'www.epicgames.com'];
const TIMEOUT_MS = 9999;   // what the page reads as "timeout"
const PINGS = 10;

function providers() {
  const set = process.env.RENDARA_DNS_SERVERS;
  if (!set) return DNS;
  return Object.fromEntries(set.split(',').map((p) => p.split('=').map((s) => s.trim()))
    .filter((p) => p.length === 2 && p[0] && p[1]).map(([name, addr]) => [name, [addr]]));
}
const hostOf = (addr) => (/^[^:]+:\d+$/.test(addr) ? addr.replace(/:\d+$/, '') : addr);   // "a.b.c.d:port" -> "a.b.c.d"
const quote = (s) => `'${String(s).replace(/'/g, "''")}'`;

// the adapters that are up, with their IPv4 settings; the ones with a gateway (the way out) first
const ADAPTERS = '$ErrorActionPreference = "Stop"; ConvertTo-Json -Compress -Depth 3 -InputObject @(Get-NetIPConfiguration'
  + ' | Where-Object { $_.NetAdapter.Status -eq "Up" } | ForEach-Object { @{ name = $_.InterfaceAlias; desc = $_.InterfaceDescription;'
  + ' index = $_.InterfaceIndex; ip = @($_.IPv4Address)[0].IPAddress; gateway = @($_.IPv4DefaultGateway)[0].NextHop;'
  + ' speed = $_.NetAdapter.LinkSpeed; media = "" + $_.NetAdapter.PhysicalMediaType;'
  + ' dns = @($_.DNSServer | Where-Object { $_.AddressFamily -eq 2 } | ForEach-Object { $_.ServerAddresses }) } })';

async function adapters() {
  const list = [].concat((await psJson(ADAPTERS)) ?? []);
  return list.sort((a, b) => Number(!a.gateway) - Number(!b.gateway));
}

// netsh wlan show interfaces: one block per Wi-Fi interface, its name first (the labels are in Windows' language)
function wlan(out) {
  return out.split(/\r?\n\s*\r?\n/).map((block) => {
    const kv = [...block.matchAll(/^\s+(\S.*?)\s+:\s(.*)$/gm)].map((m) => [m[1].trim(), m[2].trim()]);
    const pct = kv.find(([, v]) => /^\d+\s*%$/.test(v));
    return { name: kv[0]?.[1], ssid: kv.find(([k]) => k === 'SSID')?.[1] ?? '', signal: pct ? parseInt(pct[1], 10) : -1 };
  }).filter((w) => w.name && w.signal >= 0);
}

// one DNS server: the average time of its answers to BENCH_NAMES (an error answer counts, silence does not)
async function benchOne(addr) {
  const times = [];
  for (const name of BENCH_NAMES) {
    const r = new dns.promises.Resolver({ timeout: 2000, tries: 1 });
    r.setServers([addr]);
    const t = process.hrtime.bigint();
    try { await r.resolve4(name); }
    catch (e) { if (e.code !== dns.NOTFOUND && e.code !== dns.NODATA) continue; }
    times.push(Number(process.hrtime.bigint() - t) / 1e6);
  }
  return times.length ? Math.round((times.reduce((a, b) => a + b, 0) / times.length) * 10) / 10 : TIMEOUT_MS;
}

// ping's replies (lines with TTL=, in any language) -> {avg, jitter, loss}; avg -1 when nothing answered
function pingStats(out) {
  const times = out.split(/\r?\n/).filter((l) => /TTL=/i.test(l))
    .map((l) => /[=<]\s*(\d+(?:[.,]\d+)?)\s*ms/i.exec(l)).filter(Boolean).map((m) => Number(m[1].replace(',', '.')));
  const round = (x) => Math.round(x * 10) / 10;
  const avg = times.length ? round(times.reduce((a, b) => a + b, 0) / times.length) : -1;
  const jitter = times.length > 1 ? round(times.slice(1).reduce((a, t, i) => a + Math.abs(t - times[i]), 0) / (times.length - 1)) : 0;
  return { avg, jitter, loss: Math.round(((PINGS - Math.min(PINGS, times.length)) * 100) / PINGS) };
}

module.exports = {
  // -> {adapters: [{name, desc, wifi, ssid, ip, gateway, speed, dns, signal}]}
  async network_info() {
    const list = await adapters();
    const wifi = list.filter((a) => /802\.11|wireless/i.test(a.media));
    const cells = wifi.length ? wlan((await run('netsh', ['wlan', 'show', 'interfaces'])).out) : [];
    return {
      adapters: list.map((a) => {
        const w = wifi.includes(a) ? cells.find((c) => c.name === a.name) || (wifi.length === 1 && cells.length === 1 ? cells[0] : null) : null;
        return {
          name: a.name, desc: a.desc || '', wifi: wifi.includes(a), ssid: w?.ssid ?? '', ip: a.ip || '', gateway: a.gateway || '',
          speed: a.speed || '', dns: [].concat(a.dns ?? []).join(', '), signal: w ? w.signal : -1,
        };
      }),
    };
  },

  // args: provider ("auto" = the router's DNS again, or one of the providers)
  async dns_set({ provider } = {}, ctx) {
    const list = providers();
    const name = provider === AUTO ? AUTO : Object.keys(list).find((n) => n.toLowerCase() === String(provider ?? '').toLowerCase());
    if (!name) throw new Error(`Rendara has no DNS provider "${provider}".`);
    const servers = name === AUTO ? '-ResetServerAddresses' : `-ServerAddresses @(${list[name].map((a) => quote(hostOf(a))).join(',')})`;
    const out = await ps('$ErrorActionPreference = "Stop"; $ifs = @(Get-NetIPConfiguration | Where-Object { $_.NetAdapter.Status -eq "Up" -and $_.IPv4DefaultGateway });'
      + ` foreach ($i in $ifs) { Set-DnsClientServerAddress -InterfaceIndex $i.InterfaceIndex ${servers} }; Clear-DnsClientCache;`
      + ' $ifs | ForEach-Object { $_.InterfaceAlias }');
    const names = out.split(/\r?\n/).map((s) => s.trim()).filter(Boolean);
    if (names.length === 0) throw new Error('No connected network adapter found.');
    ctx.log(`✓ DNS ${name === AUTO ? 'back to automatic' : 'set to ' + name} on ${names.join(', ')}`, 'ok');
    return { provider: name, adapters: names };
  },

  // -> {servers: [{name, ms}], fastest}; ms 9999 = no answer
  async dns_bench(args, ctx) {
    const list = Object.entries(providers());
    ctx.progress(0, 'Testing DNS servers');
    const servers = await mapLimit(list, list.length, async ([name, addrs]) => ({ name, ms: await benchOne(addrs[0]) }));
    ctx.progress(100, null);
    const best = servers.filter((s) => s.ms < TIMEOUT_MS).sort((a, b) => a.ms - b.ms)[0];
    if (best) ctx.log(`DNS benchmark: ${best.name} answers fastest (${best.ms} ms)`, 'ok');
    return { servers, fastest: best ? best.name : '' };
  },

  // -> {targets: [{name, host, avg, jitter, loss}]}: the router, then the first two DNS providers
  async latency_test(args, ctx) {
    const gw = (await ps('Get-NetRoute -DestinationPrefix 0.0.0.0/0 -ErrorAction SilentlyContinue | Where-Object { $_.NextHop -ne "0.0.0.0" }'
      + ' | Sort-Object { $_.RouteMetric + $_.InterfaceMetric } | Select-Object -First 1 -ExpandProperty NextHop')).trim();
    const targets = [...(gw ? [{ name: 'Router', host: gw }] : []),
      ...Object.entries(providers()).slice(0, 2).map(([name, addrs]) => ({ name, host: hostOf(addrs[0]) }))];
    ctx.progress(0, 'Measuring latency');
    const res = await mapLimit(targets, targets.length, async (t) =>
      ({ ...t, ...pingStats((await run('ping', ['-n', String(PINGS), '-w', '1000', t.host], { timeout: 60000 })).out) }));
    ctx.progress(100, null);
    return { targets: res };
  },

  async dns_flush(args, ctx) {
    await must('ipconfig', ['/flushdns']);
    ctx.log('✓ DNS cache flushed', 'ok');
    return { flushed: true };
  },

  // a new DHCP lease for each connected adapter that gets its address from the router
  async ip_renew(args, ctx) {
    const names = (await ps('Get-NetIPInterface -AddressFamily IPv4 -Dhcp Enabled -ConnectionState Connected -ErrorAction SilentlyContinue'
      + ' | ForEach-Object { $_.InterfaceAlias }')).split(/\r?\n/).map((s) => s.trim()).filter(Boolean);
    if (names.length === 0) throw new Error('No connected adapter gets its address from a router (DHCP).');
    for (const n of names) {
      await run('ipconfig', ['/release', n]);
      await must('ipconfig', ['/renew', n]);
      ctx.log(`✓ IP address renewed on ${n}`, 'ok');
    }
    return { renewed: names };
  },

  // Winsock and TCP/IP back to their defaults; Windows needs a restart
  async net_reset(args, ctx) {
    await must('netsh', ['winsock', 'reset']);
    const ip = await run('netsh', ['int', 'ip', 'reset']);
    // it may fail on a key or two Windows protects and still reset the rest
    if (ip.code !== 0) ctx.log(`TCP/IP reset: ${(ip.err.trim() || ip.out.trim()).split(/\r?\n/).filter(Boolean).pop() ?? ''}`, 'warn');
    ctx.log('✓ Network stack reset: restart Windows to finish', 'ok');
    return { restart: true };
  },
};
