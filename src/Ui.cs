using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Rendara;

/// <summary>
/// The builders every page is made of: text, layout, cards, setting rows, buttons and small controls in the
/// app's dark look, and the few animations. Looks come from App resources by key (Text, Muted, Accent, CardBg,
/// CardLine, HeroBg, HeroLine, HeadlineFont, Mono and the control styles), referenced dynamically so the
/// accent tint and AppLook.Apply reach them; colours given as text go through <see cref="B"/>.
/// </summary>
public static class Ui
{
    // colour and tone names GamingPage uses
    public const string Ok = "good", Red = "#F87171", Amber = "#FBBF24", Cyan = "#22D3EE", TextKey = "Text", MutedKey = "Muted";

    /// <summary>
    /// WPF tries the families in order: Segoe Fluent Icons first, Segoe MDL2 Assets when that font
    /// is missing.
    /// </summary>
    private static readonly FontFamily IconFont = new("Segoe Fluent Icons, Segoe MDL2 Assets");
    private static readonly GridLengthConverter Lengths = new();
    /// <summary>
    /// The cache is keyed by the exact string, so "#fff" and "#FFF" are parsed and stored
    /// separately. It only grows.
    /// </summary>
    private static readonly Dictionary<string, Brush> Parsed = new();
    /// <summary>
    /// This object marks the groups made by AddRow. It is compared by reference, so no other Tag
    /// can match it.
    /// </summary>
    private static readonly object RowGroup = new();
    // a flashing border's own background (a value or a resource reference), given back when its last flash ends
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Border, object> Unflashed = new();

    // badge tones: what a tone word means
    private static readonly Dictionary<string, string> Tones = new(StringComparer.OrdinalIgnoreCase)
    {
        ["good"] = "#34D399", ["ok"] = "#34D399", ["warn"] = "#FBBF24", ["bad"] = "#F87171", ["info"] = "#60A5FA",
        ["accent"] = "#A78BFA", ["acc"] = "#A78BFA", ["mid"] = "#B4AFC8", ["dim"] = "#8E8AA3", ["muted"] = "#8E8AA3", ["none"] = "#8E8AA3"
    };

    // icons a page gives by name instead of by glyph (ProfilePage's Loc.LicenceKey is also the key box's placeholder)
    private static readonly Dictionary<string, string> IconNames = new(StringComparer.OrdinalIgnoreCase) { ["License key"] = "\uE8D7" };

    private static readonly string[] SwatchColors = ["#FFFFFF", "#00FF5A", "#00E5FF", "#FFE600", "#FF3B3B", "#FF2BD6", "#8B5CF6", "#FF8A00"];

    // ---- resources and colours ----

    /// <summary>A brush from "#RRGGBB" / "#AARRGGBB", a Brush or Color resource key, or a WPF colour name.</summary>
    public static Brush B(string color)
    {
        // Strings starting with "#" skip the resource lookup. A key that is neither a Brush nor a
        // Color falls through to ColorConverter, which throws on text that is not a colour.
        if (!color.StartsWith('#'))
        {
            switch (Application.Current?.TryFindResource(color))
            {
                case Brush brush: return brush;
                // A Color resource gets a new brush on every call. It is neither cached nor
                // tinted.
                case Color c: return Solid(c);
            }
        }
        if (!Parsed.TryGetValue(color, out var b))
            Parsed[color] = b = Solid(AppLook.Tint((Color)ColorConverter.ConvertFromString(color)));
        return b;
    }

    /// <summary>
    /// FindResource throws when the key is missing, and the cast throws on a wrong type. B and
    /// Paint use TryFindResource instead.
    /// </summary>
    public static T Res<T>(string key) => (T)Application.Current.FindResource(key);

    public static Style St(string key) => (Style)Application.Current.FindResource(key);

    private static SolidColorBrush Solid(Color c)
    {
        var b = new SolidColorBrush(c);
        // Frozen brushes can be shared between elements and threads but cannot be animated. That
        // is why Flash builds its own brush.
        b.Freeze();
        return b;
    }

    // a colour that is a resource key stays a live reference, anything else is resolved now
    private static void Paint(FrameworkElement e, DependencyProperty p, string color)
    {
        // Only Brush keys stay live. A Color key is resolved once through B.
        if (!color.StartsWith('#') && Application.Current?.TryFindResource(color) is Brush) e.SetResourceReference(p, color);
        else e.SetValue(p, B(color));
    }

