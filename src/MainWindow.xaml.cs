using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Shell;
using System.Windows.Threading;
using Rendara.Core;
using Rendara.Licensing;
using Rendara.Overlays;
using Rendara.Pages;
using Microsoft.Win32;
using WF = System.Windows.Forms;

namespace Rendara;

public class MainWindow : Window, IComponentConnector
{
	private KPage? currentPage;

	private WF.NotifyIcon trayIcon;

	private bool exiting;

	private bool statusCompact;

	private const double SectionHeight = 22.0;

	private int issueCount;

	private Action toastAction;

	internal Grid rootGrid;

	internal ColumnDefinition sidebarColumn;

	internal Image logoImage;

	internal StackPanel brandPanel;

	internal TextBlock appTitleText;

	internal Border profileCard;

	internal Border avatarBorder;

	internal TextBlock avatarInitial;

	internal StackPanel profileInfoPanel;

	internal TextBlock profileNameText;

	internal TextBlock licenseText;

	internal Border statusCard;

	internal Ellipse statusDot;

	internal TextBlock statusText;

	internal Grid cpuTrack;

	internal Border cpuBar;

	internal TextBlock cpuText;

	internal Grid gpuTrack;

	internal Border gpuBar;

	internal TextBlock gpuText;

	internal Grid ramTrack;

	internal Border ramBar;

	internal TextBlock ramText;

	internal TextBlock fpsText;

	internal Border navHighlight;

	internal TranslateTransform navHighlightTransform;

	internal Border navIndicator;

	internal TranslateTransform navIndicatorTransform;

	internal StackPanel navPanel;

	internal TextBox searchBox;

	internal Popup searchPopup;

	internal StackPanel searchResults;

	internal Border taskBadge;

	internal Ellipse taskPulse;

	internal TextBlock taskText;

	internal Button minimizeButton;

	internal Button maximizeButton;

	internal Button closeButton;

	internal Border restartBanner;

	internal Button restartButton;

	internal Grid pageHost;

	internal Border logPanel;

	internal RadioButton logAllRadio;

	internal RadioButton logIssuesRadio;

	internal TextBlock logSummaryText;

	internal Button copyLogButton;

	internal Button openLogFileButton;

	internal Button clearLogButton;

	internal Button closeLogButton;

	internal ScrollViewer logScroller;

	internal StackPanel logList;

	internal Ellipse activityDot;

	internal TextBlock activityText;

	internal ProgressBar activityProgress;

	internal Button logToggleButton;

	internal Border toast;

	internal TranslateTransform toastTransform;

	internal TextBlock toastText;

	internal Button toastActionButton;

	private bool contentLoaded;

	private readonly List<KPage> pages = new List<KPage>();

	private readonly Dictionary<string, RadioButton> navButtons = new Dictionary<string, RadioButton>();

	private readonly DispatcherTimer tickTimer = new DispatcherTimer
	{
		Interval = TimeSpan.FromMilliseconds(500.0)
	};

	private readonly DispatcherTimer toastTimer = new DispatcherTimer
	{
		Interval = TimeSpan.FromSeconds(4.5)
	};

	public readonly Dictionary<string, Tuple<string, Border>> SearchRows = new Dictionary<string, Tuple<string, Border>>();

	private readonly List<Tuple<TextBlock, Border>> sectionHeaders = new List<Tuple<TextBlock, Border>>();

	private readonly List<LogEntry> logEntries = new List<LogEntry>();

	private static readonly string[][] quickLinks = new string[][]
	{
		new string[3] { aba.ahi.bi(), aba.ahi.BM(), aba.ahi.bJ() },
		new string[3] { aba.ahi.bj(), aba.ahi.BM(), aba.ahi.bK() },
		new string[3]
		{
			aba.ahi.bk(),
			aba.ahi.Q(),
			null
		},
		new string[3]
		{
			aba.ahi.bL(),
			aba.ahi.Q(),
			null
		},
		new string[3]
		{
			aba.ahi.bl(),
			aba.ahi.Q(),
			null
		},
		new string[3]
		{
			aba.ahi.bM(),
			aba.ahi.Q(),
			null
		},
		new string[3]
		{
			aba.ahi.bm(),
			aba.ahi.bN(),
			null
		},
		new string[3]
		{
			aba.ahi.bn(),
			aba.ahi.Bc(),
			null
		},
		new string[3]
		{
			aba.ahi.bO(),
			aba.ahi.bo(),
			null
		},
		new string[3]
		{
			aba.ahi.bP(),
			aba.ahi.bo(),
			null
		},
		new string[3]
		{
			aba.ahi.bp(),
			aba.ahi.bo(),
			null
		},
		new string[3]
		{
			aba.ahi.bQ(),
			aba.ahi.bo(),
			null
		},
		new string[3]
		{
			aba.ahi.bq(),
			aba.ahi.Bd(),
			null
		},
		new string[3]
		{
			aba.ahi.bR(),
			aba.ahi.Bd(),
			null
		},
		new string[3]
		{
			aba.ahi.be(),
			aba.ahi.br(),
			null
		},
		new string[3]
		{
			aba.ahi.bS(),
			aba.ahi.br(),
			null
		},
		new string[3]
		{
			aba.ahi.bs(),
			aba.ahi.bT(),
			null
		},
		new string[3]
		{
			aba.ahi.bt(),
			aba.ahi.BE(),
			null
		},
		new string[3]
		{
			aba.ahi.bU(),
			aba.ahi.bu(),
			null
		},
		new string[3]
		{
			aba.ahi.bV(),
			aba.ahi.BM(),
			aba.ahi.bv()
		},
		new string[3]
		{
			aba.ahi.bW(),
			aba.ahi.BM(),
			aba.ahi.bw()
		},
		new string[3]
		{
			aba.ahi.bX(),
			aba.ahi.BM(),
			aba.ahi.bx()
		},
		new string[3]
		{
			aba.ahi.bY(),
			aba.ahi.q(),
			null
		},
		new string[3]
		{
			aba.ahi.by(),
			aba.ahi.q(),
			null
		},
		new string[3]
		{
			aba.ahi.bZ(),
			aba.ahi.q(),
			null
		},
		new string[3]
		{
			aba.ahi.bz(),
			aba.ahi.Bc(),
			null
		}
	};

	private static readonly Dictionary<string, string> sectionTitles = new Dictionary<string, string>
	{
		{
			aba.ahi.Be(),
			aba.ahi.CA()
		},
		{
			aba.ahi.Bc(),
			aba.ahi.Ca()
		},
		{
			aba.ahi.bo(),
			aba.ahi.CB()
		},
		{
			aba.ahi.BM(),
			aba.ahi.Cb()
		}
	};

	private static readonly Regex logCleanup = new Regex(aba.ahi.CC(), RegexOptions.Compiled);

