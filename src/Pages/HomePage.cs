/*
 * Builds and refreshes a home dashboard page. It shows a greeting, a benchmark result strip, CPU,
 * GPU and memory ring gauges with trend labels, a readiness score, stat cards, game setup tiles, a
 * usage history chart, a now-playing card with timed lyrics, a list of system checks and
 * quick-action buttons. Build creates the controls once and keeps them in fields, which the
 * refresh methods fill in later; some of those methods return early on a null field and others
 * dereference it directly. A sample handler appends to three static 60-point histories under a
 * shared lock, and the trend labels and chart read them back. OnShow refreshes everything and
 * starts a poll timer that drives MediaTick; OnHide stops it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Rendara.Controls;
using Rendara.Core;

namespace Rendara.Pages;

public sealed class HomePage : KPage
{
	const int VolumeMuteKey=173;
	/// <summary>
	/// Holds the caption of the selected chart tab. DrawHw compares it against Lang.Gpu() and
	/// Lang.Memory() and falls back to CPU for anything else, so it must hold the same localized
	/// strings the tabs pass in.
	/// </summary>
	private string view=Lang.Cpu();
	private RingGauge? cpuRing,gpuRing,ramRing,scoreRing;
	private TextBlock? cpuText,gpuText,ramText,scoreDetails,chartTitle,chartSub;
	private SparkGraph? hwGraph;
	private Border? songArt;
	private TextBlock? noArt;
	private TextBlock? songTitle,songArtist,songApp;
	private Button? playPause;
	private StackPanel? checkBody;
	private TextBlock? checkSummary;
	/// <summary>
	/// Static, so the handler that feeds the shared static histories is attached only once per
	/// process, however many times Build runs.
	/// </summary>
	private static bool subscribed;
	/// <summary>
	/// Stamp of the last sample drawn; Tick skips gauge and chart work while the latest sample
	/// carries this same stamp.
	/// </summary>
	private long builtStamp;
	private WrapPanel? gameFlow;
	private FrameworkElement? gamesCard;
	private Button? gameFilter;
	private bool gamesOnly;
	private UniformGrid? statsGrid;
	private Border? tipLine;
	private Grid? track;
	private Border? fillBar;
	private Ellipse? scrubThumb;
	private TextBlock? tPos,tLen;
	private StackPanel? progBlock;
	/// <summary>
	/// While false, RenderChecks keeps only the first four rows and adds a "show all" button; the
	/// button sets it to true.
	/// </summary>
	private bool checksAll;
	/// <summary>
	/// Flipped on each mute button click to choose the glyph; nothing else in this class sets it.
	/// </summary>
	private bool muted;
	private Button? muteBtn;
	private StackPanel? lyricsBox;
	private Grid? lyricsCanvas;
	private TextBlock? lyrPrev,lyrCur,lyrNext;
	private TextBlock? lyrStatus;
	private ScrollViewer? lyricsScroll;
	private TextBlock? lyrPlain;
	private LyricsResult? cachedLyrics;
	/// <summary>
	/// True from mouse down to mouse up on the progress track. While it is set, MediaTick stops
	/// moving the bar and Scrub writes the dragged position into the time label.
	/// </summary>
	private bool dragging;
	/// <summary>
	/// One brush per word run in the current lyric line, so a word can be recoloured without
	/// rebuilding the inlines.
	/// </summary>
	private SolidColorBrush[]? wordBrushes;
	/// <summary>
	/// Parallel to wordBrushes: 0 not yet reached, 1 current word, 2 already passed. Only entries
	/// whose state changes get a new colour.
	/// </summary>
	private int[]? wordState;
	/// <summary>
	/// Maps a ring caption to its trend label; Ring fills it and Trend looks the label up by the
	/// same caption.
	/// </summary>
	private readonly Dictionary<string,TextBlock> trend=new();
	/// <summary>
	/// Drives MediaTick while the page is shown. It runs at 250 ms and drops to 60 ms during synced
	/// playback.
	/// </summary>
	private readonly DispatcherTimer poll=new(){Interval=TimeSpan.FromMilliseconds(250)};
	/// <summary>
	/// Starts at -1 so the first UpdateArt call decodes the art, unless the media also reports -1.
	/// </summary>
	private int artVersion=-1;
	/// <summary>
	/// Media key whose lyrics are loaded or being fetched. A change starts a new fetch, and results
	/// arriving for an older key are ignored.
	/// </summary>
	private string cachedLyricsKey=Keys.Empty;
	/// <summary>
	/// int.MinValue marks "nothing drawn yet", so the next synced pass redraws even when IndexAt
	/// returns -1.
	/// </summary>
	private int displayLine=int.MinValue;
	private int litWord=int.MinValue;

	public override string Key=>Keys.HomeKey;
	public override string Title=>Lang.Home();
	public override string Icon=>Lang.HomeIcon();

	public override void Build()
	{
		// Updated may be raised off the UI thread, so the handler only appends under histLock.
		// Negative GPU readings, which Tick treats as no value, are stored as 0 so averages and
		// the chart stay non-negative.
		if(!subscribed){subscribed=true;App.St.Updated+=s=>{lock(histLock){Add(cpuHist,s.Cpu);Add(gpuHist,Math.Max(0,s.Gpu));Add(ramHist,s.RamPct);}};}
		// Any exception or non-string value leaves os empty, and the subtitle then simply omits
		// the build text.
		string os=Keys.Empty;try{os=((Microsoft.Win32.Registry.GetValue(Keys.CurrentVersionKey,Keys.BuildSubkey,Keys.Empty)as string)??Keys.Empty).Trim();}catch{}

		Root.Children.Add(Ui.H1(Lang.Welcome()+Environment.UserName));
		Root.Children.Add(Ui.M(Ui.Muted((App.Win11Now()?Lang.MorningC():Lang.MorningT())+Lang.OnPc()+os+Lang.Period(),13.5),0,5,0,16));

		tipLine=new Border{CornerRadius=new CornerRadius(14),Padding=new Thickness(18,12,14,12),Margin=new Thickness(0,0,0,14),BorderThickness=new Thickness(1)};
		Root.Children.Add(tipLine);RenderTip();

		var cpuCard=Ring(Lang.Cpu(),out cpuRing,out cpuText);var gpuCard=Ring(Lang.Gpu(),out gpuRing,out gpuText);var ramCard=Ring(Lang.Memory(),out ramRing,out ramText);
		scoreRing=new RingGauge{Width=112,Height=112,Thickness=9,TextSize=28,Caption=Lang.Readiness(),Fill=Ui.Res<Brush>(Keys.AccentMintRes)};
		scoreDetails=Ui.M(Ui.Muted(Lang.Calculating(),12.5),0,4,0,14);
		var right=Ui.VC(Ui.M(Ui.Stack(Ui.H2(Lang.ReadinessTitle()),scoreDetails,Ui.Wrap(Ui.M(Ui.Btn(Lang.RunSuggested(),Keys.AccentBtn,()=>Actions.OptimizeNow()),0,0,8,6),Ui.M(Ui.Btn(Lang.GameBoostBtn(),Keys.SoftBtn,()=>Actions.GameBoost()),0,0,0,6))),20,0,0,0));
		var hero=Ui.Hero(Ui.Add(Ui.Cols(Keys.AutoW,Keys.StarW),scoreRing,Ui.At(right,1,0)));
		// The gauges get weight 1 each and the readiness hero gets 2.1, so the hero is slightly
		// over twice a gauge's width.
		Root.Children.Add(Ui.Weighted(14,new[]{1,1,1,2.1},new UIElement[]{cpuCard,gpuCard,ramCard,hero}));

		statsGrid=new UniformGrid{Columns=4};
		Root.Children.Add(Ui.M(statsGrid,-5,9,-5,-5));
		FillStats();
		// StatesChanged may fire off the UI thread; QueueStats posts FillStats to the dispatcher
		// instead of calling it directly.
		App.StatesChanged+=QueueStats;

		gameFlow=new WrapPanel{Margin=new Thickness(0,0,-8,-8)};
		// Each click flips the filter and rebuilds the tiles; RebuildGames also updates this
		// button's label.
		gameFilter=Ui.Btn(Lang.OurSetupOnly(),Keys.GhostBtn,()=>{gamesOnly=!gamesOnly;RebuildGames();});
		gameFilter.HorizontalAlignment=HorizontalAlignment.Left;gameFilter.Margin=new Thickness(0,10,0,0);
		gamesCard=Ui.M(Ui.Card(Ui.Stack(Ui.H2(Lang.AvailableSetups()),Ui.M(Ui.Muted(Lang.ClickToOpenInfo(),12.5),0,3,0,14),gameFlow,gameFilter),Lang.AvailableSetupsSub()),0,14,0,0);
		Root.Children.Add(gamesCard);RebuildGames();
		// Game setup changes are marshalled to the dispatcher because RebuildGames touches
		// controls.
		App.GameSetupsChanged+=()=>Application.Current?.Dispatcher.BeginInvoke(new Action(RebuildGames));

		chartTitle=Ui.H2(Lang.PerformanceCheck());
		chartSub=Ui.Muted(Lang.MeasuresCpu(),12);
		// The tabs call ShowView with the chosen caption, which updates view and redraws the
		// chart.
		var viewTabs=Ui.Tabs(new[]{Lang.Cpu(),Lang.Gpu(),Lang.Memory()},Lang.Cpu(),ShowView);
		var chartHead=Ui.Add(Ui.Cols(Keys.StarW,Keys.AutoW),Ui.Stack(chartTitle,chartSub),Ui.At(viewTabs,1,0));
		hwGraph=new SparkGraph{MinHeight=150,Margin=new Thickness(0,14,0,0)};
		var chartDock=new DockPanel{LastChildFill=true};
		DockPanel.SetDock(chartHead,Dock.Top);chartDock.Children.Add(chartHead);chartDock.Children.Add(hwGraph);
		var chartCard=Ui.Card(chartDock,Lang.PerformanceCheckSub());

		// now playing
		songArt=new Border{Width=72,Height=72,CornerRadius=new CornerRadius(12),Background=Ui.B(Keys.PurpleBgH)};
		noArt=Ui.Glyph(Keys.MusicFillG,26,Keys.MutedRes);songArt.Child=noArt;
		songApp=Ui.Muted(Lang.NoSource(),11);
		songTitle=Ui.Text(Lang.NothingPlaying(),15,null,true,false);songTitle.Margin=new Thickness(0,2,0,1);
		songArtist=Ui.Muted(Keys.Empty,12.5);songArtist.TextWrapping=TextWrapping.NoWrap;songArtist.TextTrimming=TextTrimming.CharacterEllipsis;
		var prevBtn=new Button{Style=Ui.St(Keys.TileBtn),Content=Lang.PrevGlyph()};
		prevBtn.Click+=(_,_)=>App.Med.Command(Keys.MediaPrev);
		playPause=new Button{Style=Ui.St(Keys.TileBtn),Content=Lang.PlayGlyph(),Background=Ui.Res<Brush>(Keys.AccentBrush),Foreground=Ui.B(Keys.AccentFgWhite),Width=44,Height=44,Margin=new Thickness(14,0,14,0)};
		playPause.Click+=(_,_)=>App.Med.Command(Keys.MediaPlayPause);
		var nextBtn=new Button{Style=Ui.St(Keys.TileBtn),Content=Lang.NextGlyph()};nextBtn.Click+=(_,_)=>App.Med.Command(Keys.TrackNext);
		muteBtn=new Button{Style=Ui.St(Keys.TileBtn),Content=Lang.VolumeGlyph(),ToolTip=Lang.MuteTooltip(),Margin=new Thickness(14,0,0,0)};
		muteBtn.Click+=ToggleMute;
		var controls=Ui.HStack(prevBtn,playPause,nextBtn,muteBtn);
		controls.HorizontalAlignment=HorizontalAlignment.Center;
		controls.Margin=new Thickness(0,8,0,0);
		var infoStack=Ui.Stack(songApp,songTitle,songArtist);infoStack.VerticalAlignment=VerticalAlignment.Center;
		infoStack.Margin=new Thickness(14,0,0,0);
		songArt.Cursor=System.Windows.Input.Cursors.Hand;songArt.ToolTip=Lang.OpenPlayer();songArt.MouseLeftButtonUp+=(_,_)=>NowPlayingView.Open();
		var expBtn=new Button{Style=Ui.St(Keys.TileBtn),Content=Lang.ExpandGlyph(),FontSize=13,Width=32,Height=32,ToolTip=Lang.OpenPlayer(),VerticalAlignment=VerticalAlignment.Top};
		expBtn.Click+=(_,_)=>NowPlayingView.Open();
		var mediaRow=Ui.Add(Ui.Cols(Keys.AutoW,Keys.StarW,Keys.AutoW),songArt,Ui.At(infoStack,1,0),Ui.At(expBtn,2,0));
		var mediaCard=Ui.Card(Ui.Stack(mediaRow,BuildProgress(),controls,BuildLyrics()),Lang.NowPlaying());
		// Media changes post MediaTick to the dispatcher; the poll timer also calls it, so the
		// position keeps advancing between change events.
		App.Med.Changed+=()=>Application.Current?.Dispatcher.BeginInvoke(new Action(MediaTick));
		poll.Tick+=(_,_)=>MediaTick();

		checkSummary=Ui.M(Ui.Muted(Lang.SpotFixes(),12.5),0,3,0,14);
		checkBody=new StackPanel();
		var tasks=Ui.Card(Ui.Stack(Ui.H2(Lang.CommonTasks()),checkSummary,checkBody),Lang.PerformanceCheckSub());
		// quick boosts
		var quickGrid=new UniformGrid{Columns=3};
		quickGrid.Children.Add(QuickCard(Keys.TargetG,Lang.GameBoostBtn(),Lang.ActionGameBoost(),()=>Actions.GameBoost()));
		quickGrid.Children.Add(QuickCard(Keys.MagicW,Lang.FreeMemory(),Lang.ActionFreeMemory(),()=>Actions.FreeRam()));
		quickGrid.Children.Add(QuickCard(Keys.BroomG,Lang.CleanUp(),Lang.ActionCleanUp(),()=>App.Win.Navigate(Keys.SystemPage)));
		quickGrid.Children.Add(QuickCard(Keys.HistoryG,Lang.RestorePoints(),Lang.ActionRestorePoints(),()=>Actions.RestorePoint()));
		quickGrid.Children.Add(QuickCard(Keys.UndoG,Lang.RevertAllChanges(),Lang.ActionRevertAll(),()=>Actions.RevertAll()));
		quickGrid.Margin=new Thickness(-5);
		var quickCard=Ui.Card(Ui.Stack(Ui.M(Ui.H2(Lang.QuickBoosts()),0,0,0,14),quickGrid),Lang.PerformanceCheckSub());
		Root.Children.Add(Ui.M(Ui.Weighted(14,new[]{2.0,1},new UIElement[]{tasks,mediaCard}),0,14,0,0));
		Root.Children.Add(Ui.M(Ui.Weighted(14,new[]{1.0,1},new UIElement[]{chartCard,quickCard}),0,14,0,0));
		// Score and checks refresh when tweak states change, and the checks also refresh when the
		// cache updates. Hardware data is requested only if it is not loaded yet, and the score is
		// filled now in case states are already loaded.
		App.StatesChanged+=()=>{FillScore();RenderChecks();};Cache.Updated+=RenderChecks;if(!Cache.HardwareLoaded)Cache.LoadHardware();FillScore();
	}

	static readonly object histLock=new();
	static readonly List<double> cpuHist=new(),gpuHist=new(),ramHist=new();
	static readonly Color runDim=Color.FromRgb(138,134,160);
	static readonly Color runLit=Color.FromRgb(216,212,232);

	/// <summary>
	/// Keeps a rolling window of the last 60 values: the 61st append removes index 0. Callers hold
	/// histLock.
	/// </summary>
	static void Add(List<double> hist,double value){hist.Add(value);if(hist.Count>60)hist.RemoveAt(0);}

	void QueueStats()=>Application.Current?.Dispatcher.BeginInvoke(new Action(FillStats));

	/// <summary>
	/// Recreates every game tile from GameIcons.Offered. The whole card is hidden when the list is
	/// empty, and the filter button shows only when GameIcons.Filtered is true.
	/// </summary>
	void RebuildGames()
	{
		if(gameFlow==null)return;
		gameFlow.Children.Clear();
		var games=GameIcons.Offered(gamesOnly);
		gamesCard!.Visibility=games.Count==0?Visibility.Collapsed:Visibility.Visible;
		gameFilter!.Visibility=GameIcons.Filtered?Visibility.Visible:Visibility.Collapsed;
		gameFilter.Content=gamesOnly?Lang.OurSetupOnly():Lang.ShowAllSetups();
		foreach(var g in games)
		{
			// A game counts as set up when its name is in App.Set.GameSetups. Such tiles show the
			// "set up" text in the ok colour and a reapply tooltip; the others show their
			// anti-cheat text.
			bool set=App.Set.GameSetups.Contains(g.Name);
			var name=Ui.Text(g.Name,13,null,true,false);
			var state=Ui.Muted(set?Lang.SetUp():g.AntiCheat,11);state.TextWrapping=TextWrapping.NoWrap;state.TextTrimming=TextTrimming.CharacterEllipsis;
			if(set)state.Foreground=Ui.B(Keys.OkBrush);
			var text=Ui.Stack(name,Ui.M(state,0,2,0,0));text.VerticalAlignment=VerticalAlignment.Center;text.Margin=new Thickness(11,0,0,0);
			var btn=new Button{Style=Ui.St(Keys.SoftBtn),Content=Ui.Add(Ui.Cols(Keys.AutoW,Keys.StarW),GameSetup.Tile(g,34,15),Ui.At(text,1,0)),HorizontalContentAlignment=HorizontalAlignment.Stretch,Padding=new Thickness(10,9,12,9),Width=204,Margin=new Thickness(0,0,8,8),ToolTip=set?Lang.ReapplyPrefix()+g.Name+Lang.ReapplySuffix():Lang.SetUpPrefix()+g.Name};
			btn.Click+=(_,_)=>GameSetup.Show(g);
			gameFlow.Children.Add(btn);
		}
	}

	/// <summary>
	/// Clears and rebuilds the four stat cards from current settings, so it can be called
	/// repeatedly without duplicating cards.
	/// </summary>
	void FillStats()
	{
		if(statsGrid==null)return;
		statsGrid.Children.Clear();
		int shown=App.Tweaks.Count(t=>t.Show);
		int active=App.Tweaks.Count(t=>t.Show&&t.Active);
		// Shows active/shown counts only over tweaks marked Show, and only once states are loaded;
		// before that it shows a dash.
		StatCard(Keys.TweaksG,App.StatesLoaded?active+Keys.Slash+shown:Keys.Dash,Lang.TweaksActive(),Keys.TweaksPage);
		StatCard(Keys.BroomG,Ui.Size(App.Set.TotalCleanedBytes),Lang.Cleaned(),Keys.SystemPage);
		// Values of 1024 MB or more switch to gigabytes. For example, 1536 MB becomes 1.5,
		// formatted with Keys.GbF plus the GB unit; 800 MB stays as 800 with the MB unit.
		StatCard(Keys.MagicW,App.Set.TotalRamFreedMB>=1024?(App.Set.TotalRamFreedMB/1024d).ToString(Keys.GbF)+Keys.GbUnit:App.Set.TotalRamFreedMB+Keys.MbUnit,Lang.RamFreed(),Keys.MemoryPage);
		// The singular label is used only for exactly one session.
		StatCard(Keys.GamepadG,App.Set.Sessions.Count.ToString(),App.Set.Sessions.Count==1?Lang.Session():Lang.Sessions(),Keys.GpuPage);
	}

	void StatCard(string glyph,string value,string label,string page)
	{
		var glyphBox=new Border{Width=38,Height=38,CornerRadius=new CornerRadius(11),Background=Ui.B(Keys.SoftFill2H),BorderBrush=Ui.B(Keys.SoftLineH),BorderThickness=new Thickness(1),Child=Ui.Glyph(glyph,15,Keys.AccentRes)};
		glyphBox.VerticalAlignment=VerticalAlignment.Center;
		// The hard cast assumes Ui.Glyph returns a TextBlock; QuickCard uses a pattern test for
		// the same step.
		var glyphText=(TextBlock)glyphBox.Child;glyphText.HorizontalAlignment=HorizontalAlignment.Center;glyphText.VerticalAlignment=VerticalAlignment.Center;
		var valueText=Ui.Text(value,18,null,true,false);valueText.FontFamily=Ui.Res<FontFamily>(Keys.NumFont);
		var text=Ui.Stack(valueText,Ui.Muted(label,11.5));text.VerticalAlignment=VerticalAlignment.Center;text.Margin=new Thickness(13,0,0,0);
		var card=Ui.Card(Ui.Add(Ui.Cols(Keys.AutoW,Keys.StarW),glyphBox,Ui.At(text,1,0)),Keys.StatCard);
		card.Margin=new Thickness(5);card.Cursor=System.Windows.Input.Cursors.Hand;
		card.MouseLeftButtonUp+=(_,_)=>App.Win.Navigate(page);
		statsGrid!.Children.Add(card);
	}

	/// <summary>
	/// Fills the strip at the top of the page. If there is a saved baseline benchmark and a later
	/// "after" run, it shows the FPS change; otherwise it shows baseline guidance. Either way it
	/// ends with a button to the benchmark page.
	/// </summary>
	void RenderTip()
	{
		if(tipLine==null)return;
		var before=App.Set.ProofBefore;
		// The after run must carry the after label and be dated later than the baseline; with no
		// baseline, nothing qualifies.
		var after=App.Set.Benchmarks.FirstOrDefault(b=>b.Label==Keys.AfterLabel&&before!=null&&b.Date>before.Date);
		tipLine.SetResourceReference(Border.BackgroundProperty,Keys.CardBgRes);
		var measure=Ui.Btn(after!=null?Lang.RunAgain():Lang.MeasureNow(),Keys.SmallBtn,()=>App.Win.Navigate(Keys.BenchPage));
		// The Avg > 0 guard keeps the percentage from dividing by zero.
		if(before!=null&&after!=null&&before.Avg>0)
		{
			// For example, a baseline of 80 FPS and an after run of 100 gives (100-80)/80*100 =
			// 25, shown as +25 with a green border. A result of exactly 0 also counts as up.
			double pct=(after.Avg-before.Avg)/before.Avg*100;bool up=pct>=0;
			tipLine.BorderBrush=Ui.B(up?Keys.OkLineH:Keys.BadLineH);
			var fps=Ui.Text(Math.Round(before.Avg)+Keys.Arrow+Math.Round(after.Avg)+Lang.FpsSuffix(),17,null,true,false);
			var delta=Ui.M(Ui.VC(Ui.Text((up?Keys.Plus:Keys.Empty)+Math.Round(pct)+Keys.RightAngle,14,up?Keys.OkBrush:Keys.DangerRes,true,false)),10,0,0,0);
			var lows=Ui.Muted(string.Concat(Lang.InApp(),after.App,Lang.LowsSep(),Math.Round(before.Low1).ToString(),Keys.Arrow,Math.Round(after.Low1).ToString()),12);
			tipLine.Child=Ui.Add(Ui.Cols(Keys.AutoW,Keys.StarW,Keys.AutoW),Ui.M(Ui.VC(Ui.Glyph(up?Keys.UpG:Keys.DownG,18,up?Keys.OkBrush:Keys.DangerRes)),0,0,14,0),Ui.At(Ui.Stack(Ui.HStack(fps,delta),lows),1,0),Ui.At(Ui.VC(measure),2,0));
			return;
		}
		// Fallback layout with a neutral border. The heading and body text depend only on whether
		// a baseline exists.
		tipLine.BorderBrush=Ui.B(Keys.LineH);
		var head=Ui.Text(before!=null?Lang.BaselineSaved():Lang.NoBaseline(),14,null,true,false);
		var body=Ui.Muted(before!=null?Lang.BaselineIn()+before.App+Lang.BaselineNext():Lang.NoBaselineBody(),12);
		tipLine.Child=Ui.Add(Ui.Cols(Keys.AutoW,Keys.StarW,Keys.AutoW),Ui.M(Ui.VC(Ui.Glyph(Keys.MagicW,18,Keys.AccentRes)),0,0,14,0),Ui.At(Ui.Stack(head,body),1,0),Ui.At(Ui.VC(measure),2,0));
	}

	/// <summary>
	/// Compares the mean of the newest five samples with the mean of the oldest five in the
	/// 60-sample window. For example, oldest five averaging 20 and newest five averaging 34.4 round
	/// to a difference of 14, shown as an upward trend of 14. A difference under 1 shows "steady"
	/// in the muted colour.
	/// </summary>
	void Trend(string key,List<double> hist)
	{
		if(!trend.TryGetValue(key,out var label))return;
		double recent,start;
		lock(histLock)
		{
			// Below ten samples there is no data yet. Ten is the smallest count where the first
			// five and last five do not overlap.
			if(hist.Count<10){label.Text=Keys.NoData;return;}
			recent=hist.Skip(Math.Max(0,hist.Count-5)).Average();
			start=hist.Take(Math.Min(5,hist.Count)).Average();
		}
		double diff=Math.Round(recent-start);
		string text=Math.Abs(diff)<1?Lang.Steady():(diff>0?Lang.TrendUp():Lang.TrendDown())+Math.Abs(diff)+Lang.SinceStart();
		// The label text and colour are assigned only when the text changes, which avoids
		// redundant updates on every sample.
		if(label.Text!=text){label.Text=text;label.Foreground=Ui.B(Math.Abs(diff)<1?Keys.MutedH:Keys.TextH);}
	}

	/// <summary>
	/// Builds one gauge card and returns the ring and detail text through out parameters, which
	/// Build stores in fields. The trend label is registered under the caption, so Tick must call
	/// Trend with the same Lang strings.
	/// </summary>
	Border Ring(string caption,out RingGauge ring,out TextBlock detail)
	{
		ring=new RingGauge{Width=112,Height=112,Thickness=9,TextSize=25,Text=Keys.Dash,Caption=caption};
		detail=Ui.Muted(Keys.NoData,12);detail.HorizontalAlignment=HorizontalAlignment.Center;detail.Margin=new Thickness(0,12,0,0);detail.TextAlignment=TextAlignment.Center;
		var trendText=Ui.Text(Keys.NoData,11,Keys.FaintRes,false,false);trendText.HorizontalAlignment=HorizontalAlignment.Center;trendText.Margin=new Thickness(0,3,0,0);
		trend[caption]=trendText;
		var stack=Ui.Stack(ring,detail,trendText);stack.HorizontalAlignment=HorizontalAlignment.Center;
		return Ui.Card(stack,Keys.RingCard);
	}

	/// <summary>
	/// Builds a quick-action button with a glyph, a title and a one-line subtitle trimmed with an
	/// ellipsis; a click runs the given action.
	/// </summary>
	Border QuickCard(string glyph,string title,string sub,Action click)
	{
		var glyphBox=new Border{Width=36,Height=36,CornerRadius=new CornerRadius(10),Background=Ui.B(Keys.SoftFillH),BorderBrush=Ui.B(Keys.SoftLineH),BorderThickness=new Thickness(1),Child=Ui.Glyph(glyph,15,Keys.AccentRes)};
		glyphBox.VerticalAlignment=VerticalAlignment.Center;
		if(glyphBox.Child is TextBlock glyphText){glyphText.HorizontalAlignment=HorizontalAlignment.Center;glyphText.VerticalAlignment=VerticalAlignment.Center;}
		var titleText=Ui.Text(title,13,null,true,false);
		var subText=Ui.Muted(sub,11);subText.TextWrapping=TextWrapping.NoWrap;subText.TextTrimming=TextTrimming.CharacterEllipsis;subText.Margin=new Thickness(0,2,0,0);
		var text=Ui.Stack(titleText,subText);text.VerticalAlignment=VerticalAlignment.Center;text.Margin=new Thickness(12,0,0,0);
		var row=Ui.Add(Ui.Cols(Keys.AutoW,Keys.StarW),glyphBox,Ui.At(text,1,0));
		var card=new Button{Content=row,Style=Ui.St(Keys.SoftBtn),HorizontalContentAlignment=HorizontalAlignment.Stretch,VerticalContentAlignment=VerticalAlignment.Center,Padding=new Thickness(12,12,12,12),Margin=new Thickness(5)};
		card.Click+=(_,_)=>click();
		return new Border{Child=card};
	}

	/// <summary>
	/// Loads health data, then refreshes score, checks, tip, stats, gauges and media before
	/// starting the poll, so the page is current as soon as it appears.
	/// </summary>
	public override void OnShow(){Cache.LoadHealth();FillScore();RenderChecks();RenderTip();FillStats();Tick();poll.Start();}
	public override void OnHide(){poll.Stop();}

	/// <summary>
	/// Prefers App.TickSnap over the monitor's latest sample. Gauges, trends and the chart update
	/// only when the sample's stamp differs from the last one drawn.
	/// </summary>
	public override void Tick()
	{
		var s=App.TickSnap??App.St.Latest;
		if(s!=null&&s.Stamp!=builtStamp)
		{
			builtStamp=s.Stamp;
			// The CPU detail always shows the process count, prefixed by the temperature unless
			// the temperature is NaN.
			cpuRing!.Animate(s.Cpu,Math.Round(s.Cpu)+Keys.RightAngle);cpuText!.Text=double.IsNaN(s.CpuTemp)?s.Procs+Lang.Procs():Math.Round(s.CpuTemp)+Keys.TempC+s.Procs+Lang.Procs();
			// Only the Animate call depends on Gpu >= 0; the GPU text is always reassigned. It
			// shows temperature and core clock when the temperature is above 0, otherwise the
			// vendor unless it is Auto, and otherwise no data.
			if(s.Gpu>=0)gpuRing!.Animate(s.Gpu,Math.Round(s.Gpu)+Keys.RightAngle);gpuText!.Text=s.GpuTemp>0?s.GpuTemp+Keys.TempC+s.GpuCoreMHz+Keys.Mhz:App.Vendor!=Keys.Auto?App.Vendor:Keys.NoData;
			ramRing!.Animate(s.RamPct,Math.Round(s.RamPct)+Keys.RightAngle);ramText!.Text=s.RamUsedGB.ToString(Keys.GbF)+Lang.RamOf()+s.RamTotalGB.ToString(Keys.GbNum)+Lang.RamInUp()+s.CachedGB.ToString(Keys.GbF)+Lang.OnComputer();
			// These captions must match the ones Ring registered in the trend map.
			Trend(Lang.Cpu(),cpuHist);Trend(Lang.Gpu(),gpuHist);Trend(Lang.Memory(),ramHist);DrawHw();
		}
		// Media is refreshed on every Tick, even when the hardware sample is unchanged.
		MediaTick();
	}

	// shows the thumb on hover and seeks on release
	UIElement BuildProgress()
	{
		// Scrub sets this bar's width in pixels; it starts at 0.
		fillBar=new Border{Height=4,CornerRadius=new CornerRadius(2),Background=Ui.Res<Brush>(Keys.ProgressRes),HorizontalAlignment=HorizontalAlignment.Left,Width=0};
		scrubThumb=new Ellipse{Width=12,Height=12,Fill=Ui.B(Keys.WhiteBrush),HorizontalAlignment=HorizontalAlignment.Left,Opacity=0,IsHitTestVisible=false};
		// The transparent background makes the whole 16-pixel strip take clicks, not just the
		// 4-pixel bar drawn inside it.
		track=new Grid{Height=16,Background=Brushes.Transparent,Cursor=System.Windows.Input.Cursors.Hand};
		track.Children.Add(new Border{Height=4,CornerRadius=new CornerRadius(2),Background=Ui.B(Keys.PanelBgRes)});
		track.Children.Add(fillBar);track.Children.Add(scrubThumb);
		// The thumb appears on hover only when the current media can seek.
		track.MouseEnter+=(_,_)=>scrubThumb!.Opacity=App.Med.Latest.CanSeek?1:0;
		track.MouseLeave+=(_,_)=>{if(!dragging)scrubThumb!.Opacity=0;};
		// Capturing the mouse keeps move and release events coming to the track after the pointer
		// leaves it. Dividing by Math.Max(1, width) avoids dividing by zero before layout has
		// sized the track.
		track.MouseLeftButtonDown+=(_,e)=>{if(App.Med.Latest.CanSeek){dragging=true;track!.CaptureMouse();Scrub(e.GetPosition(track).X/Math.Max(1,track.ActualWidth));}};
		track.MouseMove+=(_,e)=>{if(dragging)Scrub(e.GetPosition(track).X/Math.Max(1,track!.ActualWidth));};
		track.MouseLeftButtonUp+=(_,e)=>
		{
			if(!dragging)return;
			dragging=false;track!.ReleaseMouseCapture();
			var media=App.Med.Latest;
			// For example, releasing at 150 px on a 300 px track with a 4-minute duration gives
			// 0.5, which seeks to 2 minutes. The clamp maps releases outside the track to the
			// start or end.
			var frac=Math.Clamp(e.GetPosition(track).X/Math.Max(1,track.ActualWidth),0,1);
			App.Med.Seek(TimeSpan.FromTicks((long)(media.Duration.Ticks*frac)));
		};
		tPos=Ui.Muted(Keys.ZeroTime,11);tLen=Ui.Muted(Keys.ZeroTime,11);
		tPos.FontFamily=tLen.FontFamily=Ui.Res<FontFamily>(Keys.MonoFont);
		progBlock=Ui.Stack(track,Ui.Add(Ui.Cols(Keys.StarW,Keys.AutoW),tPos,Ui.At(tLen,1,0)));progBlock.Margin=new Thickness(0,14,0,0);
		// Stays collapsed until MediaTick sees a title and a positive duration.
		progBlock.Visibility=Visibility.Collapsed;
		return progBlock;
	}

	/// <summary>
	/// Moves the bar and thumb to a fraction of the track width. Changes under 1 px are skipped
	/// unless dragging, so regular polls do not reassign the width needlessly. The 6 px offset
	/// centres the 12 px thumb on the bar's end, never going below 0.
	/// </summary>
	void Scrub(double frac)
	{
		frac=Math.Clamp(frac,0,1);
		var w=Math.Round(track!.ActualWidth*frac);
		if(Math.Abs(fillBar!.Width-w)<1&&!dragging)return;
		fillBar.Width=w;scrubThumb!.Margin=new Thickness(Math.Max(0,w-6),0,0,0);
		var media=App.Med.Latest;
		// The time label follows the pointer only while dragging; otherwise MediaTick writes the
		// real position.
		if(dragging)tPos!.Text=Clock(TimeSpan.FromTicks((long)(media.Duration.Ticks*frac)));
	}

	/// <summary>
	/// Lays out the previous, current and next lyric lines, a status line and a scrollable
	/// plain-text view inside a clipped 96-pixel grid. UpdateLyrics and ShowLyricStatus switch
	/// between these modes.
	/// </summary>
	UIElement BuildLyrics()
	{
		lyrPrev=LyricBlock(12,Keys.FaintRes,false);
		lyrCur=LyricBlock(14,Keys.WhiteMedH,true);
		lyrNext=LyricBlock(12,Keys.FaintRes,false);
		lyrPrev.TextWrapping=lyrNext.TextWrapping=TextWrapping.NoWrap;
		lyrPrev.TextTrimming=lyrNext.TextTrimming=TextTrimming.CharacterEllipsis;
		// LyricBlock gives size 14 a line height of 18.9, so 38.8 allows about two lines before
		// word trimming applies.
		lyrCur.MaxHeight=38.8;lyrCur.TextTrimming=TextTrimming.WordEllipsis;
		lyrStatus=Ui.Muted(Keys.Empty,12);lyrStatus.HorizontalAlignment=HorizontalAlignment.Center;lyrStatus.TextAlignment=TextAlignment.Center;
		lyrPlain=Ui.Text(Keys.Empty,12.5,Keys.LyricsRes,false,true);lyrPlain.TextAlignment=TextAlignment.Center;
		lyricsScroll=new ScrollViewer{Content=lyrPlain,MaxHeight=84,VerticalScrollBarVisibility=ScrollBarVisibility.Auto};
		lyricsScroll.Visibility=Visibility.Collapsed;
		var stack=Ui.Stack(lyrPrev,lyrCur,lyrNext,lyrStatus,lyricsScroll);stack.VerticalAlignment=VerticalAlignment.Center;
		lyricsCanvas=new Grid{Height=96,ClipToBounds=true};lyricsCanvas.Children.Add(stack);
		lyricsBox=Ui.Stack(lyricsCanvas);
		// the whole lyrics block opens the full player view
		lyricsBox.Cursor=System.Windows.Input.Cursors.Hand;lyricsBox.ToolTip=Lang.OpenLyrics();
		lyricsBox.MouseLeftButtonUp+=(_,_)=>NowPlayingView.Open();
		lyricsBox.Background=Brushes.Transparent;lyricsBox.Margin=new Thickness(0,10,0,0);
		lyricsBox.Visibility=Visibility.Collapsed;
		return new Border{BorderBrush=Ui.B(Keys.FoilBrush),BorderThickness=new Thickness(0,1,0,0),Margin=new Thickness(0,12,0,0),Child=lyricsBox};
	}

	static TextBlock LyricBlock(double size,string fill,bool bold)
	{
		var t=Ui.Text(Keys.Empty,size,fill,bold,true);t.TextAlignment=TextAlignment.Center;
		t.HorizontalAlignment=HorizontalAlignment.Center;t.Margin=new Thickness(0,1.5,0,1.5);
		// Line height scales with font size at 1.35; size 12 gets 16.2.
		t.LineHeight=size*1.35;return t;
	}

	/// <summary>
	/// Durations of an hour or more show hours, padded minutes and padded seconds; shorter ones
	/// show total minutes and padded seconds. For example, 3903 s gives 1, 5 and 3, while 247 s
	/// gives 4 and 7. All parts are joined with Keys.TimeSep.
	/// </summary>
	static string Clock(TimeSpan t)=>t.TotalHours>=1?((int)t.TotalHours).ToString(CultureInfo.InvariantCulture)+Keys.TimeSep+t.Minutes.ToString(Keys.TimePad)+Keys.TimeSep+t.Seconds.ToString(Keys.TimePad):((int)t.TotalMinutes).ToString(CultureInfo.InvariantCulture)+Keys.TimeSep+t.Seconds.ToString(Keys.TimePad);

	/// <summary>
	/// Called from the poll timer, Tick, media change events and the lyrics fetch callback. It
	/// refreshes text, the play glyph, progress, art and lyrics. It returns early if Build has not
	/// run or no media info exists.
	/// </summary>
	void MediaTick()
	{
		if(songTitle==null)return;
		var media=App.Med.Latest;
		if(media==null)return;
		bool has=!string.IsNullOrEmpty(media.Title);
		if(!has){songTitle.Text=Lang.NothingPlaying();songArtist!.Text=Keys.Empty;songApp!.Text=Lang.NoSource();}
		else{songTitle.Text=media.Title;songArtist!.Text=media.Artist;songApp!.Text=media.App;}
		playPause!.Content=media.Playing?Lang.PauseGlyph():Lang.PlayGlyph();
		// Progress shows only for a titled item with a positive duration.
		progBlock!.Visibility=has&&media.Duration>TimeSpan.Zero?Visibility.Visible:Visibility.Collapsed;
		if(progBlock.Visibility==Visibility.Visible&&!dragging)
		{
			var now=media.Now;
			tPos!.Text=Clock(now);
			tLen!.Text=Clock(media.Duration);
			// For example, 90 s into a 180 s track gives Scrub 0.5; Math.Max guards against a zero
			// duration.
			Scrub(now.TotalMilliseconds/Math.Max(1,media.Duration.TotalMilliseconds));
		}
		UpdateArt(media);
		UpdateLyrics(media,has);
	}

	/// <summary>
	/// Decodes cover art only when ArtVersion changes, so repeated ticks reuse the current brush.
	/// </summary>
	void UpdateArt(MediaInfo media)
	{
		if(media.ArtVersion==artVersion)return;
		artVersion=media.ArtVersion;
		if(media.Art!=null&&media.Art.Length!=0)
		{
			try
			{
				var bmp=new BitmapImage();
				// OnLoad reads the whole stream during EndInit, and Freeze makes the bitmap
				// immutable before it goes into the brush.
				bmp.BeginInit();bmp.StreamSource=new MemoryStream(media.Art);bmp.CacheOption=BitmapCacheOption.OnLoad;bmp.EndInit();
				bmp.Freeze();
				songArt!.Background=new ImageBrush(bmp){Stretch=Stretch.UniformToFill};
				songArt.Child=null;
				Ui.FadeIn(songArt,0,250);
				return;
			}
			catch{}
		}
		// Reached with no art or a failed decode; either way the placeholder glyph and background
		// return.
		songArt!.Background=Ui.B(Keys.PurpleBgH);
		songArt.Child=noArt;
	}

	void UpdateLyrics(MediaInfo media,bool show)
	{
		// With nothing playing, the block hides and the cache is cleared so the same track fetches
		// again later; the poll drops back to 250 ms.
		if(!show){lyricsBox!.Visibility=Visibility.Collapsed;cachedLyricsKey=Keys.Empty;cachedLyrics=null;SetPollInterval(250);return;}
		lyricsBox!.Visibility=Visibility.Visible;
		// On a track change, state resets and "loading" shows while the fetch runs. The callback
		// is posted to the dispatcher and applies its result only if the key is still current. A
		// failed fetch becomes an empty LyricsResult, and MediaTick then renders it.
		if(media.Key!=cachedLyricsKey)
		{
			cachedLyricsKey=media.Key;cachedLyrics=null;displayLine=int.MinValue;
			ShowLyricStatus(Lang.LyricsLoading());
			var key=media.Key;
			Lyrics.Get(media.Title,media.Artist,media.Album,media.Duration).ContinueWith(t=>{Application.Current?.Dispatcher.BeginInvoke(new Action(()=>{if(cachedLyricsKey==key){cachedLyrics=t.IsCompletedSuccessfully?t.Result:new LyricsResult();displayLine=int.MinValue;MediaTick();}}));});
			return;
		}
		// Still loading, so the loading status stays as it is.
		if(cachedLyrics==null)return;
		if(cachedLyrics.Instrumental){ShowLyricStatus(Lang.Instrumental());return;}
		if(!cachedLyrics.Found){ShowLyricStatus(Lang.NoLyrics());return;}
		if(!cachedLyrics.Synced)
		{
			// The guard sets this up only once per track. ShowLyricStatus collapses the scroll
			// view, so it must run before the view is made visible again.
			if(lyricsScroll!.Visibility!=Visibility.Visible){ShowLyricStatus(Lang.UnsyncedLyrics());lyricsCanvas!.Height=96;lyrPlain!.Text=cachedLyrics.Plain;lyricsScroll.Visibility=Visibility.Visible;}
			return;
		}

		// The synced path hides the status line and plain-text view that earlier modes may have
		// shown.
		lyricsScroll!.Visibility=Visibility.Collapsed;lyrStatus!.Visibility=Visibility.Collapsed;lyricsCanvas!.Height=96;

		// fire slightly before so switched-in lyrics arrive as the word is sung, not after
		var now=media.Now+TimeSpan.FromMilliseconds(200);int line=cachedLyrics.IndexAt(now);
		// 60 ms while playing keeps word highlighting close to the audio; paused playback needs
		// only 250 ms.
		SetPollInterval(media.Playing?60:250);
		// The three lines are rebuilt only when the line index changes; resetting litWord forces
		// the word colouring below to run.
		if(line!=displayLine)
		{
			displayLine=line;litWord=int.MinValue;
			lyrPrev!.Visibility=lyrCur!.Visibility=lyrNext!.Visibility=Visibility.Visible;
			// The neighbouring lines are empty at the first and last lines.
			lyrPrev.Text=line>=1?cachedLyrics.Lines[line-1].Text:Keys.Empty;
			lyrNext.Text=line+1<cachedLyrics.Lines.Count?cachedLyrics.Lines[line+1].Text:Keys.Empty;
			lyrCur.Inlines.Clear();
			var words=line>=0?cachedLyrics.Lines[line].Words:null;
			// Before the first line (index below 0), or for a line without word timing, a music
			// note shows. A null wordBrushes then skips the word colouring.
			if(words==null||words.Count==0){wordBrushes=null;lyrCur.Text=Keys.MusicNote;}
			else
			{
				// Every run starts dim, which matches the zeroed state array.
				wordBrushes=new SolidColorBrush[words.Count];wordState=new int[words.Count];
				for(int j=0;j<words.Count;j++)
				{wordBrushes[j]=new SolidColorBrush(runDim);lyrCur.Inlines.Add(new Run(words[j].Text){Foreground=wordBrushes[j]});}
			}
			Ui.FadeIn(lyrCur,6,220);
		}
		if(line<0||wordBrushes==null)return;
		// Returns early while the same word is still current, so brushes change only at word
		// boundaries.
		int word=cachedLyrics.Lines[line].WordAt(now);if(word==litWord)return;litWord=word;
		// colours only
		for(int j=0;j<wordBrushes.Length;j++)
		{
			// For example, with word 2 in a five-word line the states become 2, 2, 1, 0, 0:
			// passed, passed, current, upcoming, upcoming.
			int s=j==word?1:j<word?2:0;
			if(s!=wordState![j])
			{
				wordState[j]=s;
				var c=s==2?runLit:s==1?Colors.White:runDim;
				// With animations on, the current word fades in over 130 ms and other changes over
				// 260 ms; otherwise the colour is set at once.
				if(App.Animations)wordBrushes[j].BeginAnimation(SolidColorBrush.ColorProperty,new ColorAnimation(c,TimeSpan.FromMilliseconds(s==1?130:260)));
				else wordBrushes[j].Color=c;
			}
		}
	}

	/// <summary>
	/// Assigns the interval only when it differs, since this runs on every lyrics pass.
	/// </summary>
	void SetPollInterval(double ms){if(poll.Interval.TotalMilliseconds!=ms)poll.Interval=TimeSpan.FromMilliseconds(ms);}

	/// <summary>
	/// Switches the lyrics area to a single message. It hides the three lines and the plain-text
	/// view, shrinks the canvas to 40 px and returns the poll to 250 ms.
	/// </summary>
	void ShowLyricStatus(string text)
	{
		SetPollInterval(250);
		lyrPrev!.Visibility=lyrCur!.Visibility=lyrNext!.Visibility=Visibility.Collapsed;
		lyricsScroll!.Visibility=Visibility.Collapsed;
		lyrStatus!.Visibility=Visibility.Visible;
		lyrStatus.Text=text;
		lyricsCanvas!.Height=40;
	}

	/// <summary>
	/// Picks the history for the selected tab and copies it under the lock, so the graph and the
	/// summary use one consistent snapshot. An empty history shows 0 for both the latest value and
	/// the average.
	/// </summary>
	void DrawHw()
	{
		var list=view==Lang.Gpu()?gpuHist:view==Lang.Memory()?ramHist:cpuHist;
		List<double> copy;lock(histLock)copy=list.ToList();hwGraph!.Set(copy);
		chartSub!.Text=Lang.RightNow()+(copy.Count>0?Math.Round(copy[^1]):0)+Lang.Avg()+(copy.Count>0?Math.Round(copy.Average()):0)+Lang.AvgSuffix();
	}

	/// <summary>
	/// Does nothing until states are loaded. The detail text prefers missing recommended tweaks,
	/// then missing optional ones, then "all applied".
	/// </summary>
	void FillScore()
	{
		if(App.StatesLoaded)
		{
			int score=App.Score;
			scoreRing!.Animate(score,score.ToString());
			scoreDetails!.Text=App.MissingRec>0?App.MissingRec+Lang.RecommendedMissing():App.MissingAll>0?Lang.OptionalPrefix()+App.MissingAll+Lang.OptionalSuffix():Lang.AllApplied();
		}
	}

	/// <summary>
	/// Rebuilds the notice list and counts pending items. Each rule that applies adds a row and
	/// usually increments pending. Rules draw on tweak states, the latest sample, cached hardware
	/// and health JSON, the catalog and display modes.
	/// </summary>
	void RenderChecks()
	{
		if(checkBody==null)return;checkBody.Children.Clear();int pending=0;var s=App.St.Latest;Func<string,Tweak?> tweak=id=>App.Tweaks.FirstOrDefault(t=>t.Id==id);
		if(App.StatesLoaded)
		{
			// The power plan suggestion is skipped on laptops.
			var plan=tweak(Keys.UltimateId);if(plan!=null&&!plan.Active&&!App.IsLaptop){pending++;RenderCheck(Keys.Tip,Lang.UltimatePowerBody(),Lang.RunIt(),()=>App.SetTweaks(new[]{Keys.UltimateId},true));}
			var dvr=tweak(Keys.DvrId);if(dvr!=null&&!dvr.Active){pending++;RenderCheck(Keys.Tip,Lang.BackgroundRecordingBody(),Lang.RunIt(),()=>App.SetTweaks(new[]{Keys.DvrId},true));}
			// The memory list tweak is suggested only when it is marked recommended.
			var mem=tweak(Keys.MemoryListsId);if(mem!=null&&mem.Rec&&!mem.Active){pending++;RenderCheck(Keys.Tip,Lang.StandbyBodyShort(),Lang.RunIt(),()=>App.SetTweaks(new[]{Keys.MemoryListsId},true));}
		}
		// The PID and name are captured when the row is built, so the button ends the process
		// named in the row. A kill failure shows the exception message as a toast.
		if(s!=null&&s.Handles>300000)
		{
			pending++;var (topPid,topName)=(s.TopHandlePid,s.TopHandleName);
			RenderCheck(Keys.Warn,s.Handles.ToString(Keys.N0)+Lang.HandlesMid()+topName+Lang.HandlesTop()+s.TopHandleCount.ToString(Keys.N0)+Keys.CloseParen,Lang.EndProcess(),()=>{try{Process.GetProcessById(topPid).Kill();App.Toast(topName+Lang.Ended());}catch(Exception ex){App.Toast(ex.Message);}});
		}
		if(s!=null&&s.RamPct>90){pending++;RenderCheck(Keys.Tip,Lang.RamHighPrefix()+Math.Round(s.RamPct)+Lang.RamHighSuffix(),Lang.FreeMemory(),()=>Actions.FreeRam());}
		// A hot GPU gets a warning with no button, because RenderCheck adds buttons only for a
		// non-null label.
		if(s!=null&&s.GpuTemp>83){pending++;RenderCheck(Keys.Warn,Lang.GpuHotPrefix()+s.GpuTemp+Lang.GpuHotSuffix(),null,null);}
		if(Cache.HardwareLoaded)
		{
			var fans=J.P(Cache.Hardware,Keys.FansKey);
			if(J.S(fans,Keys.StateKey,Keys.Empty)==Keys.Warn){pending++;RenderCheck(Keys.Warn,J.S(fans,Keys.MessageKey,Keys.Empty),Lang.View(),()=>App.Win.Navigate(Keys.HardwarePage));}
			// Each temperature entry at 80 or above adds its own row; a missing value defaults to
			// -1 and never triggers.
			foreach(var t in J.Items(J.P(Cache.Hardware,Keys.TempsKey)))if(J.D(t,Keys.ValueKey,-1)>=80){pending++;RenderCheck(Keys.Warn,J.S(t,Keys.LabelKey,Keys.Empty)+Lang.TempColon()+J.D(t,Keys.ValueKey,0)+Lang.HeatNote(),Lang.View(),()=>App.Win.Navigate(Keys.HardwarePage));}
			if(J.D(J.P(Cache.Hardware,Keys.BiosKey),Keys.AgeMonthsKey,0)>24)
			{
				pending++;var bios=J.P(Cache.Hardware,Keys.BiosKey);
				// The age in years uses integer division, so 30 months shows as 2.
				RenderCheck(Keys.Tip,Lang.BiosOlderPrefix()+(int)(J.D(bios,Keys.AgeMonthsKey,0)/12)+Lang.BiosOlderSuffix(),Lang.View(),()=>App.Win.Navigate(Keys.HardwarePage),Lang.CheckUpdate(),()=>Actions.BiosPage(J.S(bios,Keys.BiosVendorKey,Keys.Empty),J.S(bios,Keys.BiosVersionKey,Keys.Empty)));
			}
		}
		// Months are approximated as days divided by 30. For example, 200 days gives 6, which is
		// the first value that adds the driver row.
		if(App.Catalog.ValueKind==JsonValueKind.Object&&DateTime.TryParse(J.S(J.P(App.Catalog,Keys.GpuKey),Keys.ReleaseKey,Keys.Empty),out var released)){int months=(int)((DateTime.Now-released).TotalDays/30);if(months>=6){pending++;RenderCheck(Keys.Tip,Lang.DriverAgePrefix()+months+Lang.DriverAgeSuffix(),Lang.View(),()=>App.Win.Navigate(Keys.GpuPage),Lang.Browse(),()=>Actions.GpuDriverPage());}}
		try
		{
			// The maximum must exceed the current rate by more than 1, so 60 against 61 does not
			// qualify but 60 against 144 does. Any exception during display enumeration drops
			// these rows silently.
			foreach(var (id,name,_,hz,max)in Cache.Displays())if(max>hz+1)
			{
				pending++;
				RenderCheck(Keys.Warn,Lang.Monitor()+id+Lang.MaxRateMid()+hz+Lang.MaxRateTo()+max+Lang.HzSuffix(),Lang.RunIt(),()=>
				{
					// A return code of 0 means success. The list is re-rendered afterwards so the
					// row disappears once the new rate applies.
					int rc=Native.DisplaySetHz(name,max);
					App.Toast(rc==0?string.Concat(Lang.Monitor(),id.ToString(),Lang.SetTo(),max.ToString(),Lang.HzSuffix()):string.Concat(Lang.SetHzFailed(),rc.ToString(),Keys.CloseParen));
					RenderChecks();
				});
			}
		}
		catch{}
		// Health below 12 adds a battery row; a missing value defaults to 100 and does not
		// trigger. The info row for the clean flag does not increment pending.
		if(Cache.HealthLoaded){if(J.D(Cache.Health,Keys.HealthKey,100)<12){pending++;RenderCheck(Keys.Tip,Lang.BatteryLowPrefix()+J.D(Cache.Health,Keys.CapacityKey,0)+Lang.BatteryLowSuffix(),Lang.Details(),()=>App.Win.Navigate(Keys.SystemPage));}if(!J.B(Cache.Health,Keys.CleanKey))RenderCheck(Keys.Info,Lang.HealthCleanBody(),Lang.WhatIsBiosRestarts(),()=>App.Win.Navigate(Keys.MemoryPage));}
		if(s!=null&&s.Uptime.TotalDays>=3){pending++;RenderCheck(Keys.Tip,Lang.RestartPrefix()+(int)s.Uptime.TotalDays+Lang.RestartSuffix(),null,null);}
		// With nothing pending, one status row shows, chosen in this order: all clear if states
		// are loaded, then engine error, then engine slow, then getting ready.
		if(pending==0){if(App.StatesLoaded)RenderCheck(Keys.Ok,Lang.AllClearBody(),null,null);else if(App.EngineError!=null)RenderCheck(Keys.Warn,Lang.EngineBody(),null,null);else if(App.EngineSlow)RenderCheck(Keys.Tip,Lang.EngineSlowBody(),null,null);else RenderCheck(Keys.Info,Lang.GettingReady(),null,null);}
		// The info row is not counted, so the summary can report a clean state while rows are
		// visible.
		checkSummary!.Text=pending>0?Lang.NoticesPending()+pending+Lang.Things():App.StatesLoaded?Lang.CleanState():Lang.Checking();
		// With more than four rows and the list collapsed, rows from index 4 on are removed and a
		// button reports the hidden count; for example, 7 rows hide 3. The button sets checksAll
		// and renders the list again.
		int total=checkBody.Children.Count;if(total>4&&!checksAll){while(checkBody.Children.Count>4)checkBody.Children.RemoveAt(4);var more=Ui.Btn(Lang.ShowAll()+(total-4)+Lang.More(),Keys.GhostBtn,()=>{checksAll=true;RenderChecks();});more.HorizontalAlignment=HorizontalAlignment.Left;more.Margin=new Thickness(0,4,0,0);checkBody.Children.Add(more);return;}
		// When expanded, a "show less" button follows the full list and collapses it again.
		if(checksAll&&total>4){var less=Ui.Btn(Lang.ShowLess(),Keys.GhostBtn,()=>{checksAll=false;RenderChecks();});less.HorizontalAlignment=HorizontalAlignment.Left;less.Margin=new Thickness(0,4,0,0);checkBody.Children.Add(less);}
	}

	/// <summary>
	/// Adds one notice row. The badge picks the dot colour: accent for Info, amber for Tip, danger
	/// for Warn, ok otherwise. Buttons appear only when label is non-null, and the optional second
	/// button sits to the left of the main one.
	/// </summary>
	void RenderCheck(string badge,string text,string? label,Action? act,string? label2=null,Action? act2=null)
	{
		var row=Ui.Cols(Keys.AutoW,Keys.StarW,Keys.AutoW);
		row.Margin=new Thickness(0,0,0,10);
		string dot=badge==Keys.Info?Keys.AccentRes:badge==Keys.Tip?Keys.AmberRes:badge==Keys.Warn?Keys.DangerRes:Keys.OkBrush;
		row.Children.Add(new Ellipse{Width=9,Height=9,Fill=Ui.B(dot),Margin=new Thickness(2,0,13,0),VerticalAlignment=VerticalAlignment.Center});
		row.Children.Add(Ui.At(Ui.VC(Ui.Text(text,13,null,false,true)),1,0));
		if(label!=null){var acts=Ui.HStack();if(label2!=null)acts.Children.Add(Ui.M(Ui.Btn(label2,Keys.SmallBtn,act2),10,0,0,0));acts.Children.Add(Ui.M(Ui.Btn(label,Keys.SmallBtn,act),8,0,0,0));row.Children.Add(Ui.At(acts,2,0));}
		checkBody!.Children.Add(row);
	}

	/// <summary>
	/// Callback for the chart tabs: stores the caption, retitles the chart and redraws it from the
	/// matching history.
	/// </summary>
	void ShowView(string v){view=v;chartTitle!.Text=v+Lang.ChartSuffix();DrawHw();}

	/// <summary>
	/// Flips the local flag and glyph, then sends the mute key through Native.SendVolumeKey.
	/// </summary>
	void ToggleMute(object sender,RoutedEventArgs e)
	{
		muted=!muted;
		muteBtn!.Content=muted?Lang.MutedGlyph():Lang.VolumeGlyph();
		Native.SendVolumeKey(VolumeMuteKey);
	}
}
