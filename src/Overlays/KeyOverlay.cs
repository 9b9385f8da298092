namespace Rendara.Overlays;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

/// <summary>overlay of pressed keys in a chosen keyboard layout, with an optional mini mouse whose stick follows the cursor's motion. a click-through window of its own while locked; unlocked it can be dragged to a new spot.</summary>
public sealed class KeyOverlay : OverlayWindow
{
	/// <summary>one keycap rendered from a layout row. btn 4 is the middle mouse button, drawn muted while up; everything >0 is a virtual key that lights the cap while held.</summary>
	private sealed class Tile { public string Label; public int Btn; public Border Cap; public TextBlock Txt; public double Span = 1; }

	private Brush Accent, Ink, Dark, Glyph, Mute;
	private readonly List<Tile> Tiles = new();
	/// <summary>
	/// render priority at 16 ms is about 60 Hz. The timer is stopped on Closed so a closed overlay
	/// is not polled.
	/// </summary>
	private readonly System.Windows.Threading.DispatcherTimer Timer = new(System.Windows.Threading.DispatcherPriority.Render) { Interval = TimeSpan.FromMilliseconds(16) };
	private readonly Border Root = new() { CornerRadius = new CornerRadius(12), Padding = new Thickness(10) };
	private bool Dragging;
	private Line Stick; private Ellipse Dot; private double Radius; private int[]? Prev; private double Vx, Vy;

	public KeyOverlay()
	{
		Content = Root;
		Apply();
		Timer.Tick += (_, _) => Tick();
		Timer.Start();
		Closed += (_, _) => Timer.Stop();
		MouseLeftButtonDown += (_, _) => Drag();
	}

	/// <summary>rebuild the keyboard and mouse from the current KeysSettings, eg after
	/// switching profile or toggling a piece.</summary>
	public override void Apply()
	{
		var S = App.Set.Keys;
		Color accent;
		try { accent = (Color)ColorConverter.ConvertFromString(S.Color)!; } catch { accent = Color.FromRgb(139, 92, 246); }
		Accent = new SolidColorBrush(accent);
		// perceived brightness with 0.3/0.59/0.11 weights picks the glyph brush for a lit cap. The
		// fallback 139,92,246 gives 41.7 + 54.28 + 27.06 = 123.04, which is under 140, so T.Text.
		Ink = Ui.B(accent.R * 0.3 + accent.G * 0.59 + accent.B * 0.11 > 140 ? T.Ink : T.Text);
		Dark = new SolidColorBrush(Color.FromArgb(208, 22, 22, 27));
		Glyph = Ui.B(T.Text); Mute = Ui.B(T.Outline);
		Root.Background = new SolidColorBrush(Color.FromArgb(112, 8, 8, 10));
		Root.BorderBrush = S.Locked ? Brushes.Transparent : Accent;
		Root.BorderThickness = new Thickness(S.Locked ? 0 : 1.5);
		Opacity = S.Opacity / 100.0;
		SetClickThrough(S.Locked);
		Cursor = S.Locked ? null : Cursors.SizeAll;
		// clear before rebuilding, or the old detached caps keep being polled. Stick stays null
		// unless Mouse() runs again, and that keeps Move idle.
		Tiles.Clear(); Stick = null;
		double unit = S.KeySize, gap = 5.0;
		StackPanel kb;
		// only these names build the full keyboard. Any other name, known or not, falls through to
		// the small rows, and an unknown one gets the compact rows.
		if (S.Layout == "full" || S.Layout == "full_arrows" || S.Layout == "full_compact" || S.Layout == T.ow)
		{
			// the full keyboard, with the clusters its width asks for
			var kbd = KeyboardFull(S.Layout, unit, gap);
			if (S.Mouse) kbd.Children.Add(Mouse(unit, gap));
			Root.Child = kbd; Position();
			return;
		}
		var rows = S.Layout == "gamepad" ? GamepadRows : S.Layout == "numpad" ? NumpadRows : CompactRows;
		var main = new StackPanel();
		for (int i = 0; i < rows.Length; i++)
		{
			var line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(S.Layout == "gamepad" && i == 0 ? 0 : 0, 0, 0, gap) };
			object[] items = rows[i];
			// rows are flat label/key pairs, so an odd count would read past the end.
			for (int n = 0; n < items.Length; n += 2)
			{
				string label = (string)items[n];
				int button = (int)items[n + 1];
				// the table's 160 would light only for the left shift.
				if (label == "SHIFT" && S.Layout == "gamepad") button = 16; // either shift
				// SPACE is 2.2 units on gamepad and 4.2 elsewhere. Any other label over two
				// characters takes 1.5.
				double span = label == "SPACE" ? S.Layout == "gamepad" ? 2.2 : 4.2 : label.Length > 2 ? 1.5 : 1;
				var t = new Tile { Label = label, Btn = button, Span = span };
				t.Txt = new TextBlock { Text = label, FontSize = Math.Max(9, unit * (label.Length > 2 ? 0.30 : 0.40)), FontWeight = FontWeights.SemiBold, Foreground = Glyph, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
				// a cap of span s also covers the s - 1 gaps it replaces, so rows line up. Unit
				// 40, gap 5 and span 1.5 give 60 + 2.5 = 62.5.
				t.Cap = new Border { Width = unit * span + gap * (span - 1), Height = unit, CornerRadius = new CornerRadius(unit * 0.20), Background = Dark, BorderBrush = Ui.B(T.Outline), BorderThickness = new Thickness(1), Margin = new Thickness(0, 0, gap, 0), Child = t.Txt };
				Tiles.Add(t);
				line.Children.Add(t.Cap);
			}
			main.Children.Add(line);
		}

		kb = new StackPanel { Orientation = Orientation.Horizontal };
		kb.Children.Add(main);
		if (S.Mouse) kb.Children.Add(Mouse(unit, gap));
		Root.Child = kb;
		Position();
	}