    /// <summary>
    /// A non-solid brush, such as a gradient resource, gives Gray.
    /// </summary>
    private static Color ColorOf(string color) => B(color) is SolidColorBrush s ? s.Color : Colors.Gray;

    private static Color AccentColor() =>
        Application.Current?.TryFindResource("Accent") is SolidColorBrush s ? s.Color : AppLook.Tint(Color.FromRgb(0x8B, 0x5C, 0xF6));

    // ---- text ----

    public static TextBlock Text(string text, double size = 13, string? color = null, bool bold = false, bool wrap = true, bool sel = false, bool mono = false)
    {
        var t = new TextBlock { Text = text, FontSize = size, TextWrapping = wrap ? TextWrapping.Wrap : TextWrapping.NoWrap };
        if (bold) t.FontWeight = FontWeights.SemiBold;
        // With no colour given, the text follows the live Text resource.
        if (color == null) t.SetResourceReference(TextBlock.ForegroundProperty, "Text");
        else Paint(t, TextBlock.ForegroundProperty, color);
        if (mono) t.SetResourceReference(TextBlock.FontFamilyProperty, "Mono");
        if (sel)
        {
            // a TextBlock can't be selected: its text is copied from the context menu
            var copy = new MenuItem { Header = "Copy" };
            copy.Click += (_, _) => Clipboard.SetText(t.Text);
            t.ContextMenu = new ContextMenu { Items = { copy } };
        }
        return t;
    }

    public static TextBlock Muted(string text, double size = 12.5)
    {
        var t = Text(text, size);
        // This replaces the Text reference that Text set a line earlier.
        t.SetResourceReference(TextBlock.ForegroundProperty, "Muted");
        return t;
    }

    private static TextBlock Heading(string text, double size, FontWeight weight)
    {
        var t = Text(text, size);
        t.FontWeight = weight;
        t.SetResourceReference(TextBlock.FontFamilyProperty, "HeadlineFont");
        return t;
    }

    public static TextBlock H1(string text) => Heading(text, 26, FontWeights.Bold);

    public static TextBlock H2(string text) => Heading(text, 16, FontWeights.SemiBold);

    public static TextBlock Section(string text) => Heading(text, 15, FontWeights.SemiBold);

    public static TextBlock Glyph(string glyph, double size, string? color = null)
    {
        // A known name is mapped to its glyph, case-insensitively. Any other string is used as the
        // glyph itself.
        var t = new TextBlock { Text = IconNames.GetValueOrDefault(glyph, glyph), FontSize = size, FontFamily = IconFont };
        if (color == null) t.SetResourceReference(TextBlock.ForegroundProperty, "Text");
        else Paint(t, TextBlock.ForegroundProperty, color);
        return t;
    }

    /// <summary>Bytes as "512 B", "1.4 MB", "23 GB".</summary>
    public static string Size(double bytes)
    {
        // Example: 1,468,006 bytes → 1433.6 KB → 1.4 MB, which gets one decimal because it is
        // below 10. 512.7 bytes stays "513 B". Values stop at TB, so 5000 TB prints as is. The
        // current culture may print "1,4 MB".
        string[] units = ["B", "KB", "MB", "GB", "TB"];
        int i = 0;
        while (Math.Abs(bytes) >= 1024 && i < units.Length - 1) { bytes /= 1024; i++; }
        return bytes.ToString(i > 0 && Math.Abs(bytes) < 10 ? "0.0" : "0", CultureInfo.CurrentCulture) + " " + units[i];
    }

    // ---- layout ----

    private static T Fill<T>(T panel, UIElement?[] children) where T : Panel
    {
        // Null children are skipped, so callers can pass conditional parts inline.
        foreach (var c in children) if (c != null) panel.Children.Add(c);
        return panel;
    }

    public static StackPanel Stack(params UIElement?[] children) => Fill(new StackPanel(), children);

    public static StackPanel HStack(params UIElement?[] children) => Fill(new StackPanel { Orientation = Orientation.Horizontal }, children);

    public static WrapPanel Wrap(params UIElement?[] children) => Fill(new WrapPanel(), children);

