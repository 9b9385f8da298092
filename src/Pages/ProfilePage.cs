/*
 * Shows the user's Discord identity and licence state, and lets them link Discord, reveal or copy
 * a stored key, or apply a new key when only a partial one is held. Build creates the header
 * controls and two empty section panels once. RefreshHead, BuildAccount and BuildLicence then fill
 * those controls, and OnShow reruns all three so each visit reflects the current DiscordAuth and
 * License state. Link and Apply are async void handlers that change shared fields and rebuild the
 * affected panels once their awaited call finishes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Rendara.Core;
using Rendara.Licensing;

namespace Rendara.Pages
{
    public sealed class ProfilePage : KPage
    {
        /// <summary>
        /// These header controls are created once in Build and kept as fields so RefreshHead can
        /// update them in place.
        /// </summary>
        private Border _avatarRing = null!;
        private TextBlock _initial = null!;
        private TextBlock _name = null!;
        private TextBlock _sub = null!;
        private Border _statusChip = null!;
        /// <summary>
        /// These section containers are cleared and refilled by BuildAccount and BuildLicence on
        /// every refresh.
        /// </summary>
        private StackPanel _acctBody = null!, _licBody = null!;
        private TextBlock _keyVal = null!;
        private Button _keyEye = null!;
        /// <summary>
        /// These are set only when BuildLicence takes the partial-key branch, and are null
        /// otherwise.
        /// </summary>
        private TextBox? _keyBox;
        private Button? _keyAct;
        /// <summary>
        /// Controls whether MaskedKey masks the key; BuildLicence resets it to true, so a rebuilt
        /// panel always starts masked.
        /// </summary>
        private bool _hidden = true;
        /// <summary>
        /// True while a Discord login is awaited; it switches the account row to a Cancel button
        /// and makes repeated Link calls return early.
        /// </summary>
        private bool _linking;
        /// <summary>
        /// Each Link call creates a new source; Cancel signals it.
        /// </summary>
        private CancellationTokenSource? _cts;

        public override string Key => PageKeys.Profile;
        public override string Title => Loc.Profile;
        public override string? Subtitle => Loc.ProfileSub;
        public override string Icon => PageKeys.Profile;

        public override void Build()
        {
            Header(null);

            _initial = new TextBlock
            {
                FontSize = 26, FontWeight = FontWeights.SemiBold, Foreground = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center
            };
            // A 64-unit square with a corner radius of 32 renders as a circle, which RefreshHead
            // fills with either an avatar or an initial.
            _avatarRing = new Border { Width = 64, Height = 64, CornerRadius = new CornerRadius(32) };

            _name = new TextBlock { FontSize = 20, FontWeight = FontWeights.SemiBold, FontFamily = Ui.Res<FontFamily>("Ui"), Foreground = Ui.Res<Brush>("Text"), TextTrimming = TextTrimming.CharacterEllipsis };
            _statusChip = Ui.Badge("—", Loc.Muted);
            _statusChip.Margin = new Thickness(0);
            _sub = Ui.VC(Ui.M(Ui.Muted("—", 12.5), left: 9));

            var infoStack = Ui.VC(Ui.M(Ui.Stack(_name, Ui.M(Ui.HStack(_statusChip, _sub), top: 7)), left: 18));
            Root.Children.Add(Ui.Hero(Ui.Add(Ui.Cols("Auto", "*"), _avatarRing, Ui.At(infoStack, 1, 0))));

            Root.Children.Add(Ui.M(Ui.Section(Loc.Account), left: 4, top: 24, bottom: 10));
            _acctBody = new StackPanel(); Root.Children.Add(_acctBody);
            Root.Children.Add(Ui.M(Ui.Section(Loc.Licence), left: 4, top: 20, bottom: 10));
            _licBody = new StackPanel();   Root.Children.Add(_licBody);

            // Filling happens only after every container is attached to Root.
            RefreshHead(); BuildAccount(); BuildLicence();
        }

        public override void OnShow() { RefreshHead(); BuildAccount(); BuildLicence(); }

        // ---- header -------------------------------------------------------

        private void RefreshHead()
        {
            var name = DiscordAuth.DisplayName();
            _name.Text = name;
            var avatar = DiscordAuth.LoadCachedAvatar(App.Set.App.DiscordAvatarCache);
            // With a cached avatar, the image fills the ring and the initial is detached.
            // Otherwise the ring gets an accent background and the upper-cased first letter, e.g.
            // "sam" gives "S", or Loc.UserBadge when the name is empty.
            if (avatar is not null)
            {
                _avatarRing.Background = new ImageBrush(avatar) { Stretch = Stretch.UniformToFill };
                _avatarRing.Child = null;
            }
            else
            {
                _avatarRing.Background = Ui.Res<Brush>("SurfaceAccent");
                _initial.Text = name.Length > 0 ? name[..1].ToUpperInvariant() : Loc.UserBadge;
                _avatarRing.Child = _initial;
            }

            var (chipTxt, chipBrush) = Badge();
            Ui.SetBadge(_statusChip, chipTxt, chipBrush);
            _statusChip.Margin = new Thickness(0);

            // The subtitle is NoLicence without a key, a trial or lifetime label when lifetime or
            // no expiry is known, and otherwise the time left followed by the expiry date. A
            // linked Discord username is prefixed with a dash separator.
            var ex = License.ExpiresAtLocal;
            string sub;
            if (!License.HasKey) sub = Loc.NoLicence;
            else if (License.IsLifetime || ex is null) sub = License.IsTrial ? Loc.Trial : Loc.Lifetime;
            else sub = License.TimeLeftText + Loc.ExpiresPrefix + ex.Value.ToString(Loc.DateFormat);
            if (DiscordAuth.Linked) sub = Loc.DiscordLinked + App.Set.App.DiscordUsername + " — " + sub;
            _sub.Text = sub;
        }

        /// <summary>
        /// The HasKey and IsTrial checks take precedence over LicenceStatus. An unrecognised status
        /// falls back to the lifetime or incomplete label with the muted brush.
        /// </summary>
        private static (string, string) Badge()
        {
            if (!License.HasKey) return (Loc.StatusNone, Loc.Warning);
            if (License.IsTrial) return (Loc.StatusTrial, Loc.Holo);
            return License.LicenceStatus switch
            {
                "active"  => (Loc.StatusActive, Loc.Success),
                "trial"   => (Loc.StatusExpiring, Loc.Warning),
                "expired" => (Loc.StatusExpired, Loc.Warning),
                _         => (License.IsLifetime ? Loc.StatusLifetime : Loc.StatusIncomplete, Loc.Muted)
            };
        }

        // ---- account ------------------------------------------------------

        private void BuildAccount()
        {
            // The row is rebuilt from scratch each time. An in-flight login is checked first, so
            // during linking only Cancel is offered, even if an account is already linked.
            _acctBody.Children.Clear();
            var list = new StackPanel();
            string value = Loc.DiscordNoHwid;
            string desc = string.Empty;
            Button act;
            if (_linking)
            {
                desc = Loc.DescWaiting; act = Ui.Btn(Loc.Cancel, Loc.Small, Cancel);
            }
            else if (DiscordAuth.Linked)
            {
                value = Loc.DiscordLinked + App.Set.App.DiscordUsername;
                desc = Loc.DescUnlink;
                act = Ui.Btn(Loc.Unlink, Loc.Small, Link);
            }
            else if (!DiscordAuth.IsConfigured)
            {
                desc = Loc.DescNotConfigured;
                // When Discord auth is not configured, the button is shown but disabled.
                act = Ui.Btn(Loc.Link, Loc.Small, Link); act.IsEnabled = false;
            }
            else
            {
                desc = Loc.DescLink;
                act = Ui.Btn(Loc.Link, Loc.Accent, Link);
            }
            Ui.AddRow(list, Ui.Row(Loc.Discord, value, desc, act));
            _acctBody.Children.Add(list);
        }

        private async void Link()
        {
            if (_linking) return;
            // BuildAccount runs before the await so the Cancel button appears while the login is
            // pending.
            _linking = true; _cts = new CancellationTokenSource(); BuildAccount();
            try
            {
                var user = await DiscordAuth.LoginAsync(_cts.Token);
                // A null user is reported as an HTTP failure. Any exception from login, save or
                // report is logged and shown as a generic failure.
                if (user is null) App.Toast(Loc.LinkFailedHttp);
                else
                {
                    DiscordAuth.Save(user);
                    LinkReport.Send();
                    App.Toast(Loc.DiscordLinked + user.Username + Loc.LinkedSuffix);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Loc.LinkLogPrefix + Log.Describe(ex));
                App.Toast(Loc.LinkFailedGeneric);
            }
            // This runs after both the success and failure paths because the catch swallows the
            // exception; it resets the flag and refreshes the account row, header and side
            // profile.
            _linking = false; BuildAccount(); RefreshHead();
            App.Win?.RefreshSideProfile();
        }

        private void Cancel()
        {
            // Only signals the token; Link itself clears _linking and rebuilds once LoginAsync
            // returns or throws.
            _cts?.Cancel();
        }

        // ---- licence ------------------------------------------------------

        private void BuildLicence()
        {
            _licBody.Children.Clear();
            // The previous key controls are discarded with the cleared panel, so their fields are
            // reset; _keyEye is assigned only in the full-key branch below.
            _hidden = true; _keyEye = null!; _keyBox = null; _keyAct = null;

            var hint = License.KeyHint;
            bool haveFull = !string.IsNullOrEmpty(License.FullKey);

            // With neither a full key nor a hint, only the empty state is shown and the devices
            // row is skipped.
            if (!haveFull && string.IsNullOrEmpty(hint))
            {
                _licBody.Children.Add(Ui.EmptyState(Loc.LicenceKey, Loc.EmptyNoKeyTitle, Loc.EmptyNoKeyDesc));
                return;
            }

            var list = new StackPanel();

            _keyVal = Ui.Text(MaskedKey(), 13.5, Loc.TextSecondary, mono: true);
            _keyVal.FontFamily = Ui.Res<FontFamily>("Mono");
            _keyVal.VerticalAlignment = VerticalAlignment.Center;

            // A full key gets show and copy buttons. A hint alone gets a masked display plus an
            // input row where Return or Apply submits a new key.
            if (haveFull)
            {
                _keyEye = Ui.Btn(Loc.Show, Loc.Small, ToggleKey); _keyEye.MinWidth = 68;
                Ui.AddRow(list, Ui.Row(Loc.LicenceKey, Loc.Active, Loc.DescObfuscated,
                    Ui.HStack(Ui.M(_keyVal, right: 14), _keyEye, Ui.M(Ui.Btn(Loc.Copy, Loc.Small, Copy), left: 8))));
            }
            else
            {
                Ui.AddRow(list, Ui.Row(Loc.LicenceKey, Loc.Active, Loc.DescPartialKey, _keyVal));
                _keyBox = new TextBox { Style = Ui.St("Input"), Tag = Loc.LicenceKey, Width = 250, MaxLength = 80, FontFamily = Ui.Res<FontFamily>("Mono") };
                _keyBox.KeyDown += (_, e) => { if (e.Key == System.Windows.Input.Key.Return) Apply(); };
                _keyAct = Ui.Btn(Loc.Apply, Loc.Accent, Apply);
                Ui.AddRow(list, Ui.Row(Loc.LicenceKey, Loc.DescPartialDevice, Loc.DescSwitchKey,
                    Ui.HStack(_keyBox, Ui.M(_keyAct, left: 8))));
            }

            var (active, max) = License.Devices;
            // The devices row appears only when max is positive; e.g. (2, 5) shows "2 / 5"
            // followed by the suffix.
            if (max > 0) Ui.AddRow(list, Ui.Row(Loc.Devices, Loc.DescSeats, active + $" / {max}" + Loc.DevicesSuffix));
            _licBody.Children.Add(list);
        }

        private string MaskedKey()
        {
            var full = License.FullKey;
            var hint = License.KeyHint;
            if (string.IsNullOrEmpty(full)) return hint + Loc.KeyMaskTail;
            if (!_hidden) return full;
            // The visible prefix is the hint's length when the full key starts with the hint
            // (ordinal match), otherwise up to 5 characters. Every later non-dash character
            // becomes a bullet, so the grouping stays visible: "ABCD-EFGH-IJKL" with no hint gives
            // "ABCD-••••-••••".
            int reveal = !string.IsNullOrEmpty(hint) && full.StartsWith(hint, StringComparison.Ordinal) ? hint.Length : Math.Min(5, full.Length);
            var chars = full.ToCharArray();
            for (int i = reveal; i < chars.Length; i++)
                if (chars[i] != '-') chars[i] = '•';
            return new string(chars);
        }

        private void ToggleKey()
        {
            // Flips the mask state and updates the key text and the button label to match.
            _hidden = !_hidden;
            _keyVal.Text = MaskedKey();
            _keyEye.Content = _hidden ? Loc.Show : Loc.Hide;
        }

        private void Copy()
        {
            // Clipboard failures are caught and reported with a toast rather than thrown.
            try { System.Windows.Clipboard.SetText(License.FullKey); App.Toast(Loc.ToastCopiedKey); }
            catch { App.Toast(Loc.ToastCopyFailed); }
        }

        private async void Apply()
        {
            var key = (_keyBox?.Text ?? string.Empty).Trim();
            // An empty or whitespace-only entry shows a toast and skips the call.
            if (key.Length == 0) { App.Toast(Loc.ToastEnterKey); return; }
            var btn = _keyAct!;
            // The button is disabled and relabelled during the await so the key cannot be
            // submitted twice.
            btn.IsEnabled = false; btn.Content = Loc.ActApplying;

            // These defaults remain if RememberKeyAsync throws, so an exception produces the
            // generic activation-failed toast after it is logged.
            bool ok = false; string msg = Loc.OpActivationFailed;
            try
            {
                (ok, msg) = await License.RememberKeyAsync(key);
            }
            catch (Exception ex) { Log.Write(Loc.OpManualApplyFailed + Log.Describe(ex)); }

            if (ok)
            {
                // On success, BuildLicence replaces the input and button with fresh controls; on
                // failure, the same button is re-enabled and the returned message is shown.
                BuildLicence(); RefreshHead(); App.Toast(Loc.ToastPartialSaved);
            }
            else { btn.IsEnabled = true; btn.Content = Loc.Apply; App.Toast(msg); }
        }
    }
}