	/// <summary>read the keys and refresh the caps and the stick. runs at ~60 Hz.</summary>
	private void Tick()
	{
		foreach (var t in Tiles)
		{
			// caps with key 0, such as Win and Fn in the full layout, are never read and never
			// light.
			if (t.Btn <= 0) continue;
			bool on = Rendara.Core.Native.KeyDown(t.Btn);
			Brush want = on ? Accent : t.Btn == 4 ? Mute : Dark;
			// brushes are compared by reference. That holds because every cap takes the same
			// instances from the last Apply, so only a real change is written.
			if (t.Cap.Background != want) { t.Cap.Background = want; t.Txt.Foreground = on ? Ink : Glyph; }
		}
		Move();
	}

	/// <summary>the whole keyboard: the main block, the function row on all but the compact width, and the arrows, or the navigation cluster and numpad, on the widths that ask for them.</summary>
	private StackPanel KeyboardFull(string mode, double unit, double gap)
	{
		var row = new StackPanel { Orientation = Orientation.Horizontal };
		var col = new StackPanel();
		if (mode != "full_compact" && mode != T.ow) col.Children.Add(Block(FnRow, unit, gap, gap));
		col.Children.Add(Block(MainRows, unit, gap, 0));
		row.Children.Add(col);
		if (mode == "full_arrows")
		{
			// bottom aligned so the cluster sits level with the bottom row, set off by two gaps.
			var ar = Block(ArrowRows, unit, gap, 0); ar.VerticalAlignment = VerticalAlignment.Bottom; ar.Margin = new Thickness(gap * 2, 0, 0, 0);
			row.Children.Add(ar);
		}
		else if (mode == "full")
		{
			var nv = Block(NavRows, unit, gap, 0); nv.VerticalAlignment = VerticalAlignment.Bottom; nv.Margin = new Thickness(gap * 2, 0, 0, 0);
			row.Children.Add(nv);
			var kp = Block(KpadRows, unit, gap, 0); kp.VerticalAlignment = VerticalAlignment.Bottom; kp.Margin = new Thickness(gap * 2, 0, 0, 0);
			row.Children.Add(kp);
		}

		return row;
	}

