// The graphics cards (catalog's gpu and the NVIDIA page's card), read from the display adapters' driver keys.
//   cards()       -> [{name, adapter, vendor, driver, driverDate}] for every adapter with a driver
//   directx(name) -> "DirectX 12 (feature level 12_1)": the highest Direct3D the adapter supports, from DirectX's own
//                    record of the adapters (HKLM\SOFTWARE\Microsoft\DirectX\{...}); '' when it holds none for the card
'use strict';
const { reg } = require('./win');

const GPU_CLASS = 'HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e968-e325-11ce-bfc1-08002be10318}';
const DIRECTX = 'HKLM\\SOFTWARE\\Microsoft\\DirectX';
const VENDORS = { '10DE': 'NVIDIA', '1002': 'AMD', '1022': 'AMD', '8086': 'Intel' };

async function cards() {
  const cls = await reg.read(GPU_CLASS);
  const found = [];
  for (const sub of cls ? cls.subkeys.filter((s) => /\\\d{4}$/.test(s)) : []) {
    const v = (await reg.read(sub))?.values ?? {};
    const s = (n) => (v[n] && typeof v[n].data === 'string' ? v[n].data.trim() : '');
    if (!s('DriverDesc')) continue;
    const ven = /VEN_([0-9A-F]{4})/i.exec(s('MatchingDeviceId'));
    const vendor = (ven && VENDORS[ven[1].toUpperCase()])
      || ['NVIDIA', 'AMD', 'Intel'].find((n) => (s('ProviderName') + ' ' + s('DriverDesc')).toLowerCase().includes(n.toLowerCase())) || '';
    let driver = s('DriverVersion');
    const nv = /^\d+\.\d+\.(\d+)\.(\d+)$/.exec(driver);
    if (vendor === 'NVIDIA' && nv) { const d = (nv[1] + nv[2].padStart(4, '0')).slice(-5); driver = d.slice(0, 3) + '.' + d.slice(3); }
    const date = /^(\d{1,2})-(\d{1,2})-(\d{4})$/.exec(s('DriverDate'));
    found.push({
      name: s('DriverDesc'), adapter: s('HardwareInformation.AdapterString') || s('DriverDesc'), vendor, driver,
      driverDate: date ? `${date[3]}-${date[1].padStart(2, '0')}-${date[2].padStart(2, '0')}` : '',
    });
  }
  return found;
}

async function directx(name) {
  for (const sub of (await reg.read(DIRECTX))?.subkeys ?? []) {
    const k = await reg.read(sub);
    if (String(reg.value(k, 'Description')?.data ?? '').trim() !== name) continue;
    for (const [api, value] of [['DirectX 12', 'MaxD3D12FeatureLevel'], ['DirectX 11', 'MaxD3D11FeatureLevel']]) {
      const level = Number(reg.value(k, value)?.data) || 0;   // 0xc100 is feature level 12_1
      if (level > 0) return `${api} (feature level ${level >> 12}_${(level >> 8) & 15})`;
    }
  }
  return '';
}

module.exports = { cards, directx };
