/*
 * Shows a full-window overlay for the media session that App.Med reports: cover art over a
 * backdrop made from the same art, title and artist, a seek bar, transport buttons and, when
 * available, time-synced lyrics highlighted line by line and word by word. Only one view exists at
 * a time, held in the static current field; Open builds and shows it, and Close unhooks the
 * handlers and fades it out before the root is removed. While the view is open, Refresh runs on
 * every rendered frame and polls App.Med.Latest. Track text, art and a lyrics fetch are redone
 * only when the media object, art version or track key changes. Progress and lyric highlighting
 * are compared against cached indexes so the visual tree is touched only on real changes.
 */
using System;
using System.Collections.Generic;

using Rendara;
using Rendara.Core;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Rendara.Pages;

public sealed class NowPlayingView {
  /// <summary>
  /// Open returns early while this is set, and Close clears it only when it still refers to the
  /// closing instance.
  /// </summary>
  static NowPlayingView current;

  public static void Open() {
    if (current != null) {
      return;
    }

    current = new NowPlayingView();
    current.Show();
  }

  public static void CloseIfOpen() {
    // Unhooks frame and key handlers and starts the fade-out; does nothing when no view is open.
    current?.Close();
  }


  readonly Grid root;
  readonly Border backdrop;
  readonly Border artBorder;
  readonly TextBlock titleText, artistText, sourceText;
  readonly Grid seekBar;
  readonly Border seekFill;
  readonly Ellipse seekThumb;
  readonly TextBlock elapsedText, durationText;
  readonly Button playPauseButton;
  readonly TranslateTransform lyricsOffset = new TranslateTransform();
  readonly Grid lyricsViewport;
  readonly StackPanel lyricsPanel;
  readonly TextBlock lyricsMessage;
  /// <summary>
  /// Holds one entry per synced line in the order of lyrics.Lines, so the index from IndexAt
  /// addresses both lists; for plain lyrics it stays empty, which makes SyncLyrics return early.
  /// </summary>
  readonly List<LyricRow> lyricRows = [];

  /// <summary>
  /// Compared with media.Key in ShowTrack; a different key clears the lyrics and starts a new
  /// fetch.
  /// </summary>
  string trackKey = aba.ahi.a();
  LyricsResult lyrics;
  /// <summary>
  /// Starts at -1 so art is decoded for the first track whose ArtVersion differs from it.
  /// </summary>
  int artVersion = -1;
  /// <summary>
  /// Resetting lineIndex and wordIndex to int.MinValue marks that nothing has been applied yet, so
  /// the next SyncLyrics comparison reruns the highlighting.
  /// </summary>
  int lineIndex = int.MinValue;
  int wordIndex = int.MinValue;
  /// <summary>
  /// The last requested offset rather than the animated current value, so quick wheel ticks add up
  /// even while a scroll animation is still running.
  /// </summary>
  double scrollTarget;
  /// <summary>
  /// Raised by a line change, a resize, a wheel scroll or a lyric click, and consumed in SyncLyrics
  /// once the manual-scroll hold has passed.
  /// </summary>
  bool recenter;
  /// <summary>
  /// The first recenter after lyrics load jumps at once; later ones animate over 520 ms.
  /// </summary>
  bool scrolledOnce;
  bool dragging;
  /// <summary>
  /// The whole second last written to elapsedText, so the label is rebuilt at most once per second;
  /// -1 forces a rewrite after ShowTrack.
  /// </summary>
  int shownSecond = -1;
  /// <summary>
  /// Lyrics are looked up this far ahead of the reported position, so at 12.85 s the lookup uses
  /// 13.05 s and a line lights up just before it is sung.
  /// </summary>
  static readonly TimeSpan lyricLead = TimeSpan.FromMilliseconds(200);
  /// <summary>
  /// Compared by reference in Refresh, so ShowTrack runs only when App.Med.Latest returns a
  /// different object.
  /// </summary>
  MediaInfo shownMedia;
  /// <summary>
  /// MinValue means no manual scroll has happened, so the 4-second hold in SyncLyrics has already
  /// expired.
  /// </summary>
  DateTime lastManualScroll = DateTime.MinValue;