	public MainWindow()
	{
		InitializeComponent();
		base.Icon = AppLook.WindowIcon();
		appTitleText.Text = aba.ahi.aj();
		pages.Add(new Rendara.Pages.HomePage());
		pages.Add(new Rendara.Pages.OptimizePage());
		pages.Add(new Rendara.Pages.DebloatPage());
		pages.Add(new Rendara.Pages.CleanupPage());
		pages.Add(new Rendara.Pages.StartupPage());
		pages.Add(new Rendara.Pages.GamingPage());
		pages.Add(new Rendara.Pages.FpsPage());
		pages.Add(new Rendara.Pages.StutterPage());
		pages.Add(new Rendara.Pages.HardwarePage());
		pages.Add(new Rendara.Pages.CpuPage());
		pages.Add(new Rendara.Pages.NvidiaPage());
		pages.Add(new Rendara.Pages.NvidiaOptimizerPage());
		pages.Add(new Rendara.Pages.MemoryPage());
		pages.Add(new Rendara.Pages.NetworkPage());
		pages.Add(new Rendara.Pages.ExtraPage());
		pages.Add(new Rendara.Pages.SettingsPage());
		pages.Add(new Rendara.Pages.ProfilePage());
		BuildNav();
		base.SourceInitialized += ApplyDarkFrame;
		base.Loaded += OnWindowLoaded;
		base.StateChanged += OnWindowStateChanged;
		minimizeButton.Click += OnMinimizeClick;
		maximizeButton.Click += OnMaximizeClick;
		closeButton.Click += OnCloseClick;
		profileCard.MouseLeftButtonUp += OnProfileClick;
		profileCard.MouseEnter += OnProfileEnter;
		profileCard.MouseLeave += OnProfileLeave;
		logToggleButton.Click += OnLogToggleClick;
		logToggleButton.ToolTip = aba.ahi.aK();
		taskBadge.Cursor = Cursors.Hand;
		taskBadge.MouseLeftButtonUp += OnTaskBadgeClick;
		taskBadge.ToolTip = aba.ahi.ak();
		WindowChrome.SetIsHitTestVisibleInChrome(taskBadge, true);
		WireLog();
		restartButton.Click += OnRestartClick;
		base.Closing += OnWindowClosing;
		toastTimer.Tick += OnToastTimerTick;
		toastActionButton.Click += OnToastActionClick;
		tickTimer.Tick += OnTickTimer;
		tickTimer.Start();
		App.Eng.TaskStarted += OnTaskStarted;
		App.Eng.TaskFinished += OnTaskFinished;
		App.Eng.Act.LogLine += OnActLogLine;
		App.Eng.Read.LogLine += OnReadLogLine;
		App.Eng.Act.Progress += OnProgress;
		App.Eng.Read.Ready.Task.ContinueWith<DispatcherOperation>(OnReadReady);
		searchBox.TextChanged += OnSearchTextChanged;
		searchBox.GotKeyboardFocus += OnSearchFocus;
		searchBox.KeyDown += OnSearchKeyDown;
		CreateTray();
	}

	private void ApplyCompactStatus(bool compact)
	{
		statusCompact = compact;
		statusCard.Visibility = Visibility.Visible;
		statusCard.Padding = (compact ? new Thickness(8.0, 6.0, 8.0, 9.0) : new Thickness(14.0, 12.0, 14.0, 13.0));
		if (!(statusCard.Child is StackPanel { Children: var children }))
		{
			return;
		}
		foreach (UIElement item in children)
		{
			if (item is Grid { ColumnDefinitions: not null, ColumnDefinitions: var columnDefinitions } grid && columnDefinitions.Count == 3)
			{
				grid.ColumnDefinitions[0].Width = new GridLength(compact ? 0.0 : 36.0);
				grid.ColumnDefinitions[2].Width = new GridLength(compact ? 0.0 : 40.0);
				{
					foreach (UIElement child in grid.Children)
					{
						if (child is TextBlock)
						{
							child.Visibility = (compact ? Visibility.Collapsed : Visibility.Visible);
						}
					}
					continue;
				}
			}
			if (item is Grid grid2)
			{
				grid2.Visibility = (compact ? Visibility.Collapsed : Visibility.Visible);
			}
		}
		if (compact)
		{
			fpsText.Visibility = Visibility.Collapsed;
		}
		profileInfoPanel.Visibility = (compact ? Visibility.Collapsed : Visibility.Visible);
		profileCard.Padding = (compact ? new Thickness(5.0, 9.0, 5.0, 9.0) : new Thickness(8.0, 9.0, 8.0, 9.0));
	}

	public void RefreshSideProfile()
	{
		string name = DiscordAuth.DisplayName();
		profileNameText.Text = name;
		DateTime? expiresAtLocal = Rendara.Licensing.License.ExpiresAtLocal;
		licenseText.Text = ((!Rendara.Licensing.License.IsLifetime) ? ((!expiresAtLocal.HasValue) ? aba.ahi.aL() : (Rendara.Licensing.License.TimeLeftText ?? (aba.ahi.al() + expiresAtLocal.Value.ToString(aba.ahi.aM())))) : aba.ahi.am());
		avatarInitial.Text = ((name.Length > 0) ? name.Substring(0, 1).ToUpperInvariant() : aba.ahi.aN());
		if (DiscordAuth.LoadCachedAvatar(App.Set.App.DiscordAvatarCache) is { } source)
		{
			avatarBorder.Background = new ImageBrush(source)
			{
				Stretch = Stretch.UniformToFill
			};
			avatarInitial.Visibility = Visibility.Collapsed;
		}
		else
		{
			avatarBorder.Background = null;
			avatarInitial.Visibility = Visibility.Visible;
		}
	}

	private static void SetMeter(Grid track, Border bar, TextBlock label, double percent)
	{
		if (double.IsNaN(percent) || percent < 0.0)
		{
			label.Text = aba.ahi.an();
			bar.Width = 0.0;
			return;
		}
		percent = Math.Min(100.0, percent);
		string text = Math.Round(percent).ToString() + aba.ahi.aO();
		if (label.Text != text)
		{
			label.Text = text;
		}
		double width = Math.Round(track.ActualWidth * percent / 100.0);
		if (Math.Abs(bar.Width - width) >= 1.0 || double.IsNaN(bar.Width))
		{
			bar.Width = width;
		}
		string level = ((percent >= 90.0) ? aba.ahi.ap() : ((percent >= 75.0) ? aba.ahi.aP() : aba.ahi.ao()));
		if (bar.Tag as string != level)
		{
			bar.Tag = level;
			bar.Background = ((level == aba.ahi.ap()) ? Ui.B(aba.ahi.aR()) : ((level == aba.ahi.aP()) ? Ui.B(aba.ahi.aq()) : Ui.Res<Brush>(aba.ahi.aQ())));
		}
	}