    /// <summary>A grid with one column per width ("Auto", "*", "2*", "90").</summary>
    public static Grid Cols(params string[] widths)
    {
        var g = new Grid();
        // Widths are parsed invariantly, so "2*" and "90" read the same in every culture. An
        // invalid width throws.
        foreach (var w in widths) g.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)Lengths.ConvertFromInvariantString(w)! });
        return g;
    }

    public static Grid Add(Grid g, params UIElement[] children)
    {
        foreach (var c in children) g.Children.Add(c);
        return g;
    }

    public static T At<T>(T e, int col, int row = 0) where T : UIElement
    {
        Grid.SetColumn(e, col);
        Grid.SetRow(e, row);
        return e;
    }

    public static T VC<T>(T e) where T : FrameworkElement
    {
        e.VerticalAlignment = VerticalAlignment.Center;
        return e;
    }

    public static T M<T>(T e, double left = 0, double top = 0, double right = 0, double bottom = 0) where T : FrameworkElement
    {
        e.Margin = new Thickness(left, top, right, bottom);
        return e;
    }

    /// <summary>Equal columns with a fixed gap between them.</summary>
    public static Grid Columns(double gap, params UIElement[] items) => Spread(gap, null, items);

    /// <summary>Columns sized by weight (star units) with a fixed gap between them.</summary>
    public static Grid Weighted(double gap, double[] weights, params UIElement[] items) => Spread(gap, weights, items);

    private static Grid Spread(double gap, double[]? weights, UIElement[] items)
    {
        var g = new Grid();
        for (int i = 0; i < items.Length; i++)
        {
            // Each gap is a column of its own, so item i lands in column 2i. Example: three items
            // make five columns, with the items in 0, 2 and 4. Weights need an entry for every
            // item, or this throws.
            if (i > 0) g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(gap) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(weights?[i] ?? 1, GridUnitType.Star) });
            // This is the column just added for item i.
            g.Children.Add(At(items[i], g.ColumnDefinitions.Count - 1));
        }
        return g;
    }

    // ---- surfaces ----

    private static T Surface<T>(T b, string fill = "CardBg", string line = "CardLine", double radius = 16) where T : Border
    {
        b.SetResourceReference(Border.BackgroundProperty, fill);
        b.SetResourceReference(Border.BorderBrushProperty, line);
        b.BorderThickness = new Thickness(1);
        b.CornerRadius = new CornerRadius(radius);
        return b;
    }

    /// <summary>A card; <paramref name="name"/> names it (Tag), and a colour or brush key given there is its background.</summary>
    public static Border Card(UIElement content, string? name = null)
    {
        var card = Surface(new Border { Child = content, Padding = new Thickness(20, 18, 20, 18), Tag = name });
        // Tag always takes the name. The background changes only for a "#" colour or a Brush key,
        // overriding the CardBg reference set by Surface.
        if (name != null && (name.StartsWith('#') || Application.Current?.TryFindResource(name) is Brush)) Paint(card, Border.BackgroundProperty, name);
        return card;
    }

    /// <summary>The large lead card at the top of a page.</summary>
    public static Border Hero(UIElement content) =>
        Surface(new Border { Child = content, Padding = new Thickness(26, 24, 26, 24) }, "HeroBg", "HeroLine", 18);

    /// <summary>A card of placeholder rows, shown while data loads.</summary>
    public static FrameworkElement Skeleton(int rows)
    {
        var list = new StackPanel();
        for (int i = 0; i < rows; i++)
        {
            // The right margins alternate by row so the bars differ in length from row to row.
            var bars = Stack(new Border { Height = 12, CornerRadius = new CornerRadius(6), Background = B("#24202E"), Margin = new Thickness(0, 0, i % 2 == 0 ? 140 : 60, 0) },
                             new Border { Height = 9, CornerRadius = new CornerRadius(4.5), Background = B("#1D1A25"), Margin = new Thickness(0, 8, i % 2 == 0 ? 40 : 180, 0) });
            list.Children.Add(M(Add(Cols("Auto", "*"), M(new Border { Width = 36, Height = 36, CornerRadius = new CornerRadius(10), Background = B("#24202E") }, 0, 0, 14, 0), At(VC(bars), 1)),
                0, i == 0 ? 0 : 18, 0, 0));
        }
        // the pulse runs only while the placeholder is on screen
        list.Loaded += (_, _) =>
        {
            // Animate is read on every load, so a setting change takes effect the next time the
            // placeholder appears.
            if (AppLook.Animate)
                list.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.45, 1, TimeSpan.FromMilliseconds(900)) { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever });
        };
        // Passing null removes the endless animation.
        list.Unloaded += (_, _) => list.BeginAnimation(UIElement.OpacityProperty, null);
        return Card(list);
    }

    /// <summary>A centred glyph, title and explanation, with an optional action button.</summary>
    public static Border EmptyState(string glyph, string title, string body, string? actionText = null, Action? action = null)
    {
        var icon = Glyph(glyph, 30);
        icon.SetResourceReference(TextBlock.ForegroundProperty, "Accent");
        var head = M(Text(title, 15, null, true), 0, 12, 0, 0);
        var text = M(Muted(body, 12.5), 0, 4, 0, 0);
        text.MaxWidth = 440;
        foreach (var t in new[] { icon, head, text }) { t.HorizontalAlignment = HorizontalAlignment.Center; t.TextAlignment = TextAlignment.Center; }
        var stack = Stack(icon, head, text);
        // The button appears only when both the text and the action are given.
        if (actionText != null && action != null)
        {
            var btn = M(Btn(actionText, "AccentButton", action), 0, 16, 0, 0);
            btn.HorizontalAlignment = HorizontalAlignment.Center;
            stack.Children.Add(btn);
        }
        var card = Card(stack);
        card.Padding = new Thickness(24, 34, 24, 34);
        return card;
    }

    // ---- setting rows ----

    /// <summary>
    /// A row: icon tile, title with badges, wrapped description, control on the right. The child is a Grid whose
    /// column 0 holds the icon (0 wide without one).
    /// </summary>
    public static Border Row(string? icon, string title, string? desc, UIElement? control = null, params UIElement?[] badges)
    {
        bool hasIcon = !string.IsNullOrEmpty(icon);
        // Column 0 always exists, 0 wide when there is no icon, so the title stays in column 1 and
        // the control in column 2.
        var grid = Cols(hasIcon ? "Auto" : "0", "*", "Auto");
        if (hasIcon)
        {
            var glyph = Glyph(icon!, 15);
            glyph.SetResourceReference(TextBlock.ForegroundProperty, "Accent");
            glyph.HorizontalAlignment = HorizontalAlignment.Center;
            glyph.VerticalAlignment = VerticalAlignment.Center;
            grid.Children.Add(new Border
            {
                Width = 36, Height = 36, CornerRadius = new CornerRadius(10), Background = B("#1E1A29"), BorderBrush = B("#2A2440"),
                BorderThickness = new Thickness(1), Margin = new Thickness(0, 0, 14, 0), VerticalAlignment = VerticalAlignment.Center, Child = glyph
            });
        }
        // The title never wraps. Null badges are dropped by Fill.
        var head = Fill(new WrapPanel(), [VC(Text(title, 13.5, null, true, false)), .. badges]);
        var sub = M(Muted(desc ?? "", 12.5), 0, 3, 0, 0);
        // Collapsing the subtitle keeps an empty description from leaving a 3 px gap.
        if (string.IsNullOrEmpty(desc)) sub.Visibility = Visibility.Collapsed;
        grid.Children.Add(At(VC(M(Stack(head, sub), 0, 0, 16, 0)), 1));
        if (control != null)
        {
            if (control is FrameworkElement fe) fe.VerticalAlignment = VerticalAlignment.Center;
            grid.Children.Add(At(control, 2));
        }
        // A Transparent background, unlike null, makes the whole row take mouse hits.
        var row = new Border { Child = grid, Padding = new Thickness(18, 14, 18, 14), Background = Brushes.Transparent };
        // Only the brush is set here. FixGroup sets the thickness.
        row.SetResourceReference(Border.BorderBrushProperty, "CardLine");
        return row;
    }

    /// <summary>Adds a row to the card-like group at the end of <paramref name="list"/>, starting one if there is none.</summary>
    public static void AddRow(Panel list, FrameworkElement row)
    {
        // A new group starts whenever the last child is not a group made here, so rows added after
        // other content go into a new card.
        if (list.Children.Count == 0 || list.Children[^1] is not Border { Tag: var tag } group || tag != RowGroup)
        {
            group = Surface(new Border { Child = new StackPanel(), Tag = RowGroup });
            list.Children.Add(group);
        }
        // A Border row keeps its own padding. Anything else is wrapped in the standard padding.
        var item = row as Border ?? new Border { Child = row, Padding = new Thickness(18, 14, 18, 14) };
        item.SetResourceReference(Border.BorderBrushProperty, "CardLine");
        ((StackPanel)group.Child).Children.Add(item);
        FixGroup(group);
    }

    /// <summary>After rows were shown or hidden: a divider above every visible row but the first; no rows, no group.</summary>
    public static void FixGroup(Border group)
    {
        bool first = true;
        // The group's child must be a Panel, or the cast throws.
        foreach (UIElement r in ((Panel)group.Child).Children)
        {
            if (r.Visibility != Visibility.Visible) continue;
            // A visible non-Border row gets no divider but still counts as the first row.
            if (r is Border b) b.BorderThickness = new Thickness(0, first ? 0 : 1, 0, 0);
            first = false;
        }
        group.Visibility = first ? Visibility.Collapsed : Visibility.Visible;
    }

    public static Border Badge(string text, string tone)
    {
        var badge = new Border { Child = new TextBlock { FontSize = 11, FontWeight = FontWeights.SemiBold } };
        SetBadge(badge, text, tone);
        return badge;
    }

    /// <summary>A tone is good, warn, bad, info, accent, mid or dim, or else a colour.</summary>
    public static void SetBadge(Border badge, string text, string tone)
    {
        // Tone words match case-insensitively. Anything else goes through B: a hex value, a
        // resource key or a colour name. An unknown word throws there.
        var c = ColorOf(Tones.TryGetValue(tone, out var hex) ? hex : tone);
        var label = (TextBlock)badge.Child;
        label.Text = text;
        // The brushes are made here from fixed values, so badges do not follow later resource
        // changes. Alpha 36 and 90 out of 255 are about 14% and 35%.
        label.Foreground = Solid(c);
        badge.Background = Solid(Color.FromArgb(36, c.R, c.G, c.B));
        badge.BorderBrush = Solid(Color.FromArgb(90, c.R, c.G, c.B));
        badge.BorderThickness = new Thickness(1);
        badge.CornerRadius = new CornerRadius(6);
        badge.Padding = new Thickness(7, 2, 7, 2);
        badge.Margin = new Thickness(8, 0, 0, 0);
        badge.VerticalAlignment = VerticalAlignment.Center;
    }

    // ---- controls ----

    /// <summary>A button; the kind is a Button style key, or a word: accent/primary, ghost, link, icon, else soft.</summary>
    public static Button Btn(string text, string kind, Action? click)
    {
        var b = new Button { Content = text };
        b.SetResourceReference(FrameworkElement.StyleProperty, ButtonStyle(kind));
        if (click != null) b.Click += (_, _) => click();
        return b;
    }

    private static string ButtonStyle(string kind)
    {
        // An exact style key wins. Otherwise words are matched as substrings in this order, so
        // "accent-ghost" gives AccentButton.
        if (Application.Current?.TryFindResource(kind) is Style) return kind;
        var k = kind.ToLowerInvariant();
        return k.Contains("accent") || k.Contains("primary") ? "AccentButton"
             : k.Contains("ghost") ? "GhostButton"
             : k.Contains("link") ? "LinkButton"
             : k.Contains("icon") ? "IconButton"
             : "SoftButton";
    }

    /// <summary>An on/off switch; <paramref name="changed"/> runs on the user's clicks only, not when code sets it.</summary>
    public static CheckBox Toggle(bool on, Action<bool> changed)
    {
        var cb = new CheckBox { IsChecked = on, VerticalAlignment = VerticalAlignment.Center };
        cb.SetResourceReference(FrameworkElement.StyleProperty, "Switch");
        // Click fires on mouse and keyboard use but not when IsChecked is set in code. A null
        // (third) state counts as off.
        cb.Click += (_, _) => changed(cb.IsChecked == true);
        return cb;
    }

    public static CheckBox Check(string label, bool on, Action<bool> changed)
    {
        var cb = new CheckBox { Content = label, IsChecked = on, VerticalAlignment = VerticalAlignment.Center };
        cb.SetResourceReference(FrameworkElement.StyleProperty, "Check");
        cb.Click += (_, _) => changed(cb.IsChecked == true);
        return cb;
    }

    /// <summary>One-of-many chips: each RadioButton holds its value in Tag and its label in Content.</summary>
    public static WrapPanel Pills(string group, IList<string> values, string? selected, Action<string> onPick, params string[]? labels) =>
        Pills(group, values, selected, onPick, (IList<string>?)labels);

    public static WrapPanel Pills(string group, IList<string> values, string? selected, Action<string> onPick, IList<string>? labels)
    {
        var wrap = new WrapPanel();
        // WPF links radio buttons by GroupName across the whole window, so the suffix keeps two
        // chip sets with the same group apart.
        string name = group + Guid.NewGuid().ToString("N");
        for (int i = 0; i < values.Count; i++)
        {
            string value = values[i];
            // Missing labels fall back to the value. IsChecked is set before the handler is
            // attached, so building the chips never calls onPick.
            var rb = new RadioButton { GroupName = name, Tag = value, Content = labels != null && i < labels.Count ? labels[i] : value, IsChecked = value == selected, Margin = new Thickness(0, 0, 6, 6) };
            rb.SetResourceReference(FrameworkElement.StyleProperty, "Pill");
            // Checked fires only when a chip becomes selected. Clicking the current chip again
            // does nothing.
            rb.Checked += (_, _) => onPick(value);
            wrap.Children.Add(rb);
        }
        return wrap;
    }

    /// <summary>A tab strip; <paramref name="onPick"/> gets the name of the tab the user switches to.</summary>
    public static FrameworkElement Tabs(string[] names, string selected, Action<string> onPick)
    {
        var bar = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        string group = "tabs" + Guid.NewGuid().ToString("N");
        foreach (var name in names)
        {
            // Selection is compared by name, and each tab strip gets its own group, as in Pills.
            var rb = new RadioButton { GroupName = group, Content = name, IsChecked = name == selected };
            rb.SetResourceReference(FrameworkElement.StyleProperty, "Tab");
            rb.Checked += (_, _) => onPick(name);
            bar.Children.Add(rb);
        }
        return bar;
    }

    /// <summary>A slider with its formatted value on the right.</summary>
    public static FrameworkElement SliderRow(double min, double max, double value, double step, Func<double, string> format, Action<double> changed)
    {
        var label = M(VC(Text(format(value), 12.5, null, true, false)), 12, 0, 0, 0);
        label.MinWidth = 52;
        label.TextAlignment = TextAlignment.Right;
        var slider = new Slider
        {
            Minimum = min, Maximum = max, Value = value, TickFrequency = step, IsSnapToTickEnabled = true,
            SmallChange = step, LargeChange = step * 5, MinWidth = 180, VerticalAlignment = VerticalAlignment.Center
        };
        slider.SetResourceReference(FrameworkElement.StyleProperty, "Slider");
        // The handler is attached after Value is set, so building the slider calls nothing. During
        // a drag, changed runs at every snap position.
        slider.ValueChanged += (_, e) =>
        {
            label.Text = format(e.NewValue);
            changed(e.NewValue);
        };
        return Add(Cols("*", "Auto"), slider, At(label, 1));
    }

    /// <summary>Colour dots to pick from ("#RRGGBB"); the current colour is marked and kept even when not in the set.</summary>
    public static FrameworkElement Swatches(string current, Action<string> onPick)
    {
        var wrap = new WrapPanel();
        // The current colour is put in front when it is not in the set. It must parse as a colour,
        // or ConvertFromString throws. These dots are not tinted.
        var colors = SwatchColors.Contains(current, StringComparer.OrdinalIgnoreCase) ? SwatchColors : [current, .. SwatchColors];
        foreach (var hex in colors)
        {
            var dot = new Border
            {
                Width = 28, Height = 28, CornerRadius = new CornerRadius(14), BorderThickness = new Thickness(2.5),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex)),
                BorderBrush = hex.Equals(current, StringComparison.OrdinalIgnoreCase) ? Brushes.White : Brushes.Transparent,
                Margin = new Thickness(0, 0, 10, 8), Cursor = Cursors.Hand, ToolTip = hex
            };
            dot.MouseLeftButtonUp += (_, _) =>
            {
                // Every child is assumed to be a Border.
                foreach (Border d in wrap.Children) d.BorderBrush = d == dot ? Brushes.White : Brushes.Transparent;
                // onPick gets the hex string as listed, in the set's casing or as current was
                // given.
                onPick(hex);
            };
            wrap.Children.Add(dot);
        }
        return wrap;
    }

    // ---- motion ----

    /// <summary>Fades an element in (to full opacity) while it slides <paramref name="dy"/> px into place.</summary>
    public static void FadeIn(UIElement e, double dy = 8, double ms = 200, double delayMs = 0)
    {
        if (!AppLook.Animate)
        {
            // An animation's value overrides the local value, so the animation must be cleared for
            // Opacity = 1 to show.
            e.BeginAnimation(UIElement.OpacityProperty, null);
            e.Opacity = 1;
            return;
        }
        var time = TimeSpan.FromMilliseconds(ms);
        var begin = TimeSpan.FromMilliseconds(delayMs);
        var ease = new CubicEase { EasingMode = EasingMode.EaseOut };
        // When it ends, the animation holds 1, so a later local Opacity change has no visible
        // effect until the animation is cleared.
        e.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, time) { BeginTime = begin, EasingFunction = ease });
        if (dy == 0) return;
        // An existing TranslateTransform is reused only while it is unfrozen, because a frozen one
        // cannot be animated. The default transform is frozen and has an identity value, so it
        // gets replaced.
        if (e.RenderTransform is not TranslateTransform move || move.IsFrozen)
        {
            if (!e.RenderTransform.Value.IsIdentity) return;   // another transform is in use: fade only
            e.RenderTransform = move = new TranslateTransform();
        }
        move.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(dy, 0, time) { BeginTime = begin, EasingFunction = ease });
    }

    /// <summary>Briefly lights up an element (a search hit), then fades back.</summary>
    public static void Flash(FrameworkElement e)
    {
        var c = AccentColor();
        if (e is not Border b)
        {
            // FillBehavior.Stop returns the opacity to its base value after 700 ms.
            e.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.3, 1, TimeSpan.FromMilliseconds(700)) { FillBehavior = FillBehavior.Stop });
            return;
        }
        // The background is stored only on the first flash, so overlapping flashes keep the
        // original and never a previous glow.
        var old = Unflashed.GetValue(b, x => x.ReadLocalValue(Border.BackgroundProperty));
        var glow = new SolidColorBrush(Color.FromArgb(70, c.R, c.G, c.B));
        b.Background = glow;
        // The accent glow is 70/255, about 27%. It holds for 500 ms and then fades to transparent
        // over 1400 ms, for about 1.9 s in all.
        var fade = new ColorAnimation(Color.FromArgb(0, c.R, c.G, c.B), TimeSpan.FromMilliseconds(1400)) { BeginTime = TimeSpan.FromMilliseconds(500) };
        // The background is restored only if no newer flash has replaced the glow. Remove lets the
        // next flash read the background fresh.
        fade.Completed += (_, _) => { if (b.Background == glow) { b.SetValue(Border.BackgroundProperty, old); Unflashed.Remove(b); } };
        glow.BeginAnimation(SolidColorBrush.ColorProperty, fade);
    }

    /// <summary>Eased wheel scrolling for a page; a scrollable list inside it keeps its own wheel.</summary>
    public static void SmoothScroll(ScrollViewer sv)
    {
        double target = 0;
        bool running = false;
        EventHandler? step = null;
        step = (_, _) =>
        {
            // Each frame covers 22% of the remaining distance. Example: 120 px left → moves 26.4
            // px, about 22 frames until under 0.5 px.
            double next = sv.VerticalOffset + (target - sv.VerticalOffset) * 0.22;
            if (Math.Abs(target - next) < 0.5)
            {
                next = target;
                // Unsubscribing leaves no per-frame work while the page is idle.
                CompositionTarget.Rendering -= step;
                running = false;
            }
            sv.ScrollToVerticalOffset(next);
        };
        sv.PreviewMouseWheel += (_, e) =>
        {
            // The walk follows visual parents and falls back to logical parents for text elements.
            // Any inner ScrollViewer with scrollable content keeps the wheel, even at its end.
            for (var d = e.OriginalSource as DependencyObject; d != null && d != sv;
                 d = d is Visual or Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
                if (d is ScrollViewer inner && inner.ScrollableHeight > 0) return;
            // A new gesture starts from the real offset, so a scrollbar drag in between is
            // respected. While scrolling runs, wheel deltas add up on the target.
            if (!running) target = sv.VerticalOffset;
            // One notch (Delta 120) moves 120 px. Wheel up is a positive Delta and lowers the
            // offset.
            target = Math.Clamp(target - e.Delta, 0, sv.ScrollableHeight);
            e.Handled = true;
            if (!AppLook.Animate) { sv.ScrollToVerticalOffset(target); return; }
            // Only one Rendering subscription exists at a time.
            if (running) return;
            running = true;
            CompositionTarget.Rendering += step;
        };
    }
}
