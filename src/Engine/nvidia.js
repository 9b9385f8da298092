// NVIDIA Optimizer commands: nvidia_status (is there an NVIDIA card with its driver) and nvidia_apply (the picked
// settings into the global driver profile, where the NVIDIA Control Panel keeps them). The writing is done by
// nvidia-drs.ps1 through the driver's own nvapi64.dll; the setting ids and values are NVIDIA's (NvApiDriverSettings.h).
'use strict';
const path = require('path');
const fs = require('fs');
const { run, powershellFile, expand } = require('./lib/win');
const { cards } = require('./lib/gpu');

// page setting id -> the value the page sends -> [driver setting id, DWORD] pairs
const DRS = {
  low_latency: { on: [[0x007BA09E, 1], [0x10835000, 1], [0x0005F543, 2]] },   // max pre-rendered frames 1, Ultra low latency
  vsync: { off: [[0x00A879CF, 0x08416747]] },                                  // VSYNCMODE_FORCEOFF
  triple_buffering: { off: [[0x20FDD1F9, 0]] },
  threaded_optimization: { on: [[0x20C1221E, 1]] },
  power_mode: { performance: [[0x1057EB71, 1]] },                               // PREFERRED_PSTATE_PREFER_MAX
  vrr: { on: [[0x10A879CE, 1]] },                                               // VSYNCVRRCONTROL_ENABLE
  background_fps_limit: { off: [[0x10835005, 0]] },
  gsync: { on: [[0x1094F157, 1], [0x1194F158, 2], [0x10A879CF, 0]] },         // VRR on, fullscreen and windowed, games allowed
  refresh_rate: { on: [[0x0064B541, 1]] },                                      // REFRESH_RATE_OVERRIDE_HIGHEST_AVAILABLE
  image_scaling: { off: [[0x10444444, 0]] },
  anisotropic_filtering: { app: [[0x10D2BB16, 0]] },                            // ANISO_MODE_SELECTOR_APP
  aniso_sample_opt: { on: [[0x00E73211, 1]] },
  lod_bias_clamp: { on: [[0x0019BB68, 1]] },                                    // PS_TEXFILTER_NO_NEG_LODBIAS_CLAMP
  trilinear_opt: { on: [[0x002ECAF2, 0]] },                                     // trilinear slope not disabled
  texture_quality: { performance: [[0x00CE2691, 20]] },                         // QUALITY_ENHANCEMENTS_HIGHPERFORMANCE
  fxaa: { off: [[0x1074C972, 0]] },
  aa_gamma: { off: [[0x107D639D, 0]] },
  aa_transparency: { off: [[0x10D48A85, 0]] },
  mfaa: { off: [[0x0098C1AC, 0]] },
  ambient_occlusion: { off: [[0x00667329, 0]] },
  shader_cache: { unlimited: [[0x00198FFF, 1], [0x00AC8497, 0xFFFFFFFF]] },
  preferred_gpu: { on: [[0x10F9DC80, 1], [0x10F9DC81, 1]] },                     // Optimus: render on the NVIDIA GPU
};

// {available: an NVIDIA card, ready: its driver's nvapi64.dll is there, note: why not}
async function status() {
  const card = (await cards()).find((c) => c.vendor === 'NVIDIA')?.name ?? null;
  const root = expand('%SystemRoot%');
  const ready = card != null && root != null && fs.existsSync(path.join(root, 'System32', 'nvapi64.dll'));
  const note = !card ? 'No NVIDIA graphics card was found on this PC.'
    : !ready ? `The NVIDIA driver for the ${card} is not installed: install it from nvidia.com, then open this page again.` : '';
  return { available: card != null, ready, note };
}

module.exports = {
  nvidia_status: status,

  // args: settings [{id, value, name}] -> {ok, applied, failed}
  async nvidia_apply({ settings = [] } = {}, ctx) {
    const st = await status();
    if (!st.ready) throw new Error(st.note);
    const known = [], results = new Map();
    for (const s of settings) {
      const writes = DRS[s.id]?.[s.value];
      if (writes) known.push({ s, writes });
      else results.set(s, `Rendara does not know where the driver keeps "${s.id}" = "${s.value}".`);
    }
    if (known.length > 0) {
      const spec = known.flatMap((k) => k.writes).map(([id, v]) => `${id}=${v}`).join(',');
      const r = await run('powershell', powershellFile(path.join(__dirname, 'nvidia-drs.ps1'), [spec]));
      if (r.code !== 0) throw new Error((r.err.trim() || r.out.trim() || 'The NVIDIA driver did not take the settings.').split(/\r?\n/)[0]);
      const codes = r.out.trim().split(',').map(Number);
      let i = 0;
      for (const k of known) {
        const mine = codes.slice(i, i += k.writes.length);
        results.set(k.s, mine.every((c) => c === 0) ? '' : `the driver answered NVAPI status ${mine.find((c) => c !== 0)}.`);
      }
    }
    let applied = 0;
    for (const s of settings) {
      const error = results.get(s);
      if (!error) applied++;
      ctx.log(error ? `✗ ${s.name || s.id}: ${error}` : `✓ ${s.name || s.id}`, error ? 'err' : 'ok');
    }
    return { ok: applied === settings.length, applied, failed: settings.length - applied };
  },
};
