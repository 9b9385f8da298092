/*
 * Builds a borderless WPF dialog, entirely in code, that asks for license activation and can first
 * require a Discord account link. The constructor creates the controls, wires their handlers and
 * picks the starting screen from its flags. On the Discord step, the key field, error box,
 * Activate button and links stay collapsed until a successful login reveals them through
 * ShowUnlinked. Both the button and the Enter key go through ActivateAsync, which locks input and
 * animates a progress bar with changing captions until License.ActivateAsync answers. The caller
 * gets the outcome as DialogResult: true after activation, or after a link when there is no key
 * step; false from the close button.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Rendara.Licensing
{
    public sealed class LicenseWindow : Window
    {
        /// <summary>
        /// Hex colours for the Activate button: resting, hovered, and the dimmer shade used while
        /// activation is running.
        /// </summary>
        const string Accent = "#7C3AED", AccentHi = "#8B4FF2", AccentLo = "#5B3FB0", OutlineLo = "#2A2440";

        readonly TextBox _box;
        readonly TextBlock _placeholder, _error;
        readonly Border _errorBox, _gradLine;
        readonly TextBlock _gradText;
        readonly Button _activate;
        readonly Border _bar;
        readonly TranslateTransform _barSlide;
        DispatcherTimer _stepTimer;
        /// <summary>
        /// Guards against overlapping activation. ActivateAsync returns at once while this is set,
        /// and the Activate hover handlers leave the button colour alone while it is set.
        /// </summary>
        bool _activating;
        /// <summary>
        /// Marks an error that the next edit should dismiss. RestyleBox also reads it to draw the
        /// key field border red instead of the focus colour.
        /// </summary>
        bool _softError;

        /// <summary>
        /// Hex colours for the Discord button, resting and hovered.
        /// </summary>
        const string Blurple = "#5865F2", BlurpleHi = "#4752C4";
        readonly StackPanel _unlinkedPanel;
        readonly Button _discordBtn;
        readonly TextBlock _discordStatus;
        readonly TextBlock _title;
        readonly TextBlock _subtext;
        readonly Grid _keyArea;
        readonly StackPanel _linkRow;
        /// <summary>
        /// Decides what a successful Discord link leads to: the key entry screen when true, or
        /// closing with DialogResult true when false.
        /// </summary>
        readonly bool _keyStep;
        /// <summary>
        /// Cancels the in-flight Discord login. It is replaced on each new attempt and cancelled
        /// when a newer attempt starts or the window closes.
        /// </summary>
        CancellationTokenSource _discordCts;
        /// <summary>
        /// Generation counter for Discord logins. LinkDiscordAsync ignores a login's result if this
        /// has moved on since the login began.
        /// </summary>
        int _discordGen;

        /// <summary>
        /// The note, when given, appears as an orange message from the start. discordStep opens on
        /// the Discord link screen instead of the key field.
        /// </summary>
        public LicenseWindow(string note = null, bool discordStep = false, bool keyStep = true)
        {
            _keyStep = keyStep;
            Title = "Rendara";
            Icon = AppLook.WindowIcon();
            Width = 472;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // WPF requires WindowStyle None for AllowsTransparency. Together with the transparent
            // background, only the rounded card and its shadow get drawn.
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = true;
            UseLayoutRounding = true;
            SnapsToDevicePixels = true;
            FontFamily = new FontFamily("Segoe UI Variable Display");
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);

            // ______________________ window chrome ______________________
            var close = new Button
            {
                Content = "\u2715", Width = 30, Height = 30, FontSize = 11,
                Foreground = Ui.B("#908BA4"), Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 10, 10, 0), Cursor = Cursors.Hand, Focusable = false,
                Template = Chrome(8),
            };
            // The close button uses a template that shows only Background and Content, so the
            // hover effect swaps these properties directly.
            close.MouseEnter += (_, _) => { close.Background = Ui.B("#26212F"); close.Foreground = Ui.B("#F2F0F8"); };
            close.MouseLeave += (_, _) => { close.Background = Brushes.Transparent; close.Foreground = Ui.B("#908BA4"); };
            // Goes through CloseWindow, not Close, so a pending Discord login is cancelled and
            // DialogResult is set to false.
            close.Click += (_, _) => CloseWindow();

            // The logo stays null if loading the image throws. The assembly step then leaves it
            // out, and the title moves to the top.
            Image logo = null;
            try
            {
                logo = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Rendara;component/Assets/icon_v2.ico")),
                    Width = 52, Height = 52,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                };
                RenderOptions.SetBitmapScalingMode(logo, BitmapScalingMode.HighQuality);
            }
            catch { /* layout falls back gracefully */ }

            _title = new TextBlock
            {
                Text = discordStep ? "Link your Discord account" : "Activate Rendara",
                FontSize = 22,
                FontWeight = FontWeights.SemiBold,
                Foreground = Ui.B("#F2F0F8"),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 18, 0, 0),
            };
            _subtext = new TextBlock
            {
                Text = discordStep
                    ? "Required before you can activate a license key."
                    : "Enter the license key your seller gave you.",
                FontSize = 13, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center,
                Foreground = Ui.B("#908BA4"), Margin = new Thickness(0, 8, 0, 0),
            };

            // _________________________ key field ________________________
            _box = new TextBox
            {
                FontSize = 15,
                CharacterCasing = CharacterCasing.Upper,
                FontFamily = new FontFamily("Cascadia Mono, Consolas"),
                TextAlignment = TextAlignment.Center,
                Foreground = Ui.B("#F2F0F8"),
                CaretBrush = Brushes.Transparent,
                SelectionBrush = Ui.B(Accent),
                Background = Ui.B("#161318"),
                BorderBrush = Ui.B("#33293f"),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(12, 0, 12, 0),
                Height = 46, MaxLength = 80,
                Template = TextBoxShell(10),
            };
            // Enter in the key field starts activation, the same as clicking Activate.
            _box.KeyDown += OnKeyDown;
            // Placeholder drawn over the empty box in the same grid cell. IsHitTestVisible false
            // lets clicks pass through to the TextBox below.
            _placeholder = new TextBlock
            {
                Text = "RENDARA-XXXX-XXXX-XXXX",
                FontSize = 13.5,
                Foreground = Ui.B("#524A63"),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
            };
            _box.TextChanged += OnBoxChanged;
            // Focus changes restyle the border so it follows focus, unless a soft error keeps it
            // red.
            _box.GotKeyboardFocus += (_, _) => RestyleBox();
            _box.LostKeyboardFocus += (_, _) => RestyleBox();

            // A one-cell grid so the placeholder overlays the TextBox. The field is kept as
            // _keyArea so ShowUnlinked can reveal it later.
            var keyWell = new Grid { Margin = new Thickness(0, 24, 0, 0) };
            keyWell.Children.Add(_box);
            keyWell.Children.Add(_placeholder);
            _keyArea = keyWell;

            // _____________________ animated bar __________________________
            _barSlide = new TranslateTransform(-150, 0);
            _bar = new Border
            {
                Width = 150, Height = 3, CornerRadius = new CornerRadius(1.5),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                RenderTransform = _barSlide,
                Background = new LinearGradientBrush(new GradientStopCollection
                {
                    new GradientStop(Color.FromArgb(0x00, 0x9B, 0x72, 0xF8), 0),
                    new GradientStop(Color.FromRgb(0x9B, 0x72, 0xF8), 0.5),
                    new GradientStop(Color.FromArgb(0x00, 0x7C, 0x3A, 0xED), 1),
                }, 0),
            };
            // The track clips the moving bar through ClipToBounds, so only the part inside the
            // track shows. It stays collapsed except during activation.
            _gradLine = new Border
            {
                Height = 3, CornerRadius = new CornerRadius(1.5),
                Background = Ui.B("#1F1A28"),
                ClipToBounds = true, Child = _bar,
                Margin = new Thickness(0, 16, 0, 0), Visibility = Visibility.Collapsed,
            };
            _gradText = new TextBlock
            {
                FontSize = 12.5, Foreground = Ui.B("#908BA4"),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 10, 0, 0), Visibility = Visibility.Collapsed,
            };

            _error = new TextBlock { FontSize = 12.5, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center };
            _errorBox = new Border
            {
                CornerRadius = new CornerRadius(8), BorderThickness = new Thickness(1),
                Padding = new Thickness(12, 8, 12, 9), Margin = new Thickness(0, 10, 0, 0),
                Child = _error, Visibility = Visibility.Collapsed,
            };
            // The starting note uses ShowError but leaves _softError false, so typing does not
            // dismiss it; only ActivateAsync's ClearError or a later message replaces it.
            if (!string.IsNullOrEmpty(note)) ShowError(note, Color.FromRgb(0xFB, 0x92, 0x3C));

            _activate = new Button
            {
                Content = "Activate", FontSize = 14.5, FontWeight = FontWeights.SemiBold,
                Foreground = Brushes.White, Background = Ui.B(Accent), BorderThickness = new Thickness(0),
                Height = 46, Margin = new Thickness(0, 12, 0, 0), Cursor = Cursors.Hand, Template = Chrome(10),
            };
            // Hover colours are skipped during activation so the dimmed "Activating..." colour
            // stays put.
            _activate.MouseEnter += (_, _) => { if (!_activating) _activate.Background = Ui.B(AccentHi); };
            _activate.MouseLeave += (_, _) => { if (!_activating) _activate.Background = Ui.B(Accent); };
            _activate.Click += OnActivateClick;

            // _______________________ links ________________________
            var buyLink = Link("Buy a key", () => OpenUrl(License.BuyUrl));
            var supportLink = Link("Support", () => OpenUrl("https://rendara.example/support"));
            var links = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 18, 0, 0),
            };
            // The two links, split by a dot separator. The row is kept as _linkRow so the Discord
            // step can hide it and ShowUnlinked can bring it back.
            links.Children.Add(buyLink);
            links.Children.Add(new TextBlock { Text = "·", Foreground = Ui.B(OutlineLo), FontSize = 13, Margin = new Thickness(12, 0, 12, 0) });
            links.Children.Add(supportLink);
            _linkRow = links;

            var divider = new Border { Height = 1, Background = Ui.B("#15121B"), Margin = new Thickness(0, 22, 0, 0) };
            var footer = new TextBlock
            {
                Text = $"By using Rendara you agree to our Terms of Service\nand Privacy Policy.",
                FontSize = 11.5,
                LineHeight = 17,
                TextWrapping = TextWrapping.Wrap,
                Foreground = Ui.B("#45405A"),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 14, 0, 0),
            };

            // ______________________ discord sub-step ______________________
            var discordLabel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            discordLabel.Children.Add(DiscordIcon(20));
            discordLabel.Children.Add(new TextBlock { Text = "Continue with Discord", Margin = new Thickness(10, 0, 0, 1), VerticalAlignment = VerticalAlignment.Center });
            // Discord login button. Its content is the icon plus a label; clicks go to
            // LinkDiscordAsync.
            _discordBtn = new Button
            {
                Content = discordLabel,
                FontSize = 14.5, FontWeight = FontWeights.SemiBold,
                Foreground = Brushes.White,
                Background = Ui.B(Blurple), BorderThickness = new Thickness(0),
                Height = 46, Margin = new Thickness(0, 24, 0, 0), Cursor = Cursors.Hand, Template = Chrome(10),
            };
            _discordBtn.MouseEnter += (_, _) => _discordBtn.Background = Ui.B(BlurpleHi);
            _discordBtn.MouseLeave += (_, _) => _discordBtn.Background = Ui.B(Blurple);
            _discordBtn.Click += OnDiscordClick;
            _discordStatus = new TextBlock
            {
                FontSize = 12.5, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center,
                Foreground = Ui.B("#908BA4"), Margin = new Thickness(0, 12, 0, 0), Visibility = Visibility.Collapsed,
            };
            // Holds the Discord button and its status line. It shows only on the Discord step and
            // collapses for good once ShowUnlinked runs.
            _unlinkedPanel = new StackPanel { Visibility = discordStep ? Visibility.Visible : Visibility.Collapsed };
            _unlinkedPanel.Children.Add(_discordBtn);
            _unlinkedPanel.Children.Add(_discordStatus);

            // On the Discord step, all key-entry UI starts collapsed. This includes the error box,
            // even when a note was just shown in it; ShowUnlinked brings it back if it has text.
            if (discordStep)
            {
                keyWell.Visibility = Visibility.Collapsed;
                _errorBox.Visibility = Visibility.Collapsed;
                _activate.Visibility = Visibility.Collapsed;
                links.Visibility = Visibility.Collapsed;
            }

            // _________________________ assemble ________________________
            var content = new StackPanel { Margin = new Thickness(36, 36, 36, 22) };
            if (logo != null) content.Children.Add(logo);
            content.Children.Add(_title);
            content.Children.Add(_subtext);
            content.Children.Add(_unlinkedPanel);
            content.Children.Add(keyWell);
            content.Children.Add(_errorBox);
            content.Children.Add(_activate);
            content.Children.Add(_gradLine);
            content.Children.Add(_gradText);
            content.Children.Add(links);
            content.Children.Add(divider);
            content.Children.Add(footer);

            // A faint radial glow over the top of the card. It is not hit-testable, so presses on
            // it still reach the window drag handler.
            var plate = new Border
            {
                Height = 190, CornerRadius = new CornerRadius(15, 15, 0, 0),
                VerticalAlignment = VerticalAlignment.Top, IsHitTestVisible = false,
                Background = new RadialGradientBrush(
                    Color.FromArgb(0x40, 0x7C, 0x3A, 0xED),
                    Color.FromArgb(0x00, 0x7C, 0x3A, 0xED))
                {
                    GradientOrigin = new Point(0.5, 0), Center = new Point(0.5, 0), RadiusX = .75, RadiusY = 1,
                },
            };

            var panel = new Grid();
            panel.Children.Add(plate);
            panel.Children.Add(content);
            panel.Children.Add(close);

            var card = new Border
            {
                CornerRadius = new CornerRadius(16), Background = Ui.B("#121014"),
                BorderBrush = Ui.B("#332D42"), BorderThickness = new Thickness(1), Child = panel
            };
            // The drop shadow sits on a separate border behind the card, not on the card itself,
            // so the card's text and controls are not drawn through the effect.
            var shadow = new Border
            {
                CornerRadius = new CornerRadius(16),
                Background = Ui.B("#121014"),
                Effect = new DropShadowEffect { BlurRadius = 28, ShadowDepth = 6, Direction = 270, Opacity = .55, Color = Colors.Black },
            };

            // The outer margin leaves room in the transparent window for the shadow's blur and its
            // downward offset.
            var root = new Grid { Margin = new Thickness(26, 22, 26, 32) };
            root.Children.Add(shadow);
            root.Children.Add(card);
            Content = root;

            // Presses anywhere not already handled drag the window. DragMove throws unless the
            // left button is down, so the state check and empty catch guard it.
            MouseLeftButtonDown += (_, e) => { if (e.ButtonState == MouseButtonState.Pressed) try { DragMove(); } catch { } };
            // Puts the caret in the key field on open. On the Discord step the field is collapsed,
            // so it cannot take focus there.
            Loaded += (_, _) => _box.Focus();
        }

        // ______________________________ templates ______________________________
        static ControlTemplate Chrome(double radius)
        {
            // The button template is a rounded Border bound to Background with centred content. It
            // has no border, pressed or focus visuals, so hover colours come only from the
            // handlers.
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(radius));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(presenter);
            return new ControlTemplate(typeof(Button)) { VisualTree = border };
        }

        static ControlTemplate TextBoxShell(double radius)
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(radius));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(Control.PaddingProperty));

            // TextBox looks for a template part named PART_ContentHost to host its editable text.
            // Without this ScrollViewer, the box would show no text.
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost");
            scroll.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // Keeps focus on the TextBox itself rather than the inner ScrollViewer.
            scroll.SetValue(UIElement.FocusableProperty, false);
            border.AppendChild(scroll);
            return new ControlTemplate(typeof(TextBox)) { VisualTree = border };
        }

        // ___________________________________ look ___________________________________
        void RestyleBox()
        {
            // A soft error wins over focus. For example, a focused box after a failed activation
            // stays red until an edit clears _softError.
            _box.BorderBrush = _softError
                ? new SolidColorBrush(Color.FromRgb(0xF8, 0x71, 0x71))
                : Ui.B(_box.IsKeyboardFocused ? Accent : "#33293f");
        }

        void ShowError(string message, Color color)
        {
            _error.Text = message;
            _error.Foreground = new SolidColorBrush(color);
            // The background and border reuse the message colour at low alpha (0x1A and 0x40), so
            // one colour tints the whole box.
            _errorBox.Background = new SolidColorBrush(Color.FromArgb(0x1A, color.R, color.G, color.B));
            _errorBox.BorderBrush = new SolidColorBrush(Color.FromArgb(0x40, color.R, color.G, color.B));
            _errorBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only hides the box and keeps the old text. ShowUnlinked relies on that text to decide
        /// whether to show the box again.
        /// </summary>
        void ClearError() => _errorBox.Visibility = Visibility.Collapsed;

        TextBlock Link(string text, Action action)
        {
            var tb = new TextBlock { Text = text, FontSize = 13, Foreground = Ui.B("#5C5872"), Cursor = Cursors.Hand, Tag = "#836BB3" };
            tb.MouseEnter += (_, _) => tb.TextDecorations = TextDecorations.Underline;
            tb.MouseLeave += (_, _) => tb.TextDecorations = null;
            // Marking the press handled stops it bubbling to the window's drag handler, so a click
            // on a link does not start DragMove.
            tb.MouseLeftButtonDown += (_, e) => e.Handled = true; // don't drag the window
            // Runs on button release, and any exception from the action is swallowed so a failing
            // link cannot crash the dialog.
            tb.MouseLeftButtonUp += (_, _) => { try { action(); } catch { } };
            return tb;
        }

        static void OpenUrl(string url)
        {
            // UseShellExecute lets the OS open the URL in the default browser; failures are
            // ignored.
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); } catch { }
        }

        // ____________________________ activation ____________________________
        void StartBar()
        {
            _gradLine.Visibility = Visibility.Visible;
            // ActualWidth is 0 before the first layout pass, so a fixed fallback width is used
            // then.
            double width = _gradLine.ActualWidth > 0 ? _gradLine.ActualWidth : 348;
            // Sweeps the 150-wide bar from fully hidden on the left to the track's right edge,
            // once every 1150 ms. The easing slows it at both ends.
            var slide = new DoubleAnimation(-150, width, TimeSpan.FromMilliseconds(1150))
            {
                RepeatBehavior = RepeatBehavior.Forever,
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut },
            };
            _barSlide.BeginAnimation(TranslateTransform.XProperty, slide);
        }

        void StopBar()
        {
            // Passing null removes the running animation, and X falls back to its base value of
            // -150, hidden again for the next StartBar.
            _barSlide.BeginAnimation(TranslateTransform.XProperty, null);
            _gradLine.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// An async void wrapper is needed because Click takes a void handler. ActivateAsync itself
        /// returns a Task, which OnKeyDown discards.
        /// </summary>
        async void OnActivateClick(object sender, RoutedEventArgs e) => await ActivateAsync();

        async Task ActivateAsync()
        {
            // Re-entry guard: pressing Enter or clicking during activation does nothing.
            if (_activating) return;
            // Empty or whitespace input never reaches the license check. It shows a red soft error
            // that the next edit clears.
            if (string.IsNullOrWhiteSpace(_box.Text))
            {
                _softError = true;
                ShowError("Enter your license key to continue.", Color.FromRgb(0xF8, 0x71, 0x71));
                RestyleBox();
                _box.Focus();
                return;
            }

            // Locks the UI before awaiting. The field and button are disabled and dimmed, and any
            // earlier message is cleared.
            _activating = true;
            _softError = false;
            _activate.IsEnabled = false;
            _box.IsEnabled = false;
            _box.Opacity = .6;
            _activate.Content = "Activating...";
            _activate.Background = Ui.B(AccentLo);
            ClearError();
            RestyleBox();
            StartBar();

            // The captions are only timed, not tied to real progress. With the 1200 ms tick,
            // message 0 shows at 0 s, message 1 at 1.2 s, and message 2 from 2.4 s until the call
            // returns.
            var messages = new[] { "Checking with gateway...", "Verifying license...", "Activating your device..." };
            int step = 0;
            _gradText.Text = messages[0];
            _gradText.Visibility = Visibility.Visible;
            _stepTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1200) };
            _stepTimer.Tick += (_, _) =>
            {
                // step is captured by the closure and stops at the last index, so later ticks
                // leave the final caption in place.
                if (step < messages.Length - 1) _gradText.Text = messages[++step];
            };
            _stepTimer.Start();

            // The key is sent as shown, already upper-cased by the TextBox. The returned message
            // is shown unchanged if activation fails.
            var (success, message) = await License.ActivateAsync(_box.Text);

            _stepTimer?.Stop();
            StopBar();
            _gradText.Visibility = Visibility.Collapsed;

            if (success)
            {
                ShowError("Activated successfully", Color.FromRgb(0x4A, 0xDE, 0x80));
                _activate.Content = "Activated";
                // Leaves the green confirmation visible briefly before closing. WPF allows
                // DialogResult only when the window was opened with ShowDialog.
                await Task.Delay(750);
                DialogResult = true;
                Close();
                return;
            }

            _activate.Content = "Activate";
            // Sets the colour from the live hover state, since hover events were ignored while
            // activation ran.
            _activate.Background = Ui.B(_activate.IsMouseOver ? AccentHi : Accent);
            _activate.IsEnabled = true;
            _box.IsEnabled = true;
            _box.Opacity = 1;
            _activating = false;
            _box.Focus();
            // Selects the rejected key so typing replaces it. That edit also clears the soft error
            // shown next.
            _box.SelectAll();
            _softError = true;
            ShowError(message, Color.FromRgb(0xF8, 0x71, 0x71));
            RestyleBox();
        }

        // ____________________________ discord step ____________________________
        static UIElement DiscordIcon(double size)
        {
            // Path geometry for the Discord logo, scaled uniformly into a size-by-size square.
            var icon = new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse("M20.317 4.4a19.79 19.79 0 00-4.885-1.515.074.074 0 00-.079.037c-.21.375-.444.864-.608 1.25a18.27 18.27 0 00-5.487 0 12.64 12.64 0 00-.617-1.25.077.077 0 00-.079-.037A19.74 19.74 0 003.677 4.4a.07.07 0 00-.032.028C.533 9.09-.32 13.58.099 18.02a.08.08 0 00.031.055 19.87 19.87 0 005.993 3.03.078.078 0 00.084-.028 14.09 14.09 0 001.226-1.994.076.076 0 00-.041-.104 13.1 13.1 0 01-1.872-.89.077.077 0 01-.008-.128 10.2 10.2 0 00.372-.291.074.074 0 01.078-.01c3.928 1.793 8.18 1.793 12.062 0a.074.074 0 01.079.009c.12.098.245.195.372.292a.077.077 0 01-.006.128 12.3 12.3 0 01-1.873.891.077.077 0 00-.041.105c.36.687.772 1.341 1.225 1.994a.076.076 0 00.084.028 19.84 19.84 0 006.002-3.03.077.077 0 00.032-.054c.5-5.177-.838-9.674-3.549-13.66a.06.06 0 00-.031-.03z"),
                Fill = Brushes.White,
                Stretch = Stretch.Uniform,
                Width = size, Height = size,
                VerticalAlignment = VerticalAlignment.Center,
            };
            return icon;
        }

        /// <summary>
        /// Moves from the Discord step to key entry: it hides the Discord panel, shows the key UI
        /// and greets the linked account by its display name.
        /// </summary>
        void ShowUnlinked()
        {
            _unlinkedPanel.Visibility = Visibility.Collapsed;
            _keyArea.Visibility = Visibility.Visible;
            _activate.Visibility = Visibility.Visible;
            _linkRow.Visibility = Visibility.Visible;
            // Brings back the error box hidden by the Discord step, but only if it holds text,
            // such as the constructor's note.
            if (!string.IsNullOrEmpty(_error.Text)) _errorBox.Visibility = Visibility.Visible;
            _title.Text = "Activate Rendara";
            _subtext.Text = "Linked as " + Rendara.Core.DiscordAuth.DisplayName() + ". Now enter your license key.";
            _box.Focus();
        }

        void ShowDiscordStatus(string text, bool error)
        {
            _discordStatus.Text = text;
            _discordStatus.Foreground = error ? new SolidColorBrush(Color.FromRgb(0xF8, 0x71, 0x71)) : Ui.B("#908BA4");
            _discordStatus.Visibility = Visibility.Visible;
        }

        async Task LinkDiscordAsync()
        {
            // Each attempt takes a new generation and cancels the previous login. For example,
            // with two clicks the first gets gen 1 and the second gen 2; when the first finishes,
            // 1 differs from 2, so its result is dropped.
            int gen = ++_discordGen;
            _discordCts?.Cancel();
            _discordCts = new CancellationTokenSource();

            ShowDiscordStatus("Check your browser to continue...", false);
            Rendara.Core.DiscordAuth.DiscordUser user = null;
            try
            {
                user = await Rendara.Core.DiscordAuth.LoginAsync(_discordCts.Token);
            }
            catch (Exception ex)
            {
                Rendara.Core.Log.Write("[discord] link: " + Rendara.Core.Log.Describe(ex));
            }
            // Drops results from a superseded attempt, from one cancelled by CloseWindow, or from
            // a window no longer loaded, so nothing touches a closed dialog.
            if (gen != _discordGen || !IsLoaded) return;

            if (user == null)
            {
                ShowDiscordStatus("Could not complete Discord login. Try again.", true);
                return;
            }

            // Saves the linked account, then calls Window.Activate to bring this window back to
            // the front after the browser login.
            Rendara.Core.DiscordAuth.Save(user);
            Activate();
            // With a key step, the dialog stays open for key entry; without one, linking alone
            // completes the dialog.
            if (_keyStep) ShowUnlinked();
            else { DialogResult = true; Close(); }
        }

        async void OnDiscordClick(object sender, RoutedEventArgs e) => await LinkDiscordAsync();

        void CloseWindow()
        {
            // Bumps the generation so a login still running is ignored when it finishes, and
            // cancels its token.
            _discordGen++;
            _discordCts?.Cancel();
            DialogResult = false;
            Close();
        }

        void OnBoxChanged(object sender, TextChangedEventArgs e)
        {
            // The placeholder and transparent caret show only while the box is empty; with text,
            // the placeholder hides and the caret turns visible.
            _placeholder.Visibility = _box.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
            _box.CaretBrush = _box.Text.Length == 0 ? Brushes.Transparent : Ui.B("#5C5872");
            // Any edit dismisses a soft error, such as the empty-key or failed-activation message,
            // but not the starting note.
            if (_softError)
            {
                _softError = false;
                ClearError();
            }
            RestyleBox();
        }
        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            // Marks Enter handled so the TextBox does nothing else with it, then starts activation
            // without awaiting; the _activating guard blocks repeats.
            e.Handled = true;
            _ = ActivateAsync();
        }
    }
}
