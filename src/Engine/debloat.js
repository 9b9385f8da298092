// Debloat: debloat_query (which of the 17 preinstalled apps Rendara offers to remove are on this PC) and debloat_apply
// (removes them for every user and from the Windows image, so new accounts don't get them back), through powershell's Appx
// cmdlets. Only the apps listed here are ever removed.
'use strict';
const { ps, psJson } = require('./lib/win');

// package name -> [what the user sees, recommended (selected by default)]
const APPS = {
  'Microsoft.BingNews': ['News', true],
  'Microsoft.BingWeather': ['Weather', true],
  'Microsoft.GetHelp': ['Get Help', true],
  'Microsoft.Getstarted': ['Tips', true],
  'Microsoft.MicrosoftSolitaireCollection': ['Solitaire Collection', true],
  'Microsoft.MicrosoftOfficeHub': ['Microsoft 365 (Office hub)', true],
  'Microsoft.WindowsFeedbackHub': ['Feedback Hub', true],
  'Microsoft.MixedReality.Portal': ['Mixed Reality Portal', true],
  'Microsoft.549981C3F5F10': ['Cortana', true],
  'Clipchamp.Clipchamp': ['Clipchamp', true],
  'Microsoft.PowerAutomateDesktop': ['Power Automate', true],
  'Microsoft.Todos': ['Microsoft To Do', true],
  'Microsoft.YourPhone': ['Phone Link', false],
  'Microsoft.ZuneVideo': ['Movies & TV', false],
  'Microsoft.WindowsMaps': ['Maps', false],
  'MSTeams': ['Microsoft Teams (personal)', false],
  'Microsoft.SkypeApp': ['Skype', false],
};

module.exports = {
  // items: {pkg, display, recommended} for each listed app that is installed
  async debloat_query() {
    const names = [].concat(await psJson('@(Get-AppxPackage -AllUsers | Select-Object -ExpandProperty Name -Unique) | ConvertTo-Json -Compress') ?? []);
    const items = Object.keys(APPS).filter((p) => names.some((n) => n.toLowerCase() === p.toLowerCase()))
      .map((pkg) => ({ pkg, display: APPS[pkg][0], recommended: APPS[pkg][1] }));
    return { items };
  },

  // args: pkgs (package names from debloat_query)
  async debloat_apply({ pkgs = [] } = {}, ctx) {
    const unknown = pkgs.filter((p) => !Object.hasOwn(APPS, p));
    if (unknown.length) throw new Error(`Rendara does not remove ${unknown.join(', ')}.`);
    const removed = [], failed = [];
    for (const [i, pkg] of pkgs.entries()) {
      ctx.progress(Math.round((i * 100) / pkgs.length), 'Removing ' + APPS[pkg][0]);
      try {
        await ps("$ErrorActionPreference = 'Stop'; "
          + `Get-AppxPackage -AllUsers -Name '${pkg}' | Remove-AppxPackage -AllUsers; `
          + `Get-AppxProvisionedPackage -Online | Where-Object DisplayName -eq '${pkg}' | Remove-AppxProvisionedPackage -Online | Out-Null`,
        { timeout: 300000 });
        removed.push(pkg);
        ctx.log('✓ Removed ' + APPS[pkg][0], 'ok');
      } catch (e) {
        failed.push(`${APPS[pkg][0]} (${e.message})`);
        ctx.log(`✗ ${APPS[pkg][0]}: ${e.message}`, 'err');
      }
    }
    ctx.progress(100, null);
    if (failed.length) throw new Error('Could not remove ' + failed.join(', '));
    return { removed };
  },
};