	private void FitMaximized()
	{
		if (base.WindowState != WindowState.Maximized)
		{
			rootGrid.Margin = new Thickness(0.0);
			return;
		}
		int[] overhang = Native.MaximizedOverhang(new WindowInteropHelper(this).Handle);
		if (overhang == null)
		{
			rootGrid.Margin = new Thickness(8.0);
			return;
		}
		DpiScale dpi = VisualTreeHelper.GetDpi(this);
		rootGrid.Margin = new Thickness(overhang[0] / dpi.DpiScaleX, overhang[1] / dpi.DpiScaleY, overhang[2] / dpi.DpiScaleX, overhang[3] / dpi.DpiScaleY);
	}

	private void BuildNav()
	{
		RadioButton radio = new RadioButton
		{
			Style = Ui.St(aba.ahi.ar()),
			Tag = aba.ahi.aS(),
			Content = aba.ahi.@as(),
			GroupName = aba.ahi.aT()
		};
		radio.Click += delegate
		{
			radio.IsChecked = false;
			App.Set.App.Collapsed = !App.Set.App.Collapsed;
			App.Set.Save();
			SetCollapsed(App.Set.App.Collapsed, true);
		};
		navPanel.Children.Add(radio);
		navButtons[aba.ahi.aT()] = radio;
		foreach (KPage page in pages)
		{
			if (sectionTitles.TryGetValue(page.Key, out var title))
			{
				TextBlock textBlock = new TextBlock
				{
					Text = title,
					FontSize = 10.0,
					FontWeight = FontWeights.SemiBold,
					Foreground = Ui.B(aba.ahi.at()),
					Margin = new Thickness(14.0, 0.0, 0.0, 0.0),
					VerticalAlignment = VerticalAlignment.Bottom
				};
				Border border = new Border
				{
					Height = 1.0,
					Background = Ui.B(aba.ahi.aU()),
					Margin = new Thickness(14.0, 0.0, 14.0, 0.0),
					VerticalAlignment = VerticalAlignment.Center,
					Visibility = Visibility.Collapsed
				};
				Grid grid = new Grid
				{
					Height = SectionHeight,
					Margin = new Thickness(0.0, 0.0, 0.0, 6.0)
				};
				grid.Children.Add(textBlock);
				grid.Children.Add(border);
				navPanel.Children.Add(grid);
				sectionHeaders.Add(Tuple.Create(textBlock, border));
			}
			string key = page.Key;
			RadioButton radioButton = new RadioButton
			{
				Style = Ui.St(aba.ahi.ar()),
				Tag = page.Icon,
				Content = NavLabel(page),
				ToolTip = page.Title
			};
			radioButton.Checked += delegate
			{
				Navigate(key);
			};
			navPanel.Children.Add(radioButton);
			navButtons[key] = radioButton;
		}
	}

	private static string NavLabel(KPage page)
	{
		if (!(page.Key == aba.ahi.Q()))
		{
			return page.Title;
		}
		return aba.ahi.au();
	}

	private void SetCollapsed(bool collapsed, bool animate)
	{
		double width = (collapsed ? 76 : 240);
		if (animate && App.Animations)
		{
			GridLengthAnimation animation = new GridLengthAnimation
			{
				From = sidebarColumn.Width,
				To = new GridLength(width),
				Duration = TimeSpan.FromMilliseconds(220.0)
			};
			sidebarColumn.BeginAnimation(ColumnDefinition.WidthProperty, animation);
		}
		else
		{
			sidebarColumn.BeginAnimation(ColumnDefinition.WidthProperty, null);
			sidebarColumn.Width = new GridLength(width);
		}
		brandPanel.Visibility = (collapsed ? Visibility.Collapsed : Visibility.Visible);
		ApplyCompactStatus(collapsed);
		foreach (KeyValuePair<string, RadioButton> row in navButtons)
		{
			KPage kPage = pages.FirstOrDefault((KPage p) => p.Key == row.Key);
			row.Value.Content = (collapsed ? aba.ahi.a() : ((kPage != null) ? NavLabel(kPage) : aba.ahi.@as()));
		}
		foreach (Tuple<TextBlock, Border> item in sectionHeaders)
		{
			item.Item1.Visibility = (collapsed ? Visibility.Collapsed : Visibility.Visible);
			item.Item2.Visibility = (collapsed ? Visibility.Visible : Visibility.Collapsed);
		}
		navHighlight.Width = (collapsed ? 52 : 216);
	}