	/// <summary>a stack of keycap rows built from "label|key|span" tokens; an Sp token is a blank of its span. pad leaves room under the whole block.</summary>
	private StackPanel Block(string[] rows, double unit, double gap, double pad)
	{
		var col = new StackPanel { Margin = new Thickness(0, 0, 0, pad) };
		foreach (string row in rows)
		{
			var line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, gap) };
			foreach (string tok in row.Split(' '))
			{
				var d = tok.Split('|');
				string label = d[0];
				int button = int.Parse(d[1]);
				// invariant culture, so "1.5" and "0.5" parse the same under a comma decimal
				// separator. A token without three |-fields, or with a bad number, throws and
				// stops the rebuild.
				double span = double.Parse(d[2], System.Globalization.CultureInfo.InvariantCulture);
				double w = unit * span + gap * (span - 1);
				// a blank keeps its width but adds no tile, so it is never polled.
				if (label == "Sp") { line.Children.Add(new Border { Width = w, Height = unit, Margin = new Thickness(0, 0, gap, 0) }); continue; }
				line.Children.Add(Keycap(label, button, w, unit, gap).Cap);
			}

			col.Children.Add(line);
		}

		return col;
	}

	private Tile Keycap(string label, int btn, double w, double h, double gap)
	{
		var t = new Tile { Label = label, Btn = btn };
		t.Txt = new TextBlock { Text = label, FontSize = Math.Max(8, h * (label.Length > 2 ? 0.27 : 0.40)), FontWeight = FontWeights.SemiBold, Foreground = Glyph, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
		t.Cap = new Border { Width = w, Height = h, CornerRadius = new CornerRadius(h * 0.20), Background = Dark, BorderBrush = Ui.B(T.Outline), BorderThickness = new Thickness(1), Margin = new Thickness(0, 0, gap, 0), Child = t.Txt };
		Tiles.Add(t);
		return t;
	}

	private Grid Mouse(double unit, double gap)
	{
		var g = new Grid { Width = unit * 1.9, Height = unit * 2.6, Margin = new Thickness(gap * 2, 0, 0, gap), VerticalAlignment = VerticalAlignment.Bottom };
		g.ColumnDefinitions.Add(new ColumnDefinition());
		g.ColumnDefinitions.Add(new ColumnDefinition());
		g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.1, GridUnitType.Star) });
		g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
		var body = new Border { CornerRadius = new CornerRadius(unit * 0.95), Background = Dark, BorderBrush = Ui.B(T.Outline), BorderThickness = new Thickness(1) };
		Grid.SetColumnSpan(body, 2); Grid.SetRowSpan(body, 2);
		g.Children.Add(body);
		foreach (var (label, btn, col) in new[] { ("L", 1, 0), ("R", 2, 1) })
		{
			var c = new Tile { Label = label, Btn = btn };
			c.Txt = new TextBlock { Text = label, FontSize = Math.Max(8, unit * 0.28), FontWeight = FontWeights.SemiBold, Foreground = Glyph, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
			// only the outer top corner is rounded, following the body. Outer margins are 2 and
			// inner margins 1.
			c.Cap = new Border { CornerRadius = col == 0 ? new CornerRadius(unit * 0.9, 0, 0, 0) : new CornerRadius(0, unit * 0.9, 0, 0), Background = Dark, Margin = new Thickness(col == 0 ? 2 : 1, 2, col == 0 ? 1 : 2, 1), Child = c.Txt, BorderBrush = Ui.B(T.Outline), BorderThickness = new Thickness(1) };
			Grid.SetColumn(c.Cap, col);
			g.Children.Add(c.Cap);
			Tiles.Add(c);
		}
		// this TextBlock is never put in the tree, but it must not be null because Tick sets its
		// Foreground whenever the cap changes.
		var mid = new Tile { Label = "", Btn = 4, Txt = new TextBlock() };
		mid.Cap = new Border { Width = unit * 0.22, Height = unit * 0.55, CornerRadius = new CornerRadius(unit * 0.11), Background = Mute, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
		Grid.SetColumnSpan(mid.Cap, 2);
		g.Children.Add(mid.Cap);
		Tiles.Add(mid);

		Radius = unit * 0.42;
		var tray = new Canvas { Width = Radius * 2, Height = Radius * 2, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
		tray.Children.Add(new Ellipse { Width = Radius * 2, Height = Radius * 2, Stroke = Mute, StrokeThickness = 1 });
		Stick = new Line { X1 = Radius, Y1 = Radius, X2 = Radius, Y2 = Radius, Stroke = Accent, StrokeThickness = 2, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round };
		tray.Children.Add(Stick);
		Dot = new Ellipse { Width = 4, Height = 4, Fill = Accent };
		Canvas.SetLeft(Dot, Radius - 2); Canvas.SetTop(Dot, Radius - 2);
		tray.Children.Add(Dot);
		Grid.SetRow(tray, 1); Grid.SetColumnSpan(tray, 2);
		g.Children.Add(tray);
		// with no baseline, the first Move after a rebuild only records the cursor instead of
		// taking a jump from the old position.
		Prev = null;
		return g;
	}

	/// <summary>move the little stick to follow the cursor, damped so it does not twitch.</summary>
	private void Move()
	{
		if (Stick is null) return;
		var p = Rendara.Core.Native.Cursor();
		if (Prev is not null)
		{
			double dx = p[0] - Prev[0], dy = p[1] - Prev[1];
			// exponential smoothing, 60% old and 40% new. A steady 10 px per tick gives 4, 6.4,
			// 7.84 and closes in on 10, so one jerky sample barely moves the stick.
			Vx = Vx * 0.6 + dx * 0.4;
			Vy = Vy * 0.6 + dy * 0.4;
		}
		Prev = p;
		double mag = Math.Sqrt(Vx * Vx + Vy * Vy), ex = Radius, ey = Radius;
		// under 0.6 px per tick the stick rests in the centre.
		if (mag > 0.6)
		{
			// reach grows linearly with speed, up to full at 12 px per tick, and stops at Radius -
			// 2 so the 4 px dot stays inside the ring. For example, unit 40 gives Radius 16.8, and
			// a speed of 6 gives 0.5 * 14.8 = 7.4 px off centre.
			double reach = Math.Min(1, mag / 12) * (Radius - 2);
			ex = Radius + Vx / mag * reach;
			ey = Radius + Vy / mag * reach;
		}
		// moves under 0.3 px are skipped, so the canvas is not touched on every idle tick.
		if (Math.Abs(Stick.X2 - ex) > 0.3 || Math.Abs(Stick.Y2 - ey) > 0.3)
		{
			Stick.X2 = ex; Stick.Y2 = ey;
			Canvas.SetLeft(Dot, ex - 2); Canvas.SetTop(Dot, ey - 2);
		}
	}

	private void Save()
	{
		if (Hwnd == IntPtr.Zero) return;
		GetWindowRect(Hwnd, out var r);
		App.Set.Keys.X = r.L; App.Set.Keys.Y = r.T; App.Set.Save();
	}

	protected override void Position()
	{
		// while dragging, a rebuild must not snap the window back to the saved spot.
		if (Hwnd == IntPtr.Zero || Dragging) return;
		var S = App.Set.Keys;
		PhysSize(out int w, out int h);
		// -1 in both means no saved spot. One set coordinate is enough to use the saved pair.
		if (S.X != -1 || S.Y != -1)
		{
			// the saved spot, placed through win32 directly
			Rendara.Core.Native.Place(Hwnd, (int)S.X, (int)S.Y, w, h);
		}
		else
		{
			// default spot: bottom left of the chosen screen
			var wa = OverlayManager.Screen(S.Monitor).WorkingArea;
			int pad = (int)(24 * Scale);
			Rendara.Core.Native.Place(Hwnd, wa.Left + pad, wa.Bottom - h - pad, w, h);
		}
	}

	/// <summary>the small layouts. each row is a list of (label, virtual key) pairs.</summary>
	private static readonly object[][] GamepadRows =
	{
		new object[] { "Q", 81, "W", 87, "E", 69 },
		new object[] { "A", 65, "S", 83, "D", 68 },
		new object[] { "SHIFT", 160, "SPACE", 32 },
	};

	private static readonly object[][] CompactRows =
	{
		new object[] { "ESC", 27, "1", 49, "2", 50, "3", 51, "4", 52, "5", 53 },
		new object[] { "TAB", 9, "Q", 81, "W", 87, "E", 69, "R", 82, "T", 84 },
		new object[] { "CAP", 20, "A", 65, "S", 83, "D", 68, "F", 70, "G", 71 },
		new object[] { "SHIFT", 16, "Z", 90, "X", 88, "C", 67, "V", 86, "B", 66 },
		new object[] { "CTRL", 17, "ALT", 18, "SPACE", 32 },
	};

	private static readonly object[][] NumpadRows =
	{
		new object[] { "ESC", 27, "1", 49, "2", 50, "3", 51, "4", 52, "5", 53, "6", 54, "7", 55 },
		new object[] { "TAB", 9, "Q", 81, "W", 87, "E", 69, "R", 82, "T", 84, "Y", 89, "U", 85 },
		new object[] { "CAP", 20, "A", 65, "S", 83, "D", 68, "F", 70, "G", 71, "H", 72, "J", 74 },
		new object[] { "SHIFT", 16, "Z", 90, "X", 88, "C", 67, "V", 86, "B", 66, "N", 78, "M", 77 },
		new object[] { "CTRL", 17, "Win", 91, "ALT", 18, "SPACE", 32 },
	};

	/// <summary>the function row of the full keyboard (Sp tokens are gaps).</summary>
	private static readonly string[] FnRow =
	{
		"Esc|27|1 Sp|0|1 F1|112|1 F2|113|1 F3|114|1 F4|115|1 Sp|0|0.5 F5|116|1 F6|117|1 F7|118|1 F8|119|1 Sp|0|0.5 F9|120|1 F10|121|1 F11|122|1 F12|123|1",
	};

	/// <summary>the main block of the full keyboard: the number row, QWERTY, ASDF, ZXCV, then the bottom row.</summary>
	private static readonly string[] MainRows =
	{
		"`|192|1 1|49|1 2|50|1 3|51|1 4|52|1 5|53|1 6|54|1 7|55|1 8|56|1 9|57|1 0|48|1 -|189|1 =|187|1 Back|8|2",
		"Tab|9|1.5 Q|81|1 W|87|1 E|69|1 R|82|1 T|84|1 Y|89|1 U|85|1 I|73|1 O|79|1 P|80|1 [|219|1 ]|221|1 \\|220|1.5",
		"Caps|20|1.75 A|65|1 S|83|1 D|68|1 F|70|1 G|71|1 H|72|1 J|74|1 K|75|1 L|76|1 ;|186|1 '|222|1 Enter|13|2.25",
		"Shift|160|2.25 Z|90|1 X|88|1 C|67|1 V|86|1 B|66|1 N|78|1 M|77|1 ,|188|1 .|190|1 /|191|1 Shift|161|2.75",
		"Ctrl|162|1.25 Win|0|1.25 Alt|164|1.25 Space|32|6.25 Alt|165|1.25 Fn|0|1.25 Menu|93|1.25 Ctrl|163|1.25",
	};

	/// <summary>the arrow cluster on its own.</summary>
	private static readonly string[] ArrowRows =
	{
		"Sp|0|1 Up|38|1 Sp|0|1",
		"Left|37|1 Down|40|1 Right|39|1",
	};

	/// <summary>the navigation cluster with the arrows under it.</summary>
	private static readonly string[] NavRows =
	{
		"PrtSc|44|1 ScrLk|145|1 Pause|19|1",
		"Ins|45|1 Home|36|1 PgUp|33|1",
		"Del|46|1 End|35|1 PgDn|34|1",
		"Sp|0|1 Up|38|1 Sp|0|1",
		"Left|37|1 Down|40|1 Right|39|1",
	};

	/// <summary>the numpad, ending in Enter.</summary>
	private static readonly string[] KpadRows =
	{
		"NumLk|144|1 /|111|1 *|106|1 -|109|1",
		"7|103|1 8|104|1 9|105|1 +|107|1",
		"4|100|1 5|101|1 6|102|1 +|107|1",
		"1|97|1 2|98|1 3|99|1 Ent|13|1",
		"0|96|2 .|110|1 Ent|13|1",
	};

	/// <summary>drag to move while unlocked, then keep the new spot.</summary>
	private void Drag()
	{
		if (App.Set.Keys.Locked) return;
		Dragging = true;
		// DragMove returns when the button is released. It throws if the left button is not down;
		// that is ignored, and the spot is still saved.
		try { DragMove(); } catch { }
		Dragging = false;
		Save();
	}
}
