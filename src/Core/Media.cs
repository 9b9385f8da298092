/*
 * Tracks the system's current media session through the Windows media transport controls and
 * publishes each reading as a fresh MediaInfo in Latest, then raises Changed. A background poll
 * loop and the manager and session events all call Poke, which uses a one-slot semaphore so only
 * one Worker reads at a time; requests arriving meanwhile set a dirty flag that triggers one more
 * read. Command and Seek publish an optimistic guess at once, send the request to the player, then
 * Poke so a real read replaces the guess. Start must be called before anything is read.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Media.Control;

namespace Rendara.Core;

public sealed class Media
{
	// fires when info changes
	public event Action? Changed;

	/// <summary>
	/// Readers always get a complete snapshot, because writers build a new MediaInfo or a Clone and
	/// only then swap the reference.
	/// </summary>
	public volatile MediaInfo Latest = new();

	private Windows.Media.Control.GlobalSystemMediaTransportControlsSessionManager? _manager;
	private GlobalSystemMediaTransportControlsSession? _session;
	/// <summary>
	/// Title/artist key of the track whose art sits in _art; a different key drops the cached art.
	/// </summary>
	private string _key = aba.ahi.a();
	private byte[]? _art;
	/// <summary>
	/// Bumped both when the track changes and when art bytes load, so a listener compares
	/// ArtVersion instead of bytes: a new track goes 4→5 with no art, then its thumbnail makes it
	/// 6.
	/// </summary>
	private int _artVersion;
	private volatile bool _stop;
	private string _lastError = aba.ahi.a();
	private readonly SemaphoreSlim _gate = new(1, 1);
	/// <summary>
	/// 1 means a refresh was requested while a worker held the gate.
	/// </summary>
	private int _dirty;
	public void Start()
	{
		new Thread(Watch) { IsBackground = true, Name = aba.ahi.Lw() }.Start();
	}

	public void Stop()
	{
		// Watch exits after its current sleep and Poke ignores later events; only session handlers
		// are detached here, not the manager's.
		_stop = true;
		Unsubscribe();
	}

	private void Watch()
	{
		while (!_stop)
		{
			Poke();
			// Events give fast updates; this poll catches anything missed and rebuilds the manager
			// after a failure.
			Thread.Sleep(1500);
		}
	}

	// something changed, refresh
	private void Poke()
	{
		if (_stop)
			return;
		// Wait(0) never blocks: if a worker is running, the request is folded into it through
		// _dirty instead of queuing.
		if (!_gate.Wait(0))
		{
			Interlocked.Exchange(ref _dirty, 1);
			return;
		}
		_ = Task.Run(Worker);
	}

	private async Task Worker()
	{
		try
		{
			do
			{
				// Cleared before reading so any Poke during Grab sets it again; several pokes
				// during one read cause exactly one extra pass.
				Interlocked.Exchange(ref _dirty, 0);
				await Grab().ConfigureAwait(false);
			} while (Interlocked.Exchange(ref _dirty, 0) == 1);
		}
		finally
		{
			_gate.Release();
		}
	}

	private async Task Grab()
	{
		try
		{
			for (; ; )
			{
				try
				{
					await Read().ConfigureAwait(false);
					break;
				}
				catch (COMException ex) when (ex.HResult == unchecked((int)0x8001010E))
				{
					// manager belongs to another thread, rebuild it and retry once
					Unsubscribe();
					try { if (_manager != null) _manager.CurrentSessionChanged -= OnSessionChanged; } catch { /* manager may already be gone */ }
					_manager = null;
					// Read requests a fresh manager because _manager is null; if this attempt
					// throws too, the outer catch handles it.
					await Read().ConfigureAwait(false);
					break;
				}
			}
			// Forgetting the last error means the same error is logged again if it comes back
			// after a success.
			_lastError = aba.ahi.a();
		}
		catch (Exception ex)
		{
			Unsubscribe();
			try { if (_manager != null) _manager.CurrentSessionChanged -= OnSessionChanged; } catch { /* manager may already be gone */ }
			_manager = null;
			// Shows nothing playing after a failure; the next poll starts again from a new
			// manager.
			Publish(new MediaInfo());
			var why = Log.Describe(ex);
			// A failure repeating on every poll is logged once, until its description changes.
			if (why != _lastError)
			{
				_lastError = why;
				Log.Write(aba.ahi.yQ() + why);
			}
		}
	}

	private async Task Read()
	{
		if (_manager == null)
		{
			// Requested lazily and reused; setting _manager to null anywhere forces this path on
			// the next read.
			_manager = await GlobalSystemMediaTransportControlsSessionManager.RequestAsync();
			_manager.CurrentSessionChanged += OnSessionChanged;
		}

		var session = _manager.GetCurrentSession();
		// Runs before the null check so losing the session also detaches the old session's
		// handlers.
		ResubscribeIfNeeded(session);

		if (session == null)
		{
			Publish(new MediaInfo());
			return;
		}

		var props = await session.TryGetMediaPropertiesAsync();
		if (props == null)
		{
			Publish(new MediaInfo());
			return;
		}

		var playback = session.GetPlaybackInfo();
		var timeline = session.GetTimelineProperties();

		var m = new MediaInfo
		{
			Title = props.Title ?? aba.ahi.a(),
			Artist = props.Artist ?? aba.ahi.a(),
			Album = props.AlbumTitle ?? aba.ahi.a(),
			Playing = playback is { PlaybackStatus: GlobalSystemMediaTransportControlsSessionPlaybackStatus.Playing },
			CanSeek = playback?.Controls?.IsPlaybackPositionEnabled == true
		};

		if (timeline != null)
		{
			// Both are made relative to StartTime: a timeline from 10s to 250s at position 70s
			// gives Duration 240s and Position 60s.
			m.Duration = timeline.EndTime - timeline.StartTime;
			m.Position = timeline.Position - timeline.StartTime;
			var at = timeline.LastUpdatedTime;
			var now = DateTimeOffset.UtcNow;
			// A timestamp before 2000 or in the future is replaced by now, so Now never adds huge
			// or negative drift.
			m.PositionAt = at.Year < 2000 || at > now ? now : at;
		}

		var raw = session.SourceAppUserModelId ?? aba.ahi.a();
		// Otherwise the text before the first '!' or '.' is used, so "Foo.Bar!App" gives "Foo".
		m.App = raw.IndexOf(aba.ahi.ii(), StringComparison.OrdinalIgnoreCase) >= 0
			? aba.ahi.ii()
			: raw.Split('!', '.')[0];

		m.Key = m.Title + aba.ahi.LQ() + m.Artist;
		if (m.Key != _key)
		{
			_art = null;
			_artVersion++;
			_key = m.Key;
		}

		// cache art, only redo when track changes
		if (_art == null && props.Thumbnail != null)
		{
			// Failure or missing art leaves _art null, so the next read of the same track tries
			// the thumbnail again.
			try
			{
				using var stream = await props.Thumbnail.OpenReadAsync();
				using var net = stream.AsStreamForRead();
				using var ms = new MemoryStream();
				net.CopyTo(ms);
				if (ms.Length > 0)
				{
					_art = ms.ToArray();
					_artVersion++;
				}
			}
			catch
			{
				// art is optional
			}
		}

		m.Art = _art;
		m.ArtVersion = _artVersion;
		Publish(m);
	}

	private void Publish(MediaInfo m)
	{
		// Latest is set before Changed so handlers that read it see the new snapshot.
		Latest = m;
		try { Changed?.Invoke(); } catch { /* a bad listener never kills polling */ }
	}

	private void OnSessionChanged(
		Windows.Media.Control.GlobalSystemMediaTransportControlsSessionManager _,
		CurrentSessionChangedEventArgs __) => Poke();

	private void OnMediaProperties(GlobalSystemMediaTransportControlsSession _,
		Windows.Media.Control.MediaPropertiesChangedEventArgs __) => Poke();

	private void OnPlaybackInfo(GlobalSystemMediaTransportControlsSession _,
		Windows.Media.Control.PlaybackInfoChangedEventArgs __) => Poke();

	private void OnTimelineProperties(GlobalSystemMediaTransportControlsSession _,
		Windows.Media.Control.TimelinePropertiesChangedEventArgs __) => Poke();

	private void ResubscribeIfNeeded(GlobalSystemMediaTransportControlsSession? current)
	{
		// A new session object from the same app counts as unchanged, keeping the existing
		// handlers.
		if (ReferenceEquals(current, _session) ||
			current != null && _session != null &&
			current.SourceAppUserModelId == _session.SourceAppUserModelId)
			return;

		Unsubscribe();
		if (current != null)
		{
			current.MediaPropertiesChanged += OnMediaProperties;
			current.PlaybackInfoChanged += OnPlaybackInfo;
			current.TimelinePropertiesChanged += OnTimelineProperties;
			_session = current;
		}
	}

	private void Unsubscribe()
	{
		var old = _session;
		// Cleared first so _session is null even if detaching throws.
		_session = null;
		if (old == null)
			return;
		try
		{
			old.MediaPropertiesChanged -= OnMediaProperties;
			old.PlaybackInfoChanged -= OnPlaybackInfo;
			old.TimelinePropertiesChanged -= OnTimelineProperties;
		}
		catch { /* session may already be gone */ }
	}

	public void Command(string what)
	{
		_ = Task.Run(async () =>
		{
			try
			{
				// Uses the manager from the last read; with none yet, or after an error dropped
				// it, the request is ignored.
				var session = _manager?.GetCurrentSession();
				if (session == null)
					return;

				// hit the player fast, then confirm later
				var quick = Latest;
				// The guess freezes position at Now and flips Playing, so a progress bar stops or
				// resumes immediately.
				if (what == aba.ahi.dj() && !string.IsNullOrEmpty(quick.Title))
				{
					var guess = Clone(quick);
					guess.Position = quick.Now;
					guess.PositionAt = DateTimeOffset.UtcNow;
					guess.Playing = !quick.Playing;
					Publish(guess);
				}

				if (what == aba.ahi.dj()) await session.TryTogglePlayPauseAsync();
				else if (what == aba.ahi.Ub()) await session.TrySkipNextAsync();
				else if (what == aba.ahi.UB()) await session.TrySkipPreviousAsync();
				// The real read that follows overwrites the guess, restoring the actual state if
				// the player refused.
				Poke();
			}
			catch (Exception ex)
			{
				Log.Write(aba.ahi.aBi() + what + aba.ahi.Nj() + Log.Describe(ex));
			}
		});
	}

	public void Seek(TimeSpan to)
	{
		_ = Task.Run(async () =>
		{
			try
			{
				var session = _manager?.GetCurrentSession();
				if (session == null)
					return;

				// jump the bar now, player confirms later
				var guess = Clone(Latest);
				guess.Position = to;
				guess.PositionAt = DateTimeOffset.UtcNow;
				Publish(guess);

				// to is relative to StartTime, as Read stores it; StartTime 10s and to 60s sends
				// 70s in ticks.
				await session.TryChangePlaybackPositionAsync((to + (session.GetTimelineProperties()?.StartTime ?? TimeSpan.Zero)).Ticks);
				Poke();
			}
			catch (Exception ex)
			{
				Log.Write(aba.ahi.aBJ() + Log.Describe(ex));
			}
		});
	}

	/// <summary>
	/// Art is the same array, not a copy of the bytes.
	/// </summary>
	private static MediaInfo Clone(MediaInfo m) => new()
	{
		Title = m.Title,
		Artist = m.Artist,
		Album = m.Album,
		App = m.App,
		Playing = m.Playing,
		Art = m.Art,
		ArtVersion = m.ArtVersion,
		Key = m.Key,
		Position = m.Position,
		PositionAt = m.PositionAt,
		Duration = m.Duration,
		CanSeek = m.CanSeek,
	};
}

public sealed class MediaInfo
{
	public string Title = aba.ahi.a();
	public string Artist = aba.ahi.a();
	public string Album = aba.ahi.a();
	public string App = aba.ahi.a();
	public bool Playing;
	public byte[]? Art;
	public int ArtVersion;
	// changes once per distinct track, not every poll
	public string Key = aba.ahi.a();
	// position snapshot used to extrapolate when playing
	public TimeSpan Position;
	public DateTimeOffset PositionAt = DateTimeOffset.UtcNow;
	public TimeSpan Duration;
	public bool CanSeek;

	// where playback is right now
	public TimeSpan Now
	{
		get
		{
			var p = Position;
			if (Playing)
			{
				// Playing with Position 30s and PositionAt 5s ago gives 35s; paused gives 30s.
				var drift = DateTimeOffset.UtcNow - PositionAt;
				if (drift > TimeSpan.Zero)
					p += drift;
			}
			// A zero Duration means no known length, so there is no upper clamp.
			if (Duration > TimeSpan.Zero && p > Duration)
				p = Duration;
			return p < TimeSpan.Zero ? TimeSpan.Zero : p;
		}
	}
}
