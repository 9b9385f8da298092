/*
 * Builds and shows a full-window welcome overlay inside the Grid that holds the main window's page
 * host, either on first run or on request. The overlay has up to three steps that replace one
 * another only by toggling Visibility: a Windows 10/11 choice, two action cards (optimize
 * everything, or optimize one game), and a game picker whose tiles open that game's setup. A
 * static flag stops a second overlay from opening while one is up. Close clears that flag, saves
 * the Welcomed setting, then fades the overlay out and removes it. Several click handlers use
 * locals that are assigned only later in Show, and all of them are set before the overlay is
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Rendara.Core;
using EmbeddedAssets = Rendara.Properties.EmbeddedAssets;

namespace Rendara.Pages;

public static class Welcome
{
    /// <summary>
    /// Set when an overlay is built and cleared only in Close, so Show calls made while an overlay
    /// is up do nothing.
    /// </summary>
    static bool busy;

    public static void ShowIfFirstRun()
    {
        // Once any Close has saved Welcomed, this never opens the overlay again; Show can still be
        // called directly.
        if (!App.Set.App.Welcomed) Show();
    }

    /// <summary>pickGame opens straight on the game list. everyGame starts that list with every game shown. askWindows: ask for the Windows version first.</summary>
    public static void Show(bool pickGame = false, bool everyGame = false, bool askWindows = false)
    {
        // The overlay is added as a child of the page host's parent, so that parent must be a
        // Grid; otherwise nothing is shown and busy stays false.
        if (busy || App.Win is null || App.Win.pageHost.Parent is not Grid host) return;
        busy = true;

        // Starts fully transparent and is faded to 1 at the end of Show.
        var overlay = new Grid { Background = Ui.B(C.Overlay), Opacity = 0 };
        // The high Z-index and row 2 place the overlay on top of its siblings in the host Grid's
        // row 2.
        Panel.SetZIndex(overlay, 950);
        Grid.SetRow(overlay, 2);
        // Marks presses on the overlay handled so they stop bubbling to the host Grid and window
        // handlers.
        overlay.MouseDown += (_, e) => e.Handled = true;

        // Clears busy and persists Welcomed before the fade, so a new Show can start at once; the
        // overlay is removed from the host only when the 180 ms fade completes.
        void Close()
        {
            busy = false;
            App.Set.App.Welcomed = true;
            App.Set.Save();
            var fade = new DoubleAnimation(0, TimeSpan.FromMilliseconds(180));
            fade.Completed += (_, _) => host.Children.Remove(overlay);
            overlay.BeginAnimation(UIElement.OpacityProperty, fade);
        }

        var logo = new System.Windows.Controls.Image
        {
            Source = new BitmapImage(new Uri(EmbeddedAssets.LogoPng)),
            Width = 64,
            Height = 64,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        RenderOptions.SetBitmapScalingMode(logo, BitmapScalingMode.HighQuality);
        var title = new TextBlock
        {
            Text = AppConfig.AppName,
            FontFamily = Ui.Res<FontFamily>("VexFont"),
            FontSize = 28,
            FontWeight = FontWeights.Bold,
            Foreground = Brushes.White,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 18, 0, 0)
        };
        // Any failure or non-string registry value leaves an empty string, which the strip below
        // drops.
        var winVersion = "";
        try
        {
            winVersion = (Microsoft.Win32.Registry.GetValue(WindowsTweaks.CurrentVersionKey, "DisplayVersion", "") as string
                          ?? "").Trim();
        }
        catch { }
        // The profile text stays empty unless the catalog is a JSON object.
        var profile = App.Catalog.ValueKind == System.Text.Json.JsonValueKind.Object
            ? J.S(J.P(App.Catalog, "defaults_by_profile"), "balanced", "")
            : "";
        // The system strip: Windows build, the default profile, and the RAM.
        var snapshot = App.St.Latest;
        // A null snapshot or zero RAM gives an empty part; e.g. RamTotalGB 15.8 rounds to 16 and
        // gives "16 GB RAM".
        var installedRam = snapshot is { RamTotalGB: > 0 } ? Math.Round(snapshot.RamTotalGB) + " GB RAM" : "";
        // Only non-empty parts are joined, so with an empty profile the strip shows just "version
        // · 16 GB RAM", with no doubled separators.
        var strip = Ui.Text(string.Join(" · ", new[] { winVersion, profile, installedRam }.Where(c => !string.IsNullOrEmpty(c))), 13, C.Text, true);
        strip.TextAlignment = TextAlignment.Center;
        strip.HorizontalAlignment = HorizontalAlignment.Center;
        strip.Margin = new Thickness(0, 8, 0, 0);
        var footnote = Ui.Text("Set once per first activation. Actions → Resync detects it again; "
                               + "change it any time in Settings.", 15, C.Up);
        footnote.HorizontalAlignment = HorizontalAlignment.Center;
        footnote.Margin = new Thickness(0, 26, 0, 14);

        // Counts tweaks that are InFull but not Active; the first row of the "Optimize everything"
        // card reports this number.
        var missing = App.Tweaks.Count(t => t.InFull && !t.Active);

        var gameRows = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };

        // The less-used half of the list hides behind "Every game" until clicked.
        Button? everyToggle = null;
        // Rebuilds every tile from scratch, so calling it again after a toggle or a late load
        // never duplicates tiles. The toggle is shown only while GameIcons.Filtered is true, and
        // its label follows the current everyGame value.
        void DrawTiles()
        {
            gameRows.Children.Clear();
            if (everyToggle is not null)
            {
                everyToggle.Visibility = GameIcons.Filtered ? Visibility.Visible : Visibility.Collapsed;
                everyToggle.Content = everyGame ? "Recommended games" : "Every game ↓";
            }
            // The foreach variable is fresh on each pass, so each tile's handler opens its own
            // game.
            foreach (var p in GameIcons.Offered(everyGame))
            {
                void setup(object? _, RoutedEventArgs __)
                {
                    // Closing first clears busy and starts the fade before the game setup is
                    // shown.
                    Close();
                    GameSetup.Show(p);
                }

                var name = Ui.Text(p.Name, 13, null, true, false);
                var tag = Ui.Muted(p.AntiCheat, 11);
                tag.TextWrapping = TextWrapping.NoWrap;
                tag.TextTrimming = TextTrimming.CharacterEllipsis;
                var words = Ui.Stack(name, Ui.M(tag, 0, 2, 0, 0));
                words.VerticalAlignment = VerticalAlignment.Center;
                words.Margin = new Thickness(11, 0, 0, 0);
                var tile = new Button
                {
                    Style = Ui.St("GhostButton"),
                    Content = Ui.Add(Ui.Cols(["Auto", "*"]), GameSetup.Tile(p, 34, 15), Ui.At(words, 1)),
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    Padding = new Thickness(10, 9, 12, 9),
                    Width = 204,
                    Margin = new Thickness(4, 0, 4, 8)
                };
                tile.Click += setup;
                // Five per row.
                if (gameRows.Children.Count == 0 || ((StackPanel)gameRows.Children[^1]).Children.Count >= 5)
                    gameRows.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center });
                ((StackPanel)gameRows.Children[^1]).Children.Add(tile);
            }
        }
        // Flips the captured everyGame parameter itself, so DrawTiles reads the new value.
        Action toggleMore = () =>
        {
            everyGame = !everyGame;
            DrawTiles();
        };
        // Assigned before the first DrawTiles call, so the null check there is already past and
        // the label and visibility are set on the first draw.
        everyToggle = Ui.Btn("Every game ↓", "LinkButton", toggleMore);
        everyToggle.HorizontalAlignment = HorizontalAlignment.Center;
        everyToggle.Margin = new Thickness(0, 4, 0, 0);
        DrawTiles();
        // Redraw once the game list has loaded.
        Action? repaintTiles = null;
        // The variable is declared first so the lambda can unsubscribe itself; it therefore
        // redraws at most once.
        repaintTiles = () =>
        {
            GameIcons.Loaded -= repaintTiles;
            DrawTiles();
        };
        // Subscribes only when loading is not yet done; otherwise the draw above already used the
        // full list.
        if (!GameIcons.Done) GameIcons.Loaded += repaintTiles;

        var picker = Ui.Text("Pick the games you play", 15, C.Up);
        picker.HorizontalAlignment = HorizontalAlignment.Center;
        picker.Margin = new Thickness(0, 26, 0, 14);
        var pickerFoot = Ui.Muted($"Each opens that game's recommended setup — eight general optimizations for the rest.\n{AppConfig.AppName} also learns your others the first time it finds them running.", 12);
        pickerFoot.HorizontalAlignment = HorizontalAlignment.Center;
        pickerFoot.Margin = new Thickness(0, 6, 0, 0);

        // Hidden until "Optimize games" is clicked, or shown at once when pickGame is set.
        var picks = Ui.Stack(picker, gameRows, everyToggle, pickerFoot);
        picks.Visibility = Visibility.Collapsed;
        picks.HorizontalAlignment = HorizontalAlignment.Center;

        // Builds one action card. Rows with an index below crossFrom get a check in C.Ok and text
        // in C.Up; rows from crossFrom on get a cross in C.Stop and text in C.Down. E.g. four rows
        // with crossFrom 3 show three checks and one cross.
        Border OverlaySection(string art, string heading, string paragraph, string[] rows, int crossFrom, string buttonText, Action onClick)
        {
            var badge = new Border
            {
                Width = 44,
                Height = 44,
                CornerRadius = new CornerRadius(13),
                Background = Ui.B(C.Surface),
                BorderBrush = Ui.B(C.L1),
                BorderThickness = new Thickness(1),
                Child = Ui.Glyph(art, 18, C.Text),
                HorizontalAlignment = HorizontalAlignment.Left
            };
            ((TextBlock)badge.Child).HorizontalAlignment = HorizontalAlignment.Center;
            ((TextBlock)badge.Child).VerticalAlignment = VerticalAlignment.Center;
            var titleText = new TextBlock
            {
                Text = heading,
                FontFamily = Ui.Res<FontFamily>("VexFont"),
                FontSize = 19,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White,
                Margin = new Thickness(0, 14, 0, 0)
            };
            var copy = Ui.Text(paragraph, 13, C.Text);

            var lines = Ui.Stack(badge, titleText, Ui.M(copy, 0, 3, 0, 14));
            // Check marks up to the boundary, crosses after.
            const string check = "\uE73E";
            const string cross = "\uE711";
            for (var i = 0; i < rows.Length; i++)
            {
                var crossed = i >= crossFrom;
                var mark = Ui.Glyph(crossed ? cross : check, 11, crossed ? C.Stop : C.Ok);
                mark.Width = 22;
                mark.VerticalAlignment = VerticalAlignment.Top;
                mark.Margin = new Thickness(0, 3, 0, 0);
                var row = Ui.Add(Ui.Cols(["Auto", "*"]), mark, Ui.At(
                    Ui.Text(rows[i], 12.5, crossed ? C.Down : C.Up), 1));
                row.Margin = new Thickness(0, 0, 0, 7);
                lines.Children.Add(row);
            }
            var button = Ui.Btn(buttonText, "AccentButton", onClick);
            button.HorizontalAlignment = HorizontalAlignment.Stretch;
            button.Margin = new Thickness(0, 12, 0, 0);
            // The button is docked to the bottom and added first, so the filling lines take the
            // rest and the button stays at the card's foot whatever height the card gets.
            var panel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(button, Dock.Bottom);
            panel.Children.Add(button);
            panel.Children.Add(lines);

            var card = Ui.Card(panel, C.L0);
            card.Width = 400;
            return card;
        }

        // The first row changes with missing, and crossFrom 3 crosses only the fourth row.
        var optimizeAll = OverlaySection(
            Glyphs.MagicWand,
            "Optimize everything",
            "Closes and disables what's safe to close for gaming and applies every game tweak — including what's needed above the CPU limit, after one extra confirmation.",
            [
                missing > 0
                    ? $"{missing} recommended tweaks are still off"
                    : "Every recommended tweak is already on",
                $"{AppConfig.PinnedPower} the game core first, and Hyper-V if enabled for it",
                "sets the Windows timer resolution",
                "Out for benchmarks and workstation work",
            ],
            3,
            "Optimize everything",
            () =>
            {
                // Closes first, so the overlay is already fading when OptimizeNow runs.
                Close();
                Actions.OptimizeNow();
            });
        // Declared with null! so the handler below can reference it; it is assigned right after,
        // before the overlay is shown.
        StackPanel cards = null!;
        var picksSection = OverlaySection(
            Glyphs.Target,
            "Optimize one game",
            "Sets the GPU powerplan, GPU scheduling and high-performance per-game Graphics settings while the game runs.",
            [
                "each game gets its recommended set",
                "plus eight general improvements for the rest",
                "…tried to close CsrCheat for",
                "—it hosts every running trainer",
            ],
            3,
            "Optimize games",
            () =>
            {
                // Swaps the cards for the picker; cardsNote is left as it was.
                cards.Visibility = Visibility.Collapsed;
                footnote.Visibility = Visibility.Collapsed;
                picks.Visibility = Visibility.Visible;
                Ui.FadeIn(picks, 10, 200, 0);
            });
        picksSection.Margin = new Thickness(16, 0, 0, 0);
        cards = Ui.HStack(optimizeAll, picksSection);
        cards.HorizontalAlignment = HorizontalAlignment.Center;

        var cardsNote = Ui.Muted("Highlights are set per game, not per list — so pick the game to open that one.", 12.5);
        cardsNote.HorizontalAlignment = HorizontalAlignment.Center;
        cardsNote.Margin = new Thickness(0, 18, 0, 0);

        // Continue only closes, and that alone marks the welcome as done.
        var back = Ui.Btn("Continue", "LinkButton", Close);
        back.HorizontalAlignment = HorizontalAlignment.Center;
        back.Margin = new Thickness(0, 12, 0, 0);

        var winHeading = Ui.Text("Which Windows is this PC running?", 15, C.Up);
        winHeading.HorizontalAlignment = HorizontalAlignment.Center;
        winHeading.Margin = new Thickness(0, 26, 0, 14);

        StackPanel winPick = null!;
        // Builds one Windows choice card. The card that matches App.DetectedWin11 gets the accent
        // button and the "Installed" note; the other gets a ghost button and a C.Down note.
        Border WindowsPick(bool eleven)
        {
            var current = eleven == App.DetectedWin11;
            var heading = new TextBlock
            {
                Text = eleven ? "Windows 11" : "Windows 10",
                FontFamily = Ui.Res<FontFamily>("VexFont"),
                FontSize = 19,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White
            };
            var note = Ui.Text(current ? "Installed on this PC right now." : "Not the build this PC is running.", 12.5, current ? C.Ok : C.Down);
            note.Margin = new Thickness(0, 4, 0, 14);
            var blurb = Ui.Text(eleven
                ? $"Sets the {AppConfig.GpuScheduling} registry value and keeps the scheduler's GPU-priority throttle open."
                : "Leaves each game on its own Graphics preference instead of forcing one scheduling value.", 12.5, C.Up);
            blurb.Margin = new Thickness(0, 0, 0, 14);
            var pick = Ui.Btn(eleven ? "Use Windows 11" : "Use Windows 10", current ? "AccentButton" : "GhostButton", () =>
            {
                // Computed before SetWinVersion so it compares against the value in effect before
                // this click.
                var changed = App.Win11Now() != eleven;
                App.SetWinVersion(eleven);
                // Only a choice equal to the current value moves the overlay on to the cards; a
                // changing choice leaves the panels as they are here.
                if (!changed)
                {
                    winPick.Visibility = Visibility.Collapsed;
                    footnote.Visibility = Visibility.Visible;
                    cards.Visibility = Visibility.Visible;
                    cardsNote.Visibility = Visibility.Visible;
                    Ui.FadeIn(cards, 10, 200, 0);
                }
            });
            pick.HorizontalAlignment = HorizontalAlignment.Stretch;
            var card = Ui.Card(Ui.Stack(heading, note, blurb, pick), C.L0);
            card.Width = 330;
            return card;
        }

        var win10 = WindowsPick(false);
        var win11 = WindowsPick(true);
        win11.Margin = new Thickness(16, 0, 0, 0);
        var winCards = Ui.HStack(win10, win11);
        winCards.HorizontalAlignment = HorizontalAlignment.Center;
        var winNote = Ui.Muted($"Sets the {AppConfig.GpuScheduling} registry value and keeps the scheduler's GPU-priority throttle open — on Windows 10 neither gets applied. Wrong either way, and {AppConfig.AppName} doesn't touch it. Change it later in Settings.", 12.5);
        winNote.HorizontalAlignment = HorizontalAlignment.Center;
        winNote.Margin = new Thickness(0, 18, 0, 0);
        winPick = Ui.Stack(winHeading, winCards, winNote);
        winPick.Visibility = Visibility.Collapsed;
        // Fresh installs ask for the Windows version before anything else.
        if (askWindows || (string.IsNullOrEmpty(App.Set.App.WinVersion) && !pickGame))
        {
            winPick.Visibility = Visibility.Visible;
            footnote.Visibility = Visibility.Collapsed;
            cards.Visibility = Visibility.Collapsed;
            cardsNote.Visibility = Visibility.Collapsed;
        }

        // Every section is always in the stack, and Visibility alone decides which step is on
        // screen.
        var stack = Ui.Stack(logo, title, strip, winPick, footnote, cards, picks, cardsNote, back);
        stack.HorizontalAlignment = HorizontalAlignment.Center;
        stack.VerticalAlignment = VerticalAlignment.Center;
        // Jumps straight to the picker; this runs after the Windows check, so picks is shown even
        // if that check showed winPick.
        if (pickGame)
        {
            cards.Visibility = Visibility.Collapsed;
            footnote.Visibility = Visibility.Collapsed;
            picks.Visibility = Visibility.Visible;
        }

        // DownOnly lets the content shrink uniformly to fit a small window but never grow beyond
        // its natural size.
        overlay.Children.Add(new Viewbox
        {
            Child = stack,
            Stretch = Stretch.Uniform,
            StretchDirection = StretchDirection.DownOnly,
            Margin = new Thickness(24)
        });
        host.Children.Add(overlay);
        // Fades in from the opacity 0 set at creation to 1 over 260 ms, after the overlay is in
        // the host.
        overlay.BeginAnimation(UIElement.OpacityProperty,
            new DoubleAnimation(1, TimeSpan.FromMilliseconds(260)));
    }
}