  NowPlayingView() {
    // Opacity starts at 0 so Show can fade the overlay in.
    root = new Grid {
      Background = Ui.B(aba.ahi.db()), ClipToBounds = true, Opacity = 0
    };
    Panel.SetZIndex(root, 900);
    Grid.SetRow(root, 2);

    backdrop = new Border { Opacity = .6 };
    // The backdrop art is decoded only 12 px wide in ShowTrack and then stretched across the whole
    // overlay.
    RenderOptions.SetBitmapScalingMode(backdrop, BitmapScalingMode.LowQuality);
    root.Children.Add(backdrop);
    // The gradient runs at 90 degrees, top to bottom, from alpha 150 to 235, so the overlay
    // darkens toward the bottom.
    root.Children.Add(new Border {
      Background = new LinearGradientBrush(Color.FromArgb(150, 8, 7, 12),
                                  Color.FromArgb(235, 8, 7, 12), 90)
    });

    Grid layout = new() { Margin = new Thickness(56, 40, 56, 36) };
    // Track info takes a star column capped at 440 px, a fixed 56 px gap follows, and lyrics get
    // 1.4 stars.
    layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MaxWidth = 440 });
    layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(56) });
    layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.4, GridUnitType.Star) });
    root.Children.Add(layout);

    artBorder = new Border {
      CornerRadius = new CornerRadius(18), Background = Ui.B(aba.ahi.dC()),
      BorderBrush = Ui.B(aba.ahi.dc()), BorderThickness = new Thickness(1)
    };
    // Art is laid out at a fixed 380 px and the Viewbox scales it down to fit.
    Viewbox art = new() { Stretch = Stretch.Uniform, MaxWidth = 380, MaxHeight = 380 };
    art.Child = new Grid { Width = 380, Height = 380, Children = { artBorder } };

    sourceText = Ui.Text(aba.ahi.a(), 12, aba.ahi.dD(), true, true);
    sourceText.Margin = new Thickness(0, 26, 0, 0);
    titleText = new TextBlock {
      FontFamily = Ui.Res<FontFamily>(aba.ahi.DO()),
      FontSize = 28, FontWeight = FontWeights.Bold, Foreground = Brushes.White,
      TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(0, 4, 0, 0)
    };
    artistText = Ui.Text(aba.ahi.a(), 15, aba.ahi.dd(), false, false);
    artistText.Margin = new Thickness(0, 4, 0, 0);

    seekFill = new Border { Height = 5, CornerRadius = new CornerRadius(2.5), Background = Brushes.White, HorizontalAlignment = HorizontalAlignment.Left };
    seekThumb = new Ellipse {
      Width = 14, Height = 14, Fill = Brushes.White,
      HorizontalAlignment = HorizontalAlignment.Left, Opacity = 0,
      IsHitTestVisible = false
    };
    // The transparent background makes the full 20 px height respond to the mouse, not only the 5
    // px track.
    seekBar = new Grid { Height = 20, Background = Brushes.Transparent, Cursor = Cursors.Hand, Margin = new Thickness(0, 24, 0, 0) };
    // Children are added track, fill, thumb, so each is drawn above the one before.
    seekBar.Children.Add(new Border { Height = 5, CornerRadius = new CornerRadius(2.5), Background = Ui.B(aba.ahi.dE()) });
    seekBar.Children.Add(seekFill);
    seekBar.Children.Add(seekThumb);
    seekBar.MouseEnter += OnSeekEnter;
    seekBar.MouseLeave += OnSeekLeave;
    seekBar.MouseLeftButtonDown += OnSeekDown;
    seekBar.MouseMove += OnSeekMove;
    seekBar.MouseLeftButtonUp += OnSeekUp;

    elapsedText = Ui.Text(aba.ahi.de(), 12, aba.ahi.dF(), false, true);
    durationText = Ui.Text(aba.ahi.de(), 12, aba.ahi.dF(), false, true);
    Grid times = Ui.Add(Ui.Cols(aba.ahi.Bf(), aba.ahi.BF()), elapsedText, Ui.At(durationText, 1, 0));
    times.Margin = new Thickness(0, 4, 0, 0);

    Button prev = MakeButton(aba.ahi.df(), 20, 52, () => App.Med.Command(aba.ahi.UB()));
    playPauseButton = MakeButton(aba.ahi.Bt(), 24, 68, () => App.Med.Command(aba.ahi.dj()));
    playPauseButton.Background = Brushes.White;
    playPauseButton.Foreground = Ui.B(aba.ahi.dG());
    playPauseButton.Margin = new Thickness(22, 0, 22, 0);
    Button next = MakeButton(aba.ahi.dg(), 20, 52, () => App.Med.Command(aba.ahi.Ub()));
    StackPanel transport = Ui.HStack(prev, playPauseButton, next);
    transport.HorizontalAlignment = HorizontalAlignment.Center;
    transport.Margin = new Thickness(0, 18, 0, 0);

    StackPanel trackInfo = Ui.Stack(art, sourceText, titleText, artistText, seekBar, times, transport);
    trackInfo.Width = 400;
    // DownOnly shrinks the 400 px column on small windows but never enlarges it.
    Viewbox infoBox = new() {
      Child = trackInfo, Stretch = Stretch.Uniform, StretchDirection = StretchDirection.DownOnly,
      VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left
    };
    layout.Children.Add(infoBox);

    // The panel sits in a Canvas, which does not limit its height, so it can be taller than the
    // viewport; moving it with lyricsOffset scrolls it and the viewport clips it.
    lyricsPanel = new StackPanel { RenderTransform = lyricsOffset };
    lyricsMessage = new TextBlock {
      FontFamily = Ui.Res<FontFamily>(aba.ahi.DO()),
      FontSize = 22, FontWeight = FontWeights.SemiBold, Foreground = Ui.B(aba.ahi.dH()), TextWrapping = TextWrapping.Wrap,
      VerticalAlignment = VerticalAlignment.Center};
    Canvas holder = new();
    holder.Children.Add(lyricsPanel);
    lyricsViewport = new Grid { ClipToBounds = true, Background = Brushes.Transparent };
    lyricsViewport.Children.Add(holder);
    lyricsViewport.SizeChanged += OnLyricsResized;
    lyricsViewport.MouseWheel += OnLyricsWheel;
    Grid lyricsArea = new();
    lyricsArea.Children.Add(lyricsViewport);
    // The message lies over the viewport; ShowMessage makes exactly one of them visible.
    lyricsArea.Children.Add(lyricsMessage);
    Grid.SetColumn(lyricsArea, 2);
    layout.Children.Add(lyricsArea);

    // The close button calls Close directly, the same path that Escape takes.
    Button close = MakeButton(aba.ahi.dh(), 14, 40, Close);
    close.Background = Ui.B(aba.ahi.dI());
    close.HorizontalAlignment = HorizontalAlignment.Right;
    close.VerticalAlignment = VerticalAlignment.Top;
    close.Margin = new Thickness(0, 18, 22, 0);
    close.ToolTip = aba.ahi.di();
    root.Children.Add(close);

    // Swallow clicks so the panes underneath don't get them.
    root.MouseDown += (_, e) => e.Handled = true;
  }

  /// <summary>
  /// Runs once per rendered frame between Show and Close.
  /// </summary>
  void OnRendering(object sender, EventArgs e) {
    Refresh();
  }

  static Button MakeButton(string content, double fontSize, double size, Action onClick) {
    Button button = new() {
      Style = Ui.St(aba.ahi.dJ()), Content = content, FontSize = fontSize,
      Width = size, Height = size, Foreground = Brushes.White
    };
    button.Click += (_, _) => onClick();
    return button;
  }

  /// <summary>
  /// Adds root to the grid that holds pageHost. Refresh is called once before the frame hook is
  /// attached, so the first visible frame already has content.
  /// </summary>
  void Show() {
    (App.Win.pageHost.Parent as Grid)?.Children.Add(root);
    App.Win.PreviewKeyDown += OnKeyDown;
    root.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, TimeSpan.FromMilliseconds(220)));

    Refresh();
    CompositionTarget.Rendering += OnRendering;
  }

  /// <summary>
  /// The frame handler is removed first so Refresh stops; root itself leaves the tree only in
  /// OnFadedOut, after the 160 ms fade.
  /// </summary>
  void Close() {
    CompositionTarget.Rendering -= OnRendering;
    App.Win.PreviewKeyDown -= OnKeyDown;
    DoubleAnimation fade = new(0, TimeSpan.FromMilliseconds(160));
    fade.Completed += OnFadedOut;
    root.BeginAnimation(UIElement.OpacityProperty, fade);
    if (current == this) {
      current = null;
    }
  }

  /// <summary>
  /// PreviewKeyDown on the window sees keys before the focused control; Space is skipped while a
  /// TextBox has focus so typing still works.
  /// </summary>
  void OnKeyDown(object sender, KeyEventArgs e) {
    if (e.Key == Key.Escape) {
      Close();
      e.Handled = true;
    } else if (e.Key == Key.Space && System.Windows.Input.Keyboard.FocusedElement is not System.Windows.Controls.TextBox) {
      App.Med.Command(aba.ahi.dj());
      e.Handled = true;
    }
  }

  /// <summary>
  /// Total hours or minutes are truncated, so 3725 s takes the hours branch as 1, 2 and 5, and
  /// 59:59.9 shows 59 minutes and 59 seconds.
  /// </summary>
  static string FormatTime(TimeSpan time) {
    return time.TotalHours >= 1
      ? ((int)time.TotalHours).ToString(System.Globalization.CultureInfo.InvariantCulture) + aba.ahi.dK() + time.Minutes.ToString(aba.ahi.dk()) + aba.ahi.dK() + time.Seconds.ToString(aba.ahi.dk())
      : ((int)time.TotalMinutes).ToString(System.Globalization.CultureInfo.InvariantCulture) + aba.ahi.dK() + time.Seconds.ToString(aba.ahi.dk());
  }

  /// <summary>
  /// The thumb margin is the fill width minus 7, half the 14 px thumb, floored at 0. On a 300 px
  /// bar at 0.5, the fill is 150 and the margin 143. The label is written here only while dragging;
  /// otherwise Refresh owns it.
  /// </summary>
  void ShowProgress(double portion, MediaInfo media) {
    portion = Math.Clamp(portion, 0, 1);
    double width = seekBar.ActualWidth;
    seekFill.Width = width * portion;
    seekThumb.Margin = new Thickness(Math.Max(0, width * portion - 7), 0, 0, 0);
    if (dragging) {
      elapsedText.Text = FormatTime(TimeSpan.FromTicks((long)(media.Duration.Ticks * portion)));
    }
  }


  /// <summary>
  /// The track check comes first, so ShowTrack can reset state before progress and lyrics use it.
  /// </summary>
  void Refresh() {
    MediaInfo media = App.Med.Latest;
    // A null media object or an empty title counts as nothing playing.
    bool active = media != null && !string.IsNullOrEmpty(media.Title);

    if (media != shownMedia) {
      shownMedia = media;
      ShowTrack(media, active);
    }
    if (!active) {
      return;
    }

    TimeSpan now = media.Now;
    // Progress is skipped while dragging, so playback does not overwrite the drag preview, and
    // when the duration is zero, which avoids dividing by it.
    if (!dragging && media.Duration > TimeSpan.Zero) {
      int sec = (int)now.TotalSeconds;
      if (sec != shownSecond) {
        shownSecond = sec;
        elapsedText.Text = FormatTime(now);
      }
      double portion = Math.Clamp(now.TotalMilliseconds / media.Duration.TotalMilliseconds, 0, 1);
      // Fill width starts as NaN, and it is then updated only when it would move by at least 1 px.
      // On a 300 px bar with 200 s duration, 100.2 s gives 150.3 against 150, so nothing changes.
      if (double.IsNaN(seekFill.Width) || Math.Abs((seekBar.ActualWidth * portion) - seekFill.Width) >= 1) {
        ShowProgress(portion, media);
      }
    }
    SyncLyrics(now);
  }

  /// <summary>
  /// Runs for every new media object, such as a play/pause update, not only a new song. Art and
  /// lyrics work is gated separately on ArtVersion and Key.
  /// </summary>
  void ShowTrack(MediaInfo media, bool active) {
    shownSecond = -1;
    if (!active) {
      titleText.Text = aba.ahi.dL();
      artistText.Text = aba.ahi.dl();
      sourceText.Text = aba.ahi.dM();
      seekFill.Width = 0;
      elapsedText.Text = durationText.Text = aba.ahi.de();
      ShowMessage(aba.ahi.a());
      return;
    }

    titleText.Text = media.Title;
    artistText.Text = media.Artist;
    sourceText.Text = (aba.ahi.dm() + media.App).ToUpperInvariant();
    playPauseButton.Content = media.Playing ? aba.ahi.dN() : aba.ahi.Bt();
    if (media.Duration > TimeSpan.Zero) {
      durationText.Text = FormatTime(media.Duration);
    }

    if (media.ArtVersion != artVersion) {
      artVersion = media.ArtVersion;
      // Cover art is decoded at full size and the backdrop at 12 px. Missing or undecodable art
      // restores the default cover brush and leaves the backdrop null.
      ImageBrush cover = LoadArt(media.Art, 0);
      artBorder.Background = cover ?? (Brush)Ui.B(aba.ahi.dC());
      backdrop.Background = LoadArt(media.Art, 12);
    }

    if (media.Key != trackKey) {
      trackKey = media.Key;
      lyrics = null;
      lineIndex = int.MinValue;
      wordIndex = int.MinValue;
      lyricRows.Clear();
      lyricsPanel.Children.Clear();
      ShowMessage(aba.ahi.dn());
      // The captured key lets the continuation, marshalled to the UI dispatcher, drop results for
      // a song that is no longer shown. A faulted or cancelled fetch passes a fresh LyricsResult
      // instead.
      string requestedKey = media.Key;
      _ = Rendara.Core.Lyrics.Get(media.Title, media.Artist, media.Album, media.Duration)
        .ContinueWith(task => Application.Current?.Dispatcher.BeginInvoke(() => {
          if (trackKey == requestedKey) {
            ShowLyrics(task.IsCompletedSuccessfully ? task.Result : new LyricsResult());
          }
        }));
    }
  }


  /// <summary>
  /// Returns null for null or empty input or any decode exception; a decodeWidth of 0 keeps the
  /// native size. OnLoad reads the stream during EndInit, and Freeze makes the image unchangeable
  /// afterwards.
  /// </summary>
  static ImageBrush LoadArt(byte[] bytes, int decodeWidth) {
    if (bytes == null || bytes.Length == 0) {
      return null;
    }
    try {
      BitmapImage image = new();
      image.BeginInit();
      if (decodeWidth > 0) {
        image.DecodePixelWidth = decodeWidth;
      }
      image.StreamSource = new MemoryStream(bytes);
      image.CacheOption = BitmapCacheOption.OnLoad;
      image.EndInit();
      image.Freeze();
      return new ImageBrush(image) { Stretch = Stretch.UniformToFill };
    } catch {
      return null;
    }
  }


  void ShowMessage(string message) {
    lyricsMessage.Text = message;
    lyricsMessage.Visibility = string.IsNullOrEmpty(message) ? Visibility.Collapsed : Visibility.Visible;
    lyricsViewport.Visibility = string.IsNullOrEmpty(message) ? Visibility.Visible : Visibility.Collapsed;
  }

  /// <summary>
  /// Resets highlight state, the hold timer and the offset before building. Instrumental is checked
  /// before Found. In synced mode each line gets a row and each word a Run; lines without words get
  /// placeholder text and no runs.
  /// </summary>
  void ShowLyrics(LyricsResult result) {
    lyrics = result;
    lyricRows.Clear();
    lyricsPanel.Children.Clear();
    lineIndex = int.MinValue;
    wordIndex = int.MinValue;
    scrolledOnce = false;
    recenter = true;
    lastManualScroll = DateTime.MinValue;
    ScrollTo(0, 0);

    if (result.Instrumental) {
      ShowMessage(aba.ahi.dO());
      return;
    }
    if (!result.Found) {
      ShowMessage(aba.ahi.@do());
      return;
    }
    ShowMessage(aba.ahi.a());

    if (result.Synced) {
      foreach (LyricLine line in result.Lines) {
        LyricRow item = new() { Brush = new SolidColorBrush(UpcomingColor) };
        item.Text = MakeLyricText(item.Brush);
        if (line.Words.Count == 0) {
          item.Text.Text = aba.ahi.dP();
        }
        foreach (LyricWord w in line.Words) {
          Run run = new(w.Text);
          item.Runs.Add(run);
          item.Text.Inlines.Add(run);
        }
        TimeSpan to = line.At;
        item.Text.Cursor = Cursors.Hand;
        // Clicking a line seeks to its start. Clearing lastManualScroll ends any wheel hold, so
        // the view recenters on the next frame.
        item.Text.MouseLeftButtonUp += (_, _) => {
          if (App.Med.Latest.CanSeek) {
            App.Med.Seek(to);
            lastManualScroll = DateTime.MinValue;
            recenter = true;
          }
        };
        lyricRows.Add(item);
        lyricsPanel.Children.Add(item.Text);
      }
    } else {
      // Plain lyrics are split on '\n' and trimmed, which also removes a trailing '\r'. No rows
      // are created, so these lines are never highlighted.
      foreach (string s in result.Plain.Split('\n')) {
        TextBlock tb = MakeLyricText(Ui.B(aba.ahi.dp()));
        tb.Text = s.Trim();
        lyricsPanel.Children.Add(tb);
      }
    }
  }


  static TextBlock MakeLyricText(Brush foreground) {
    return new TextBlock {
      FontFamily = Ui.Res<FontFamily>(aba.ahi.DO()),
      FontSize = 28, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap,
      Foreground = foreground, Margin = new Thickness(0, 0, 0, 18), LineHeight = 36
    };
  }

  /// <summary>
  /// The running animation must be removed before Y is assigned, because an active animation
  /// overrides the local value.
  /// </summary>
  void ScrollTo(double offset, int milliseconds) {
    scrollTarget = offset;
    if (milliseconds <= 0 || !App.Animations) {
      lyricsOffset.BeginAnimation(TranslateTransform.YProperty, null);
      lyricsOffset.Y = offset;
      return;
    }
    lyricsOffset.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(offset, TimeSpan.FromMilliseconds(milliseconds)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
  }

  /// <summary>
  /// Synced lyrics stop with the top at 32% of the height and the end at 50%; plain lyrics stop at
  /// 0 and 40 px above the bottom. Math.Min keeps bottom at or below top for short panels. At
  /// height 600, synced, with a 2000 px panel, the range is -1700 to 192.
  /// </summary>
  double ClampScroll(double offset) {
    double height = lyricsViewport.ActualHeight;
    bool synced = lyrics != null && lyrics.Synced;
    double top = synced ? height * .32 : 0;
    double bottom = Math.Min(top, (synced ? height * .5 : height - 40) - lyricsPanel.ActualHeight);
    return Math.Clamp(offset, bottom, top);
  }

  /// <summary>
  /// Alpha falls from current 255 to sung 208, upcoming 112 and past 72.
  /// </summary>
  static readonly Color CurrentColor = Colors.White;
  static readonly Color SungColor = Color.FromArgb(208, 255, 255, 255);
  static readonly Color UpcomingColor = Color.FromArgb(112, 255, 255, 255);
  static readonly Color PastColor = Color.FromArgb(72, 255, 255, 255);

  /// <summary>
  /// Uses the same rule as ScrollTo: the animation is cleared before a direct assignment can take
  /// effect.
  /// </summary>
  static void FadeTo(SolidColorBrush brush, Color color, int milliseconds) {
    if (!App.Animations) {
      brush.BeginAnimation(SolidColorBrush.ColorProperty, null);
      brush.Color = color;
    } else {
      brush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation(color, TimeSpan.FromMilliseconds(milliseconds)));
    }
  }


  /// <summary>
  /// Returns until the panel has been laid out, since TranslatePoint positions are not usable
  /// before that.
  /// </summary>
  void SyncLyrics(TimeSpan position) {
    if (lyrics == null || !lyrics.Synced || lyricRows.Count == 0 || lyricsPanel.ActualHeight <= 0) {
      return;
    }

    TimeSpan at = position + lyricLead;
    int line = lyrics.IndexAt(at);

    if (line != lineIndex) {
      lineIndex = line;
      wordIndex = int.MinValue;
      recenter = true;
      HighlightLine(line);
    }

    // Within 4 s of a wheel scroll, recentering waits and recenter stays set. The target puts the
    // line top at 32% of the viewport: at 600 px with the line at 900, the offset is 192 - 900 =
    // -708.
    if (recenter && (DateTime.UtcNow - lastManualScroll).TotalSeconds > 4) {
      recenter = false;
      double offset = lyricsViewport.ActualHeight * .32;
      if (line >= 0) {
        offset -= lyricRows[line].Text.TranslatePoint(new Point(), lyricsPanel).Y;
      }
      ScrollTo(offset, scrolledOnce ? 520 : 0);
      scrolledOnce = true;
    }

    if (line >= 0) {
      int word = lyrics.Lines[line].WordAt(at);
      if (word != wordIndex) {
        wordIndex = word;
        HighlightWord(lyricRows[line], word);
      }
    }
  }

  /// <summary>
  /// Row states are 0 for upcoming, 1 for current and 2 for past, and only rows whose state changes
  /// are touched. A row leaving state 1 loses its per-word brushes and is snapped to SungColor
  /// before fading to past, or to upcoming after a backward seek.
  /// </summary>
  void HighlightLine(int current) {
    for (int i = 0; i < lyricRows.Count; i++) {
      LyricRow item = lyricRows[i];
      int s = i == current ? 1 : i < current ? 2 : 0;
      if (s != item.State) {
        if (item.State == 1) {
          foreach (Run r in item.Runs) {
            r.ClearValue(TextElement.ForegroundProperty);
          }
          item.WordBrushes = null;
          item.WordStates = null;
          item.Brush.BeginAnimation(SolidColorBrush.ColorProperty, null);
          item.Brush.Color = SungColor;
        }
        item.State = s;
        if (s != 1) {
          FadeTo(item.Brush, s == 2 ? PastColor : UpcomingColor, 400);
        } else if (item.Runs.Count == 0) {
          FadeTo(item.Brush, CurrentColor, 250);
        } else {
          // Word brushes start at UpcomingColor and override the row brush; HighlightWord then
          // advances them.
          item.WordBrushes = new SolidColorBrush[item.Runs.Count];
          item.WordStates = new int[item.Runs.Count];
          for (int j = 0; j < item.Runs.Count; j++) {
            item.WordBrushes[j] = new SolidColorBrush(UpcomingColor);
            item.Runs[j].Foreground = item.WordBrushes[j];
          }
        }
      }
    }
  }

  /// <summary>
  /// Words before current fade to sung over 280 ms, the current word to white over 130 ms, and
  /// later words back to upcoming. For current = 2, words 0 and 1 become sung and word 2 white; a
  /// negative current changes nothing.
  /// </summary>
  static void HighlightWord(LyricRow row, int current) {
    if (row.WordBrushes == null) {
      return;
    }
    for (int i = 0; i < row.WordBrushes.Length; i++) {
      int s = i == current ? 1 : i < current ? 2 : 0;
      if (s != row.WordStates[i]) {
        row.WordStates[i] = s;
        FadeTo(row.WordBrushes[i], s == 2 ? SungColor : s == 1 ? CurrentColor : UpcomingColor, s == 1 ? 130 : 280);
      }
    }
  }

  /// <summary>
  /// Per-line state; WordBrushes and WordStates exist only while the row is current and has words.
  /// </summary>
  sealed class LyricRow {
    public TextBlock Text;
    public List<Run> Runs = [];
    public SolidColorBrush Brush;
    public SolidColorBrush[] WordBrushes;
    public int[] WordStates;
    public int State;
  }

  void OnSeekEnter(object sender, MouseEventArgs e) {
    seekThumb.Opacity = 1;
  }

  void OnSeekLeave(object sender, MouseEventArgs e) {
    if (!dragging) { seekThumb.Opacity = 0; }
  }

  /// <summary>
  /// Capturing the mouse keeps move and up events arriving outside the bar. Math.Max(1, ...) avoids
  /// dividing by zero before layout.
  /// </summary>
  void OnSeekDown(object sender, MouseButtonEventArgs e) {
    if (!App.Med.Latest.CanSeek) { return; }
    dragging = true;
    seekBar.CaptureMouse();
    ShowProgress(e.GetPosition(seekBar).X / Math.Max(1, seekBar.ActualWidth), App.Med.Latest);
  }

  void OnSeekMove(object sender, MouseEventArgs e) { if (dragging) { ShowProgress(e.GetPosition(seekBar).X / Math.Max(1, seekBar.ActualWidth), App.Med.Latest); } }

  /// <summary>
  /// Seeks to the released portion of the duration. lineIndex is reset so the next frame
  /// rehighlights and recenters.
  /// </summary>
  void OnSeekUp(object sender, MouseButtonEventArgs e) {
    if (dragging) {
      dragging = false;
      seekBar.ReleaseMouseCapture();
      seekThumb.Opacity = 0;
      MediaInfo media = App.Med.Latest;
      double portion = Math.Clamp(e.GetPosition(seekBar).X / Math.Max(1, seekBar.ActualWidth), 0, 1);
      App.Med.Seek(TimeSpan.FromTicks((long)(media.Duration.Ticks * portion)));
      lineIndex = int.MinValue;
    }
  }

  /// <summary>
  /// A panel inside a Canvas gets no width from its parent, so it is set here for wrapping.
  /// Rewrapping moves rows, so a recenter is requested.
  /// </summary>
  void OnLyricsResized(object sender, SizeChangedEventArgs e) { lyricsPanel.Width = Math.Max(0, lyricsViewport.ActualWidth - 12); recenter = true; }

  /// <summary>
  /// Each tick adds Delta × 0.9 to the target, 108 px for a 120 notch, clamps it and animates over
  /// 180 ms, then starts the 4-second hold before auto-centering resumes.
  /// </summary>
  void OnLyricsWheel(object sender, MouseWheelEventArgs e) { lastManualScroll = DateTime.UtcNow; recenter = true; ScrollTo(ClampScroll(scrollTarget + e.Delta * .9), 180); e.Handled = true; }
  /// <summary>
  /// Runs when the fade-out finishes, removing root from the same grid that Show added it to.
  /// </summary>
  void OnFadedOut(object sender, EventArgs e) => (App.Win.pageHost.Parent as Grid)?.Children.Remove(root);
}
