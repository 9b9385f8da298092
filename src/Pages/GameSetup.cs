/*
 * Builds a modal overlay for a game preset over the page host's parent grid, then applies the
 * preset when the user confirms. Show layers a scrim and a centered card listing the pending
 * full-set tweaks, the targeting paths, the tips and the IOMMU and Memory Integrity state. The
 * static scrim field lets only one overlay exist at a time. RamIntegrityStatus fills its panel
 * when the engine's status query returns. Setup applies the missing tweaks, replaces the game's
 * profile, boosts the game if it is running, records the preset as set up, saves, and notifies the
 * rest of the app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Rendara.Core;

namespace Rendara.Pages;

/// <summary>
/// Overlay card that sets up a game preset: lists what it will change, launch tips and
/// the anti-cheat related security status, with a Set-up and a Skip button.
/// </summary>
public static class GameSetup
{
    /// <summary>
    /// Holds the open overlay while it exists. Show refuses to open a second one while this is set.
    /// </summary>
    static Grid? scrim;

    /* clicks on the backdrop go no further */
    static readonly MouseButtonEventHandler BgClick = (s, e) => e.Handled = true;

    public static void Show(GamePreset g)
    {
        // Also gives up quietly when the page host's parent is not a Grid, since the overlay must
        // be added as a child of that grid.
        if (scrim != null || App.Win.pageHost.Parent is not Grid host) return;

        var layer = new Grid { Background = Ui.B(T.Scrim()), Opacity = 0 };
        scrim = layer;
        // A z-index of 940 and row 2 place the overlay above the other children in the page host's
        // row.
        Panel.SetZIndex(layer, 940);
        Grid.SetRow(layer, 2);
        layer.MouseDown += BgClick;
        // Clears scrim at once rather than when the fade ends, so a new overlay can open while
        // this one is still fading. The layer is removed from the host only after the 160 ms fade
        // completes.
        Action close = () =>
        {
            var fade = new DoubleAnimation(0, TimeSpan.FromMilliseconds(160));
            fade.Completed += (_, __) => host.Children.Remove(layer);
            layer.BeginAnimation(UIElement.OpacityProperty, fade);
            scrim = null;
        };

        /* tweaks from the full set that aren't on yet */
        var missing = App.Tweaks.Where(t => t.InFull && !t.Active).ToList();

        var stack = new StackPanel { Width = 620 };

        /* header: preset icon + name + anti-cheat */
        var head = Tile(g, 56, 24);
        var headText = Ui.Stack(new TextBlock { Text = Strings.Get("gsetup_hdr") + g.Name, FontFamily = Ui.Res<FontFamily>("HeadlineFont"), FontSize = 24, FontWeight = FontWeights.Bold, Foreground = Brushes.White },
            Ui.M(Ui.Muted(Strings.Get("gsetup_ac") + g.AntiCheat, 12.5), 0, 3, 0, 0));
        headText.VerticalAlignment = VerticalAlignment.Center;
        headText.Margin = new Thickness(16, 0, 0, 0);
        stack.Children.Add(Ui.Add(Ui.Cols("Auto", "*"), head, Ui.At(headText, 1, 0)));

        /* targeting */
        stack.Children.Add(Header(Strings.Get("gsetup_target_h")));

        // With three missing tweaks the text reads gsetup_cpu_l + "3" + gsetup_cpu_r. With none,
        // the gsetup_cpu_new text is used instead.
        string cpu = missing.Count > 0 ? Strings.Get("gsetup_cpu_l") + missing.Count + Strings.Get("gsetup_cpu_r") : Strings.Get("gsetup_cpu_new");
        stack.Children.Add(Check("✔", "AccentHighBrush", cpu));
        stack.Children.Add(Check("✔", "AccentHighBrush", Strings.Get("gsetup_prio_l") + g.Name + Strings.Get("gsetup_prio_r")));

        // Control Panel is always listed. Priority 3 and 6 each add their own path, and NoFso adds
        // another, so the list holds one to three entries.
        var paths = new List<string> { "Control Panel" };
        if (g.Priority == 3) paths.Add("Pinned config");
        if (g.Priority == 6) paths.Add("Launch parameters");
        if (g.NoFso)          paths.Add("Direct Game Mode");
        // The list is joined as "a, b" plus the separator plus the last entry. For example,
        // Priority 3 with NoFso gives "Control Panel, Pinned config" + sep + "Direct Game Mode".
        string pathText = paths.Count == 1 ? paths[0]
            : string.Join(", ", paths.Take(paths.Count - 1)) + Strings.Get("gsetup_paths_sep") + paths[paths.Count - 1];
        stack.Children.Add(Check("✔", "AccentHighBrush", Strings.Get("gsetup_paths_l") + pathText + Strings.Get("gsetup_paths_r")));

        /* what the audit and the tips expect */
        if (g.Tips.Length > 0 || g.Launch.Length > 0)
        {
            stack.Children.Add(Header(Strings.Get("gsetup_stem_h") + g.Name));
            foreach (var t in g.Tips) stack.Children.Add(Check(Strings.Get("check_consider"), Strings.Get("check_info"), t));
            if (g.Launch.Length > 0) stack.Children.Add(Check(Strings.Get("check_consider"), Strings.Get("check_info"), Strings.Get("gsetup_langle_l") + g.Launch));
        }

        /* IOMMU and Memory Integrity, as read by the engine */
        var ramHost = new StackPanel();
        // This section appears only for kernel or memory-integrity presets. The note added to
        // ramHost shows only until RamIntegrityStatus clears the panel.
        if (g.Kernel || g.WantsMemInt)
        {
            stack.Children.Add(Header(Strings.Get("gsetup_full_h")));
            ramHost.Children.Add(Ui.M(Ui.Muted(Strings.Get("gsetup_ac_note_l") + g.AntiCheat + Strings.Get("gsetup_ac_note_r"), 12.5), 0, 0, 0, 4));
            stack.Children.Add(ramHost);
            // Not awaited, because it is async void. The card opens at once, and this panel
            // updates when the engine answers.
            RamIntegrityStatus(g, ramHost);
        }

        /* set up, or leave everything as it is */
        var btn = Ui.Btn(Strings.Get("gsetup_hdr") + g.Name, Strings.Get("gsetup_setup_r"), () => { });
        btn.MinWidth = 190;
        // Disables the button so it cannot be clicked twice while setup runs. Setup catches its
        // own exceptions, so close runs after both success and failure.
        btn.Click += async (_, __) =>
        {
            btn.IsEnabled = false;
            btn.Content = Strings.Get("gsetup_setting_up");
            await Setup(g, missing);
            close();
        };
        var skip = Ui.Btn(Strings.Get("gsetup_skip"), Strings.Get("gsetup_skip_sub"), close);
        skip.Margin = new Thickness(10, 0, 0, 0);
        skip.MinWidth = 110;
        stack.Children.Add(Ui.M(Ui.HStack(btn, skip), 0, 22, 0, 0));

        var card = Ui.Card(stack, "620");
        card.HorizontalAlignment = HorizontalAlignment.Center;
        card.VerticalAlignment = VerticalAlignment.Center;
        // With DownOnly, the Viewbox shrinks the card to fit a smaller window, minus the 24
        // margin, but never enlarges it.
        layer.Children.Add(new Viewbox { Child = card, Stretch = Stretch.Uniform, StretchDirection = StretchDirection.DownOnly, Margin = new Thickness(24) });

        host.Children.Add(layer);
        // The layer was created at opacity 0, so it fades in over 200 ms.
        layer.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, TimeSpan.FromMilliseconds(200)));
    }

    /// <summary>The preset's game art where there is one, else its initial.</summary>
    public static Border Tile(GamePreset g, double size, double font)
    {
        var img = GameIcons.Get(g.Name);
        if (img == null) /* no art for it (yet) */
        {
            var tile = Letter(g.Name, size, font);
            // Subscribes only while icon loading is unfinished. If loading is already done, the
            // letter tile stays.
            if (!GameIcons.Done) /* art may still arrive */
            {
                Action? onLoaded = null;
                onLoaded = () =>
                {
                    // Unsubscribes first, so the handler runs at most once per tile even when this
                    // game still has no art.
                    GameIcons.Loaded -= onLoaded;
                    if (GameIcons.Get(g.Name) is { } i)
                    {
                        var ib = new ImageBrush(i) { Stretch = Stretch.UniformToFill };
                        RenderOptions.SetBitmapScalingMode(ib, BitmapScalingMode.HighQuality);
                        // Removes the letter so the image background is not covered.
                        tile.Child = null;
                        tile.Background = ib;
                    }
                };
                GameIcons.Loaded += onLoaded;
            }
            return tile;
        }
        var brush = new ImageBrush(img) { Stretch = Stretch.UniformToFill };
        RenderOptions.SetBitmapScalingMode(brush, BitmapScalingMode.HighQuality);
        // The corner radius is 0.28 of the size, so a 56 tile gets about 15.7.
        return new Border { Width = size, Height = size, CornerRadius = new CornerRadius(size * 0.28), Background = brush };
    }

    public static Border Letter(string name, double size, double font)
    {
        // Uses the first character upper-cased. The name must be non-empty, because the [..1]
        // range throws on an empty string.
        var letter = new TextBlock { Text = name[..1].ToUpperInvariant(), FontFamily = Ui.Res<FontFamily>("HeadlineFont"),
            FontSize = font, FontWeight = FontWeights.Bold, Foreground = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        return new Border { Width = size, Height = size, CornerRadius = new CornerRadius(size * 0.28),
            Background = Ui.Res<Brush>("AccentBrush"), Child = letter };
    }

    /// <summary>
    /// Headers are upper-cased, with 20 above and 8 below to separate sections.
    /// </summary>
    static TextBlock Header(string t) { var h = Ui.Text(t.ToUpperInvariant(), 11, "AccentLowBrush", true, true); h.Margin = new Thickness(0, 20, 0, 8); return h; }

    /// <summary>A row of a mark glyph and a line of text.</summary>
    static Grid Check(string mark, string color, string body)
    {
        var m = Ui.Glyph(mark, 12, color);
        // A fixed 24-wide column keeps every body text aligned. The 3 top margin lines the glyph
        // up with the first text line.
        m.Width = 24; m.VerticalAlignment = VerticalAlignment.Top; m.Margin = new Thickness(0, 3, 0, 0);
        var t = Ui.Text(body, 13, "AccentSoftBrush", false, true);
        var row = Ui.Add(Ui.Cols("Auto", "*"), m, Ui.At(t, 1, 0));
        row.Margin = new Thickness(0, 0, 0, 7);
        return row;
    }

    /// <summary>Re-reads IOMMU and Memory Integrity and renders the result under them.</summary>
    static async void RamIntegrityStatus(GamePreset g, StackPanel host)
    {
        try
        {
            var status = await App.Eng.Query("status");
            // Replaces the placeholder note with the result rows.
            host.Children.Clear();
            if (g.Kernel)
            {
                bool iommu = J.B(status, "iommu");
                // Memory Integrity counts as on only when both hvci and mem_mgmt are true.
                bool hvci  = J.B(status, "hvci") && J.B(status, "mem_mgmt");
                // When the feature is off, the row shows a dash in the low accent and a message
                // built around the game name.
                host.Children.Add(Check(iommu ? "✔" : "—", iommu ? "AccentHighBrush" : "AccentLowBrush", iommu ? Strings.Get("gsetup_iommu_on") : Strings.Get("gsetup_iommu_off") + g.Name + Strings.Get("gsetup_iommu_off_end")));
                host.Children.Add(Check(hvci ? "✔" : "—", hvci ? "AccentHighBrush" : "AccentLowBrush", hvci ? Strings.Get("gsetup_mem_int") : Strings.Get("gsetup_mem_off") + g.Name + Strings.Get("gsetup_mem_off_end")));
            }
            if (g.WantsMemInt)
            {
                // Reads mem_mgmt alone, unlike the kernel check above.
                bool mi = J.B(status, "mem_mgmt");
                host.Children.Add(Check(mi ? "✔" : "—", mi ? "AccentHighBrush" : "AccentLowBrush", mi ? Strings.Get("gsetup_mi_on") : Strings.Get("gsetup_mi_off") + g.Name + Strings.Get("gsetup_mi_off_end")));
            }
        }
        catch (Exception ex)
        {
            // On any query failure, the panel shows only the failure text and the exception
            // message.
            host.Children.Clear();
            host.Children.Add(Ui.Muted(Strings.Get("gsetup_check_fail") + ex.Message, 12.5));
        }
    }

    /* applies the rest of the full set, saves a profile for the game and
       boosts it right away if it is already running */
    static async Task Setup(GamePreset g, List<Tweak> missing)
    {
        try
        {
            // Applies tweaks only when some from the full set are off. Otherwise, setup goes
            // straight to the profile.
            if (missing.Count > 0)
            {
                await App.Eng.Do(Strings.Get("gsetup_apply_label"), "tweaks.apply", null);
                await App.SetTweaks(missing.Select(t => t.Id).ToList(), true, Strings.Get("gsetup_setup_undo_l") + g.Name);
            }

            // Drops any profile for the same exe, ignoring case, so the game keeps a single
            // profile.
            App.Set.Profiles.RemoveAll(p => p.Exe.Equals(g.Exe, StringComparison.OrdinalIgnoreCase));
            App.Set.Profiles.Add(new GameProfile { Name = g.Name, Exe = g.Exe, Enabled = true,
                PowerPlan = true, FreeRam = true, PauseUpdates = true, HighPriority = false, CloseLeaks = false, ReopenApps = true });

            /* look for the game among the running processes */
            string? session = null;
            // Compares process names without extension against g.Exe, so "Game.exe" matches Exe
            // "game". The stored session keeps the value as the engine reported it.
            foreach (var p in J.A(await App.Eng.Query("procs"), "procs"))
                if (Path.GetFileNameWithoutExtension(J.S(p, "exe", "name")).Equals(g.Exe, StringComparison.OrdinalIgnoreCase))
                { session = J.S(p, "exe", "name"); break; }

            // Boosts only when a matching process was found, passing the preset's priority and
            // fullscreen choice.
            if (session != null)
                await App.Eng.Do(Strings.Get("gsetup_boost_l") + g.Name, "profile.boost", new Dictionary<string, object?> { ["session"] = session,
                    ["priority"] = g.Priority, ["nofullscreen"] = g.NoFso });

            // Records the preset once, then saves and tells the session and listeners that the
            // set-up games changed.
            if (!App.Set.GameSetups.Contains(g.Name)) App.Set.GameSetups.Add(g.Name);
            App.Set.Save();
            App.Sess?.RefreshGames();
            App.RaiseGameSetupsChanged();
            // The toast suffix tells whether the game was boosted now or will be handled when it
            // starts.
            App.Toast(g.Name + Strings.Get("gsetup_toast") + (session == null ? Strings.Get("gsetup_waiting") : Strings.Get("gsetup_paths_r")));
        }
        catch (Exception ex) { App.Toast(Strings.Get("gsetup_problem") + g.Name + Strings.Get("gsetup_problem_end") + ex.Message); }
    }
}