	public void Navigate(string key, string highlight = null)
	{
		KPage kPage = pages.FirstOrDefault((KPage p) => p.Key == key);
		if (kPage == null)
		{
			return;
		}
		NowPlayingView.CloseIfOpen();
		if (navButtons[key].IsChecked != true)
		{
			navButtons[key].IsChecked = true;
		}
		MoveNavHighlight(key);
		if (currentPage == kPage)
		{
			if (highlight != null)
			{
				Highlight(highlight);
			}
			return;
		}
		if (currentPage != null)
		{
			currentPage.OnHide();
			if (currentPage.Scroller != null)
			{
				currentPage.Scroller.Visibility = Visibility.Collapsed;
			}
		}
		currentPage = kPage;
		if (!kPage.Built)
		{
			kPage.Root.Margin = new Thickness(32.0, 8.0, 32.0, 40.0);
			kPage.Root.MaxWidth = 1640.0;
			kPage.Scroller = new ScrollViewer
			{
				Content = kPage.Root,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
			};
			Ui.SmoothScroll(kPage.Scroller);
			ScrollViewer scroller = kPage.Scroller;
			StackPanel root = kPage.Root;
			SizeChangedEventHandler handler = delegate
			{
				double space = scroller.ActualHeight - 8.0 - root.ActualHeight;
				double bottom = ((space >= 0.0) ? Math.Min(40.0, Math.Floor(space)) : 40.0);
				if (root.Margin.Bottom != bottom)
				{
					root.Margin = new Thickness(32.0, 8.0, 32.0, bottom);
				}
			};
			scroller.SizeChanged += handler;
			root.SizeChanged += handler;
			pageHost.Children.Add(kPage.Scroller);
			try
			{
				kPage.Build();
			}
			catch (Exception ex)
			{
				Log.Write(aba.ahi.aV() + key + aba.ahi.av() + ex);
				kPage.Root.Children.Add(Ui.Text(aba.ahi.aW() + ex.Message, 13.0, aba.ahi.aR(), false, true));
			}
			kPage.Built = true;
		}
		kPage.Scroller.Visibility = Visibility.Visible;
		Ui.FadeIn(kPage.Root, 8.0, 160, 0);
		try
		{
			kPage.OnShow();
		}
		catch (Exception ex)
		{
			Log.Write(aba.ahi.aw() + key + aba.ahi.av() + ex);
		}
		if (highlight != null)
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				Highlight(highlight);
			}, DispatcherPriority.Loaded);
		}
	}

	private void MoveNavHighlight(string key)
	{
		double offset = 0.0;
		foreach (UIElement child in navPanel.Children)
		{
			if (child == navButtons[key])
			{
				break;
			}
			offset += ((child is RadioButton) ? 42.0 : 28.0);
		}
		if (App.Animations)
		{
			CubicEase easingFunction = new CubicEase
			{
				EasingMode = EasingMode.EaseOut
			};
			navHighlightTransform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(offset, TimeSpan.FromMilliseconds(260.0))
			{
				EasingFunction = easingFunction
			});
			navIndicatorTransform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(offset + 10.0, TimeSpan.FromMilliseconds(320.0))
			{
				EasingFunction = easingFunction
			});
		}
		else
		{
			navHighlightTransform.Y = offset;
			navIndicatorTransform.Y = offset + 10.0;
		}
	}

	private void Highlight(string id)
	{
		if (SearchRows.TryGetValue(id, out var target))
		{
			KPage kPage = pages.FirstOrDefault((KPage p) => p.Key == target.Item1);
			kPage?.Reveal(id);
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				target.Item2.BringIntoView();
				Ui.Flash(target.Item2);
			}, DispatcherPriority.Loaded);
		}
	}

	public void Register(string id, string page, Border row)
	{
		SearchRows[id] = Tuple.Create(page, row);
	}

	private void UpdateSearch()
	{
		string q = searchBox.Text.Trim();
		searchResults.Children.Clear();
		if (q.Length < 2)
		{
			searchPopup.IsOpen = false;
			return;
		}
		int count = 0;
		foreach (Tweak item in App.Tweaks.Where((Tweak t) => t.Name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0 || t.Desc.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).Take(8))
		{
			string page = PageForCat(item.Cat);
			string tid = item.Id;
			searchResults.Children.Add(SearchResult(item.Name, item.Cat + (item.Active ? aba.ahi.aX() : aba.ahi.a()), aba.ahi.ax(), delegate
			{
				Navigate(page, tid);
			}));
			count++;
		}
		foreach (string[] link in quickLinks.Where((string[] e) => e[0].IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).Take(6))
		{
			searchResults.Children.Add(SearchResult(link[0], aba.ahi.aY(), aba.ahi.ay(), delegate
			{
				if (link[2] != null)
				{
					Navigate(aba.ahi.BM());
					ExtraPage.OpenSub(link[2]);
				}
				else
				{
					Navigate(link[1]);
				}
			}));
			count++;
		}
		if (count == 0)
		{
			searchResults.Children.Add(Ui.M(Ui.Muted(aba.ahi.aZ() + q + aba.ahi.az(), 12.5), 10.0, 8.0, 10.0, 8.0));
		}
		searchPopup.IsOpen = true;
	}

	public static string PageForCat(string cat)
	{
		if (!(cat == aba.ahi.BA()) && !(cat == aba.ahi.Ba()))
		{
			if (cat == aba.ahi.BB())
			{
				return aba.ahi.BD();
			}
			if (cat == aba.ahi.Bb())
			{
				return aba.ahi.Bd();
			}
			if (cat == aba.ahi.BC())
			{
				return aba.ahi.BE();
			}
			return aba.ahi.Be();
		}
		return aba.ahi.Bc();
	}

	private Button SearchResult(string title, string subtitle, string glyph, Action onClick)
	{
		Grid grid = Ui.Cols(aba.ahi.BF(), aba.ahi.Bf());
		grid.Children.Add(Ui.M(Ui.Glyph(glyph, 13.0, aba.ahi.BG()), 4.0, 0.0, 12.0, 0.0));
		StackPanel content = Ui.Stack(Ui.Text(title, 13.0, null, true, false), Ui.Muted(subtitle, 11.5));
		Grid.SetColumn(content, 1);
		grid.Children.Add(content);
		Button button = new Button
		{
			Content = grid,
			Style = Ui.St(aba.ahi.Bg()),
			BorderBrush = Brushes.Transparent,
			HorizontalContentAlignment = HorizontalAlignment.Left,
			Padding = new Thickness(10.0, 8.0, 10.0, 8.0),
			Margin = new Thickness(0.0, 0.0, 0.0, 2.0)
		};
		button.Click += delegate
		{
			searchPopup.IsOpen = false;
			searchBox.Text = aba.ahi.a();
			onClick();
		};
		return button;
	}

	private void OnTick()
	{
		App.TickSnap = App.St.Latest;
		try
		{
			currentPage?.Tick();
		}
		catch (Exception ex)
		{
			Log.Write(aba.ahi.BH() + currentPage.Key + aba.ahi.av() + ex.Message);
		}
		try
		{
			string requestPath = System.IO.Path.Combine(Assets.DataDir, aba.ahi.Bh());
			if (File.Exists(requestPath))
			{
				string request = File.ReadAllText(requestPath).Trim();
				File.Delete(requestPath);
				double offset = 0.0;
				int offsetAt = request.IndexOf('@');
				if (offsetAt > 0)
				{
					double.TryParse(request.Substring(offsetAt + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
					request = request.Substring(0, offsetAt);
				}
				string preset = null;
				int presetAt = request.IndexOf('>');
				if (presetAt > 0)
				{
					preset = request.Substring(presetAt + 1).Trim();
					request = request.Substring(0, presetAt);
				}
				if (preset != null && preset.Length > 0 && preset.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0)
				{
					string outPath = System.IO.Path.Combine(Assets.DataDir, aba.ahi.BI(), preset + aba.ahi.Bi());
					DispatcherTimer shot = new DispatcherTimer
					{
						Interval = TimeSpan.FromMilliseconds(2600.0)
					};
					shot.Tick += delegate
					{
						shot.Stop();
						try
						{
							Directory.CreateDirectory(System.IO.Path.GetDirectoryName(outPath));
							int w = (int)rootGrid.ActualWidth;
							int h = (int)rootGrid.ActualHeight;
							if (w > 0 && h > 0)
							{
								RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(w, h, 96.0, 96.0, PixelFormats.Pbgra32);
								DrawingVisual drawingVisual = new DrawingVisual();
								using (DrawingContext drawingContext = drawingVisual.RenderOpen())
								{
									drawingContext.DrawRectangle(Brushes.Black, null, new Rect(0.0, 0.0, w, h));
									drawingContext.DrawRectangle(new VisualBrush(rootGrid), null, new Rect(0.0, 0.0, w, h));
								}
								renderTargetBitmap.Render(drawingVisual);
								PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
								pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
								using FileStream fileStream = File.Create(outPath);
								pngBitmapEncoder.Save(fileStream);
							}
						}
						catch (Exception ex)
						{
							Log.Write(aba.ahi.NI() + Log.Describe(ex));
						}
					};
					shot.Start();
				}
				string[] seg = request.Split(':');
				if (seg[0] == aba.ahi.BJ())
				{
					Navigate(aba.ahi.Bj());
					Welcome.Show(seg.Length > 1 && seg[1].StartsWith(aba.ahi.BK()), seg.Length > 1 && seg[1].StartsWith(aba.ahi.Bk()), seg.Length > 1 && seg[1].StartsWith(aba.ahi.BL()));
				}
				else if (seg[0] == aba.ahi.Bl() && seg.Length > 1)
				{
					if (GamePreset.All.FirstOrDefault((GamePreset gp) => gp.Name.Equals(seg[1], StringComparison.OrdinalIgnoreCase)) is { } game)
					{
						Navigate(aba.ahi.Bj());
						GameSetup.Show(game);
					}
				}
				if (pages.Any((KPage p) => p.Key == seg[0]))
				{
					Navigate(seg[0]);
					if (seg.Length > 1 && seg[0] == aba.ahi.BM())
					{
						ExtraPage.OpenSub(seg[1]);
					}
					base.Dispatcher.BeginInvoke((Action)delegate
					{
						currentPage?.Scroller?.ScrollToVerticalOffset(offset);
					}, DispatcherPriority.Background);
				}
			}
		}
		catch
		{
		}
		FpsData latest = App.Fps.Latest;
		if (App.Fps.Running && latest != null && !string.IsNullOrEmpty(latest.App))
		{
			statusDot.Fill = Ui.B(aba.ahi.Bm());
			statusText.Text = latest.App;
			fpsText.Text = latest.Fps + aba.ahi.BN() + latest.Low1;
			fpsText.Visibility = (statusCompact ? Visibility.Collapsed : Visibility.Visible);
		}
		else
		{
			string profileExe = App.Prof.Active.FirstOrDefault();
			string active = App.Sess?.Active;
			statusDot.Fill = Ui.B((profileExe != null || active != null) ? aba.ahi.Bm() : aba.ahi.Bn());
			statusText.Text = ((active != null) ? (active + aba.ahi.BP()) : ((profileExe != null) ? (profileExe + aba.ahi.Bo()) : aba.ahi.BO()));
			fpsText.Visibility = Visibility.Collapsed;
		}
		StatsSnapshot tickSnap = App.TickSnap;
		if (tickSnap != null)
		{
			SetMeter(cpuTrack, cpuBar, cpuText, tickSnap.Cpu);
			SetMeter(gpuTrack, gpuBar, gpuText, tickSnap.Gpu);
			SetMeter(ramTrack, ramBar, ramText, tickSnap.RamPct);
			if (statusCompact)
			{
				statusCard.ToolTip = aba.ahi.Bp() + cpuText.Text + aba.ahi.BQ() + gpuText.Text + aba.ahi.Bq() + ramText.Text + aba.ahi.BR() + statusText.Text;
			}
			else if (statusCard.ToolTip != null)
			{
				statusCard.ToolTip = null;
			}
		}
		OverlayManager.Tick();
	}

	private void SetTaskPulse(bool on)
	{
		if (on && App.Animations)
		{
			taskPulse.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1.0, 0.25, TimeSpan.FromMilliseconds(650.0))
			{
				AutoReverse = true,
				RepeatBehavior = RepeatBehavior.Forever
			});
		}
		else
		{
			taskPulse.BeginAnimation(UIElement.OpacityProperty, null);
		}
	}

	private static bool IsIssue(string level)
	{
		if (!(level == aba.ahi.Br()))
		{
			return level == aba.ahi.aP();
		}
		return true;
	}

	public void AddLog(string text, string level)
	{
		text = logCleanup.Replace(text ?? aba.ahi.a(), aba.ahi.a());
		if (text.StartsWith(aba.ahi.BS(), StringComparison.Ordinal))
		{
			level = aba.ahi.Br();
		}
		LogEntry entry = new LogEntry
		{
			Time = DateTime.Now,
			Text = text,
			Level = level
		};
		entry.Row = BuildLogRow(entry);
		logEntries.Add(entry);
		if (IsIssue(level))
		{
			issueCount++;
		}
		entry.Row.Visibility = ((logIssuesRadio.IsChecked.GetValueOrDefault() && !IsIssue(level)) ? Visibility.Collapsed : Visibility.Visible);
		logList.Children.Add(entry.Row);
		if (logEntries.Count > 1000)
		{
			LogEntry oldest = logEntries[0];
			logEntries.RemoveAt(0);
			logList.Children.Remove(oldest.Row);
			if (IsIssue(oldest.Level))
			{
				issueCount--;
			}
		}
		UpdateLogSummary();
		if (logScroller.VerticalOffset >= logScroller.ScrollableHeight - 24.0)
		{
			logScroller.ScrollToEnd();
		}
		if (level != aba.ahi.Bs())
		{
			activityText.Text = text.TrimStart('✓', '✗', '↺', ' ');
		}
		if (level == aba.ahi.Br() && logPanel.Visibility != Visibility.Visible)
		{
			logToggleButton.Content = aba.ahi.BT() + issueCount;
		}
	}

	private FrameworkElement BuildLogRow(LogEntry entry)
	{
		string glyph;
		string color;
		string level = entry.Level;
		if (level == aba.ahi.Bs())
		{
			glyph = aba.ahi.Bt();
			color = aba.ahi.BG();
		}
		else if (level == aba.ahi.Br())
		{
			glyph = aba.ahi.BU();
			color = aba.ahi.aR();
		}
		else if (level == aba.ahi.aP())
		{
			glyph = aba.ahi.Bu();
			color = aba.ahi.aq();
		}
		else if (level == aba.ahi.ao())
		{
			glyph = aba.ahi.BV();
			color = aba.ahi.Bm();
		}
		else
		{
			glyph = aba.ahi.Bv();
			color = aba.ahi.BW();
		}
		string text = entry.Text.TrimStart('✓', '✗', '↺', '▶', ' ');
		TextBlock timeText = Ui.Text(entry.Time.ToString(aba.ahi.Bw()), 11.5, aba.ahi.BX(), false, false);
		timeText.FontFamily = Ui.Res<FontFamily>(aba.ahi.Bx());
		timeText.Width = 70.0;
		timeText.VerticalAlignment = VerticalAlignment.Top;
		timeText.Margin = new Thickness(0.0, 1.0, 0.0, 0.0);
		TextBlock iconText = Ui.Glyph(glyph, 11.5, color);
		iconText.Width = 22.0;
		iconText.VerticalAlignment = VerticalAlignment.Top;
		iconText.Margin = new Thickness(0.0, 3.0, 0.0, 0.0);
		TextBlock messageText = Ui.Text(text, 12.5, (entry.Level == aba.ahi.Bs()) ? aba.ahi.Bz() : ((entry.Level == aba.ahi.BY()) ? aba.ahi.BZ() : aba.ahi.By()), entry.Level == aba.ahi.Bs(), true);
		Grid grid = Ui.Cols(aba.ahi.BF(), aba.ahi.BF(), aba.ahi.Bf());
		grid.Children.Add(timeText);
		Grid.SetColumn(iconText, 1);
		grid.Children.Add(iconText);
		Grid.SetColumn(messageText, 2);
		grid.Children.Add(messageText);
		Border row = new Border
		{
			Child = grid,
			Padding = new Thickness(8.0, 4.0, 8.0, 4.0),
			CornerRadius = new CornerRadius(6.0),
			Margin = new Thickness(0.0, (entry.Level == aba.ahi.Bs()) ? 6 : 0, 0.0, 0.0),
			Background = ((entry.Level == aba.ahi.Br()) ? Ui.B(aba.ahi.bA()) : Brushes.Transparent)
		};
		row.MouseEnter += delegate
		{
			if (entry.Level != aba.ahi.Br())
			{
				row.Background = Ui.B(aba.ahi.Ni());
			}
		};
		row.MouseLeave += delegate
		{
			row.Background = ((entry.Level == aba.ahi.Br()) ? Ui.B(aba.ahi.bA()) : Brushes.Transparent);
		};
		return row;
	}

	private void UpdateLogSummary()
	{
		logSummaryText.Text = logEntries.Count + aba.ahi.ba() + ((issueCount > 0) ? (aba.ahi.bB() + issueCount + aba.ahi.bb() + ((issueCount == 1) ? aba.ahi.a() : aba.ahi.bC())) : aba.ahi.a());
	}

	private void ApplyLogFilter()
	{
		bool issuesOnly = logIssuesRadio.IsChecked.GetValueOrDefault();
		foreach (LogEntry entry in logEntries)
		{
			entry.Row.Visibility = ((issuesOnly && !IsIssue(entry.Level)) ? Visibility.Collapsed : Visibility.Visible);
		}
		logScroller.ScrollToEnd();
	}

	private void ToggleLog(bool? show = null)
	{
		bool visible = show ?? (logPanel.Visibility != Visibility.Visible);
		logPanel.Visibility = (visible ? Visibility.Visible : Visibility.Collapsed);
		if (visible)
		{
			logToggleButton.Content = aba.ahi.bc();
			Ui.FadeIn(logPanel, 10.0, 180, 0);
			logScroller.ScrollToEnd();
		}
	}

	private void WireLog()
	{
		logAllRadio.Checked += OnLogAllChecked;
		logIssuesRadio.Checked += OnLogIssuesChecked;
		closeLogButton.Click += OnLogCloseClick;
		clearLogButton.Click += OnLogClearClick;
		copyLogButton.Click += OnLogCopyClick;
		openLogFileButton.Click += OnLogOpenClick;
		UpdateLogSummary();
		base.PreviewKeyDown += OnWindowPreviewKeyDown;
	}

	public void Notify(string text)
	{
		AddLog(text, aba.ahi.aP());
		ShowToast(text);
		if (base.IsVisible && !base.IsActive && trayIcon != null && trayIcon.Visible)
		{
			trayIcon.ShowBalloonTip(5000, aba.ahi.E(), text, WF.ToolTipIcon.Warning);
		}
	}

	public void ShowToast(string text, string actionLabel, Action action)
	{
		ShowToast(text);
		toastAction = action;
		toastActionButton.Content = actionLabel;
		toastActionButton.Visibility = Visibility.Visible;
		toastTimer.Stop();
		toastTimer.Interval = TimeSpan.FromSeconds(7.0);
		toastTimer.Start();
	}

	public void ShowToast(string text)
	{
		toastAction = null;
		toastActionButton.Visibility = Visibility.Collapsed;
		toastTimer.Interval = TimeSpan.FromSeconds(4.5);
		toastText.Text = text;
		toast.Visibility = Visibility.Visible;
		if (App.Animations)
		{
			Ui.FadeIn(toast, 18.0, 260, 0);
		}
		toastTimer.Stop();
		toastTimer.Start();
		if (!base.IsVisible && trayIcon != null && trayIcon.Visible)
		{
			trayIcon.ShowBalloonTip(2500, aba.ahi.E(), text, WF.ToolTipIcon.Info);
		}
	}

	private void HideToast()
	{
		toastTimer.Stop();
		toast.Visibility = Visibility.Collapsed;
	}

	public bool Ask(string text, string title = "Rendara Tweaks")
	{
		return MessageBox.Show(this, text, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
	}

	public void ShowRestartBanner()
	{
		SetRestartBanner(show: true);
	}

	public void SetRestartBanner(bool show)
	{
		base.Dispatcher.BeginInvoke((Action)delegate
		{
			if (show)
			{
				restartBanner.Visibility = Visibility.Visible;
				Ui.FadeIn(restartBanner, -8.0, 240, 0);
			}
			else
			{
				restartBanner.Visibility = Visibility.Collapsed;
			}
		});
	}

	private void CreateTray()
	{
		trayIcon = new WF.NotifyIcon
		{
			Text = aba.ahi.E(),
			Visible = true
		};
		try
		{
			trayIcon.Icon = new System.Drawing.Icon(System.IO.Path.Combine(Assets.EngineDir, aba.ahi.bD()));
		}
		catch
		{
			trayIcon.Icon = System.Drawing.SystemIcons.Application;
		}
		WF.ContextMenuStrip contextMenuStrip = new WF.ContextMenuStrip();
		contextMenuStrip.Items.Add(aba.ahi.bd(), null, delegate
		{
			ShowFromTray();
		});
		contextMenuStrip.Items.Add(new WF.ToolStripSeparator());
		contextMenuStrip.Items.Add(aba.ahi.bE(), null, delegate
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				ShowFromTray();
				Actions.GameBoost();
			});
		});
		contextMenuStrip.Items.Add(aba.ahi.be(), null, delegate
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				Actions.FreeRam();
			});
		});
		WF.ToolStripMenuItem crosshair = new WF.ToolStripMenuItem(aba.ahi.bF());
		crosshair.Click += delegate
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				App.Set.Crosshair.On = !App.Set.Crosshair.On;
				App.Set.Save();
				OverlayManager.SetCrosshair(App.Set.Crosshair.On);
			});
		};
		WF.ToolStripMenuItem keys = new WF.ToolStripMenuItem(aba.ahi.bf());
		keys.Click += delegate
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				App.Set.Keys.On = !App.Set.Keys.On;
				App.Set.Save();
				OverlayManager.SetKeys(App.Set.Keys.On);
			});
		};
		contextMenuStrip.Items.Add(crosshair);
		contextMenuStrip.Items.Add(keys);
		contextMenuStrip.Opening += delegate
		{
			crosshair.Checked = App.Set.Crosshair.On;
			keys.Checked = App.Set.Keys.On;
		};
		contextMenuStrip.Items.Add(new WF.ToolStripSeparator());
		contextMenuStrip.Items.Add(aba.ahi.bG(), null, delegate
		{
			exiting = true;
			App.ExitApp();
		});
		trayIcon.ContextMenuStrip = contextMenuStrip;
		trayIcon.DoubleClick += delegate
		{
			ShowFromTray();
		};
	}

	public void DisposeTray()
	{
		if (trayIcon != null)
		{
			trayIcon.Visible = false;
			trayIcon.Dispose();
			trayIcon = null;
		}
	}

	public void StartHidden()
	{
		trayIcon.Visible = true;
	}

	private void ShowFromTray()
	{
		Show();
		base.WindowState = WindowState.Normal;
		Activate();
	}

	private void OnWindowClosing(object? sender, CancelEventArgs e)
	{
		if (exiting)
		{
			return;
		}
		if (App.Set.App.Tray && (OverlayManager.AnyOpen || App.Prof.Active.Count > 0 || App.Set.Profiles.Any((GameProfile p) => p.Enabled) || App.Det.Active))
		{
			e.Cancel = true;
			Hide();
			trayIcon.Visible = true;
			trayIcon.ShowBalloonTip(2500, aba.ahi.bg(), aba.ahi.bH(), WF.ToolTipIcon.Info);
			return;
		}
		if (App.Eng.Busy && !Ask(aba.ahi.bh(), aba.ahi.E()))
		{
			e.Cancel = true;
			return;
		}
		exiting = true;
		App.ExitApp();
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.34.0")]
	public void InitializeComponent()
	{
		if (!contentLoaded)
		{
			contentLoaded = true;
			Application.LoadComponent(this, new Uri(aba.ahi.bI(), UriKind.Relative));
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.34.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			rootGrid = (Grid)target;
			break;
		case 2:
			sidebarColumn = (ColumnDefinition)target;
			break;
		case 3:
			logoImage = (Image)target;
			break;
		case 4:
			brandPanel = (StackPanel)target;
			break;
		case 5:
			appTitleText = (TextBlock)target;
			break;
		case 6:
			profileCard = (Border)target;
			break;
		case 7:
			avatarBorder = (Border)target;
			break;
		case 8:
			avatarInitial = (TextBlock)target;
			break;
		case 9:
			profileInfoPanel = (StackPanel)target;
			break;
		case 10:
			profileNameText = (TextBlock)target;
			break;
		case 11:
			licenseText = (TextBlock)target;
			break;
		case 12:
			statusCard = (Border)target;
			break;
		case 13:
			statusDot = (Ellipse)target;
			break;
		case 14:
			statusText = (TextBlock)target;
			break;
		case 15:
			cpuTrack = (Grid)target;
			break;
		case 16:
			cpuBar = (Border)target;
			break;
		case 17:
			cpuText = (TextBlock)target;
			break;
		case 18:
			gpuTrack = (Grid)target;
			break;
		case 19:
			gpuBar = (Border)target;
			break;
		case 20:
			gpuText = (TextBlock)target;
			break;
		case 21:
			ramTrack = (Grid)target;
			break;
		case 22:
			ramBar = (Border)target;
			break;
		case 23:
			ramText = (TextBlock)target;
			break;
		case 24:
			fpsText = (TextBlock)target;
			break;
		case 25:
			navHighlight = (Border)target;
			break;
		case 26:
			navHighlightTransform = (TranslateTransform)target;
			break;
		case 27:
			navIndicator = (Border)target;
			break;
		case 28:
			navIndicatorTransform = (TranslateTransform)target;
			break;
		case 29:
			navPanel = (StackPanel)target;
			break;
		case 30:
			searchBox = (TextBox)target;
			break;
		case 31:
			searchPopup = (Popup)target;
			break;
		case 32:
			searchResults = (StackPanel)target;
			break;
		case 33:
			taskBadge = (Border)target;
			break;
		case 34:
			taskPulse = (Ellipse)target;
			break;
		case 35:
			taskText = (TextBlock)target;
			break;
		case 36:
			minimizeButton = (Button)target;
			break;
		case 37:
			maximizeButton = (Button)target;
			break;
		case 38:
			closeButton = (Button)target;
			break;
		case 39:
			restartBanner = (Border)target;
			break;
		case 40:
			restartButton = (Button)target;
			break;
		case 41:
			pageHost = (Grid)target;
			break;
		case 42:
			logPanel = (Border)target;
			break;
		case 43:
			logAllRadio = (RadioButton)target;
			break;
		case 44:
			logIssuesRadio = (RadioButton)target;
			break;
		case 45:
			logSummaryText = (TextBlock)target;
			break;
		case 46:
			copyLogButton = (Button)target;
			break;
		case 47:
			openLogFileButton = (Button)target;
			break;
		case 48:
			clearLogButton = (Button)target;
			break;
		case 49:
			closeLogButton = (Button)target;
			break;
		case 50:
			logScroller = (ScrollViewer)target;
			break;
		case 51:
			logList = (StackPanel)target;
			break;
		case 52:
			activityDot = (Ellipse)target;
			break;
		case 53:
			activityText = (TextBlock)target;
			break;
		case 54:
			activityProgress = (ProgressBar)target;
			break;
		case 55:
			logToggleButton = (Button)target;
			break;
		case 56:
			toast = (Border)target;
			break;
		case 57:
			toastTransform = (TranslateTransform)target;
			break;
		case 58:
			toastText = (TextBlock)target;
			break;
		case 59:
			toastActionButton = (Button)target;
			break;
		default:
			contentLoaded = true;
			break;
		}
	}

	private void ApplyDarkFrame(object sender, EventArgs e)
	{
		try
		{
			Native.DarkRounded(new WindowInteropHelper(this).Handle);
		}
		catch
		{
		}
	}

	private void OnWindowLoaded(object sender, RoutedEventArgs e)
	{
		AppLook.TintTree(this);
		if (App.Animations)
		{
			rootGrid.Opacity = 0.0;
			EasingFunctionBase easingFunction = new CubicEase
			{
				EasingMode = EasingMode.EaseOut
			};
			rootGrid.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1.0, TimeSpan.FromMilliseconds(320.0))
			{
				EasingFunction = easingFunction
			});
		}
		Navigate(aba.ahi.Bj());
		SetCollapsed(App.Set.App.Collapsed, false);
		RefreshSideProfile();
	}

	private void OnWindowStateChanged(object? sender, EventArgs e)
	{
		FitMaximized();
		base.Dispatcher.BeginInvoke(new Action(FitMaximized), DispatcherPriority.Loaded);
	}

	private void OnMinimizeClick(object sender, RoutedEventArgs e)
	{
		base.WindowState = WindowState.Minimized;
	}

	private void OnMaximizeClick(object sender, RoutedEventArgs e)
	{
		base.WindowState = ((base.WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized);
	}

	private void OnCloseClick(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void OnProfileClick(object sender, MouseButtonEventArgs e)
	{
		Navigate(aba.ahi.Cc());
	}

	private void OnProfileEnter(object sender, MouseEventArgs e)
	{
		profileCard.Background = Ui.B(aba.ahi.CD());
	}

	private void OnProfileLeave(object sender, MouseEventArgs e)
	{
		profileCard.Background = Ui.B(aba.ahi.Cd());
	}

	private void OnLogToggleClick(object sender, RoutedEventArgs e)
	{
		ToggleLog();
	}

	private void OnTaskBadgeClick(object sender, MouseButtonEventArgs e)
	{
		if (OptimizeProgress.Current != null)
		{
			OptimizeProgress.Current.Restore();
		}
		else
		{
			ToggleLog(true);
		}
	}

	private void OnRestartClick(object sender, RoutedEventArgs e)
	{
		if (Ask(aba.ahi.CE(), aba.ahi.E()))
		{
			Process.Start(new ProcessStartInfo(aba.ahi.Ce(), aba.ahi.CF())
			{
				CreateNoWindow = true,
				UseShellExecute = false
			});
		}
	}

	private void OnToastTimerTick(object? sender, EventArgs e)
	{
		HideToast();
	}

	private void OnToastActionClick(object sender, RoutedEventArgs e)
	{
		Action action = toastAction;
		toastAction = null;
		HideToast();
		action?.Invoke();
	}

	private void OnTickTimer(object? sender, EventArgs e)
	{
		OnTick();
	}

	private void OnTaskStarted(string title)
	{
		base.Dispatcher.BeginInvoke((Action)delegate
		{
			taskBadge.Visibility = Visibility.Visible;
			taskText.Text = title + ((App.Eng.Queued > 1) ? (aba.ahi.Nf() + (App.Eng.Queued - 1) + aba.ahi.fk()) : aba.ahi.a());
			activityProgress.Visibility = Visibility.Visible;
			activityProgress.Value = 0.0;
			activityDot.Fill = Ui.B(aba.ahi.BG());
			AddLog(aba.ahi.NG() + title, aba.ahi.Bs());
			SetTaskPulse(true);
		});
	}

	private void OnTaskFinished(string title, bool succeeded)
	{
		base.Dispatcher.BeginInvoke((Action)delegate
		{
			if (App.Eng.Queued == 0)
			{
				taskBadge.Visibility = Visibility.Collapsed;
				activityProgress.Visibility = Visibility.Hidden;
				activityDot.Fill = Ui.B(aba.ahi.Bm());
				activityText.Text = (succeeded ? aba.ahi.NH() : aba.ahi.Ng());
				SetTaskPulse(false);
			}
		});
	}

	private void OnActLogLine(string text, string level)
	{
		base.Dispatcher.BeginInvoke((Action)delegate
		{
			AddLog(text, level);
		});
	}

	private void OnReadLogLine(string text, string level)
	{
		if (level == aba.ahi.Br())
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				AddLog(text, level);
			});
		}
	}

	private void OnProgress(double percent, string status)
	{
		base.Dispatcher.BeginInvoke((Action)delegate
		{
			activityProgress.Value = percent;
			if (!string.IsNullOrEmpty(status))
			{
				activityText.Text = status;
			}
		});
	}

	private DispatcherOperation OnReadReady(Task<bool> ready)
	{
		return base.Dispatcher.BeginInvoke((Action)delegate
		{
			if (App.Eng.Queued == 0)
			{
				activityText.Text = (ready.Result ? aba.ahi.NH() : aba.ahi.Nh());
			}
		});
	}

	private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
	{
		UpdateSearch();
	}

	private void OnSearchFocus(object sender, KeyboardFocusChangedEventArgs e)
	{
		if (searchBox.Text.Length > 0)
		{
			UpdateSearch();
		}
	}

	private void OnSearchKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Escape)
		{
			searchBox.Text = aba.ahi.a();
			searchPopup.IsOpen = false;
		}
		else if (e.Key == Key.Return && searchResults.Children.Count > 0)
		{
			(searchResults.Children[0] as Button)?.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
		}
	}

	private void OnLogAllChecked(object sender, RoutedEventArgs e)
	{
		ApplyLogFilter();
	}

	private void OnLogIssuesChecked(object sender, RoutedEventArgs e)
	{
		ApplyLogFilter();
	}

	private void OnLogCloseClick(object sender, RoutedEventArgs e)
	{
		ToggleLog(false);
	}

	private void OnLogClearClick(object sender, RoutedEventArgs e)
	{
		logEntries.Clear();
		logList.Children.Clear();
		issueCount = 0;
		UpdateLogSummary();
	}

	private void OnLogCopyClick(object sender, RoutedEventArgs e)
	{
		bool filter = logIssuesRadio.IsChecked.GetValueOrDefault();
		string text = string.Join(Environment.NewLine, logEntries.Where((LogEntry entry) => !filter || IsIssue(entry.Level)).Select((LogEntry entry) => aba.ahi.Lj() + entry.Time.ToString(aba.ahi.LK()) + aba.ahi.Lk() + entry.Text));
		try
		{
			Clipboard.SetText((text.Length > 0) ? text : aba.ahi.D());
			ShowToast(aba.ahi.Cf());
		}
		catch (Exception ex)
		{
			ShowToast(aba.ahi.CG() + ex.Message);
		}
	}

	private void OnLogOpenClick(object sender, RoutedEventArgs e)
	{
		try
		{
			Process.Start(new ProcessStartInfo(Log.Path)
			{
				UseShellExecute = true
			});
		}
		catch (Exception ex)
		{
			ShowToast(aba.ahi.Cg() + ex.Message);
		}
	}

	private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
	{
		bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
		if (ctrl && (e.Key == Key.K || e.Key == Key.F))
		{
			searchBox.Focus();
			searchBox.SelectAll();
			e.Handled = true;
		}
		else if (ctrl && e.Key == Key.L)
		{
			ToggleLog();
			e.Handled = true;
		}
		else if (e.Key == Key.Escape && !searchBox.IsKeyboardFocused && logPanel.Visibility == Visibility.Visible)
		{
			ToggleLog(false);
			e.Handled = true;
		}
	}

	private sealed class LogEntry
	{
		public DateTime Time;

		public string Text;

		public string Level;

		public FrameworkElement Row;
	}
}
