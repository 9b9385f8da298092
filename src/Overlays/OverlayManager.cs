namespace Rendara.Overlays;

using System.Windows.Forms;

/// <summary>open and close the overlay windows, and hide them while a game with anti-cheat is running, with a toast saying why. once the game closes, whatever was open comes back.</summary>
public static class OverlayManager
{
	private static PerfOverlay? Perf;
	private static CrosshairOverlay? Cross;
	private static KeyOverlay? Keys;
	private static bool Seeded;
	private static int Ticks;
	private static bool Safe;

	/// <summary>the name of the game the last safe mode hid the overlays for, empty until then.</summary>
	public static string SafeGame = "";

	/// <summary>true while the overlays are hidden because a game with anti-cheat is running.</summary>
	public static bool SafeMode => Safe;

	public static bool AnyOpen => Perf is not null || Cross is not null || Keys is not null;

	/// <summary>open what the settings ask for on the first tick, check the running games every sixth tick, and put the overlays back on top every fourth.</summary>
	public static void Tick()
	{
		// the settings open overlays only once; later on/off changes go through the Set methods.
		if (!Seeded)
		{
			Seeded = true;
			if (App.Set.Overlay.On) SetPerf(true);
			if (App.Set.Crosshair.On) SetCrosshair(true);
			if (App.Set.Keys.On) SetKeys(true);
		}

		Ticks++;
		// BlockList is skipped in safe mode, because every overlay is already hidden.
		if (Ticks % 6 == 0) { CheckAntiCheat(); if (!Safe) BlockList(); } // is the game there, and should the crosshair be off in it?
		// Top is skipped in safe mode so hidden windows are not raised.
		if (!Safe && Ticks % 4 == 0)
			foreach (var w in new OverlayWindow?[] { Perf, Cross, Keys }) w?.Top();
	}

	/// <summary>hide or bring back the open overlays as an anti-cheat game appears and goes.</summary>
	private static void CheckAntiCheat()
	{
		bool now = AntiCheatRunning();
		// act only on a change, so hiding and the toast happen once each time the game appears.
		if (now == Safe) return;
		Safe = now;
		if (now)
		{
			try { Perf?.Hide(); } catch { }
			try { Cross?.Hide(); } catch { }
			try { Keys?.Hide(); } catch { }
			// cleared so the first BlockList after safe mode ends decides afresh, and toasts again
			// if the crosshair must stay hidden.
			CrosshairHiddenFor = null;
			App.SuspendFps(true);
			App.Toast("Overlays hidden while " + SafeGame + " runs (anti-cheat)");
		}
		else
		{
			App.SuspendFps(false);
			try { Perf?.Show(); } catch { }
			try { Keys?.Show(); } catch { }
			try { Cross?.Show(); } catch { }
		}
	}

	/// <summary>is a game with anti-cheat running right now. sets SafeGame to its name.</summary>
	private static bool AntiCheatRunning()
	{
		var exes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		foreach (var p in System.Diagnostics.Process.GetProcesses())
		{
			// ProcessName can throw for a process that has exited in the meantime. Each Process is
			// disposed either way.
			try { exes.Add(p.ProcessName); } catch { }
			p.Dispose();
		}

		foreach (var g in Rendara.Core.GamePreset.All)
		{
			if (!Rendara.Core.AntiCheat.Guards(g)) continue;
			// the first guarded preset found running names the game.
			if (exes.Contains(g.Exe)) { SafeGame = g.Name; return true; }
		}

		return false;
	}

	public static void SetPerf(bool on)
	{
		// every UseFps(true) here is paired with UseFps(false) on close.
		if (on && Perf is null) { Perf = new PerfOverlay(); Perf.Show(); App.UseFps(true); }
		else if (!on && Perf is not null) { Perf.Close(); Perf = null; App.UseFps(false); }
	}

	/// <summary>the game that hid the crosshair right now, eg "Valorant". null while it is shown.</summary>
	public static string? CrosshairHiddenFor { get; private set; }

	/// <summary>hide the crosshair while a game picked in its off list, or a game with kernel anti-cheat, is running, and show it again afterwards.</summary>
	private static void BlockList()
	{
		if (Cross is null) { CrosshairHiddenFor = null; return; }
		var exes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		foreach (var p in System.Diagnostics.Process.GetProcesses())
		{
			try { exes.Add(p.ProcessName); } catch { }
			p.Dispose();
		}

		string? hideFor = null, anti = null;
		var picked = App.Set.Crosshair.OffIn;
		// the user's list is checked first. Its game wins and anti stays null, which picks the
		// list wording for the toast.
		if (picked is not null && picked.Count > 0)
			foreach (var g in Rendara.Core.GamePreset.All)
			{
				if (!picked.Contains(g.Name) || !exes.Contains(g.Exe)) continue;
				hideFor = g.Name; break;
			}

		if (hideFor is null)
			foreach (var g in Rendara.Core.GamePreset.All)
			{
				if (!g.Kernel || !exes.Contains(g.Exe)) continue;
				hideFor = g.Name; anti = g.AntiCheat; break;
			}

		// no change means no toast.
		if (hideFor == CrosshairHiddenFor) return;
		CrosshairHiddenFor = hideFor;
		if (hideFor is not null)
		{
			Cross.Hide();
			App.Toast(!string.IsNullOrEmpty(anti) ? "Crosshair hidden in " + hideFor + " (" + anti + " anti-cheat)" : "Crosshair hidden in " + hideFor + " (your list)");
		}
		else Cross.Show();
	}

	public static void SetCrosshair(bool on)
	{
		// turning the crosshair off also forgets the game that hid it.
		if (!on) CrosshairHiddenFor = null;
		if (on && Cross is null) { Cross = new CrosshairOverlay(); Cross.Show(); }
		else if (!on && Cross is not null) { Cross.Close(); Cross = null; }
	}

	public static void SetKeys(bool on)
	{
		if (on && Keys is null) { Keys = new KeyOverlay(); Keys.Show(); }
		else if (!on && Keys is not null) { Keys.Close(); Keys = null; }
	}

	/// <summary>rebuild every open overlay, after a settings change or a switch to another games profile.</summary>
	public static void Refresh()
	{
		Perf?.Apply();
		Cross?.Apply();
		Keys?.Apply();
	}

	public static void CloseAll()
	{
		SetPerf(false);
		SetCrosshair(false);
		SetKeys(false);
	}

	/// <summary>the screen at the index, or the primary one when the index is out of range.</summary>
	public static Screen Screen(int index)
	{
		var all = System.Windows.Forms.Screen.AllScreens;
		if (index < 0 || index >= all.Length) return System.Windows.Forms.Screen.PrimaryScreen!;
		return all[index];
	}
}
