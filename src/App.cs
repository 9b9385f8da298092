using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Rendara.Core;
using Rendara.Licensing;
using Rendara.Overlays;
using Rendara.Pages;
using Velopack;

namespace Rendara;

public partial class App : Application
{
    public static string ExeDir = null!;
    public static Settings Set = null!;
    public static Engine Eng = null!;
    public static readonly bool DetectedWin11 =
        Environment.OSVersion.Version.Build >= 22000;

    public static bool Win11Now()
    {
        var w = Set?.App?.WinVersion ?? "";
        if (w == "11") return true;
        if (w == "10") return false;
        return DetectedWin11;
    }

    public static void SetWinVersion(bool win11)
    {
        bool was = Win11Now();
        Set.App.WinVersion = win11 ? "11" : "10";
        Set.Save();
        if (was != win11) Restart();
    }
    public static Stats St = null!;
    public static StatsSnapshot TickSnap = null!;
    public static SessionTracker Sess = null!;
    public static Alerts Al = null!;
    public static FpsMonitor Fps = null!;
    public static StutterDetective Det = null!;
    public static Media Med = null!;
    public static ProfileWatcher Prof = null!;
    public static MainWindow Win = null!;
    public static JsonElement Catalog;
    public static List<Tweak> Tweaks = new();
    public static List<JsonElement> CleanItems = new();
    public static bool StatesLoaded;
    public static bool EngineSlow;
    public static string? EngineError;
    public static string Vendor = "";
    public static bool IsLaptop;
    public static bool IsWin11;
    private static System.Threading.Mutex? instanceMutex;

    public static event Action? CatalogLoaded;
    public static event Action? StatesChanged;
    public static event Action? GameSetupsChanged;
    public static void RaiseGameSetupsChanged() => GameSetupsChanged?.Invoke();
    public static event Action? HistoryChanged;
    private static int fpsUsers;
    private static int refreshing;
    private static int refreshAgain;
    private static bool fpsSuspended;
    public static bool Animations = true;

    public static int Score
    {
        get
        {
            var counted = Tweaks.Where(i => i.Show && !i.Excluded).ToList();
            double total = counted.Sum(Weight);
            if (total <= 0) return 100;
            int pct = (int)Math.Floor(counted.Where(i => i.Active).Sum(Weight) * 100 / total);
            return pct == 100 && counted.Any(i => !i.Active) ? 99 : pct;
        }
    }

    private static double Weight(Tweak i)
    {
        if (i.Rec) return 3;
        return i.Level == "easy" ? 1 : 2;
    }

    public static int MissingRec => Tweaks.Count(i => i.InFull && !i.Active);
    public static int MissingAll => Tweaks.Count(i => i.Show && !i.Excluded && !i.Active);

    public static bool IsExcluded(string id)
    {
        if (Set == null || id == null) return false;
        if (Set.App.Excluded.Contains(id)) return true;
        if (Set.App.Included.Contains(id)) return false;
        return Tweaks.FirstOrDefault(i => i.Id == id)?.NoFull == true;
    }

    public static void SetExcluded(string id, bool excluded)
    {
        Set.App.Excluded.RemoveAll(i => i == id);
        Set.App.Included.RemoveAll(i => i == id);
        bool excludedByDefault = Tweaks.FirstOrDefault(i => i.Id == id)?.NoFull == true;
        if (excluded && !excludedByDefault) Set.App.Excluded.Add(id);
        else if (!excluded && excludedByDefault) Set.App.Included.Add(id);
        Set.Save();
        StatesChanged?.Invoke();
    }

    [STAThread]
    public static int Main(string[] args)
    {
        try { VelopackApp.Build().Run(); } catch { }
        if (!IsAdmin())
        {
            try
            {
                Process.Start(new ProcessStartInfo(Environment.ProcessPath!)
                {
                    UseShellExecute = true,
                    Verb = "runas",
                    Arguments = string.Join(" ", args.Select(i => "\"" + i.Replace("\"", "") + "\"")),
                    WorkingDirectory = AppContext.BaseDirectory
                });
                return 0;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                MessageBox.Show("Rendara needs administrator rights to manage the Xbox Game Bar, services and drivers. Run it again and choose Yes to allow.",
                                "Rendara");
                return 1;
            }
        }

        var app = new App();
        app.InitializeComponent();
        return app.Run();
    }

    private static bool IsAdmin()
    {
        try
        {
            using var id = WindowsIdentity.GetCurrent();
            return new WindowsPrincipal(id).IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch { return false; }
    }

    // stable identity of the current boot, in whole minutes
    public static long BootStamp()
        => (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - Environment.TickCount64 / 1000) / 60;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        bool restarting = e.Args.Any(a => a.Equals("--restarting", StringComparison.OrdinalIgnoreCase));
        instanceMutex = new System.Threading.Mutex(false, "Local\\Rendara.SingleInstance");
        bool got;
        try { got = instanceMutex.WaitOne(restarting ? 10000 : 0); }
        catch (System.Threading.AbandonedMutexException) { got = true; }
        if (!got)
        {
            MessageBox.Show("Rendara is already running. Check the tray icon near the clock.",
                            "Rendara");
            Shutdown();
            return;
        }

        ExeDir = AppContext.BaseDirectory;
        // local data lives in the protected ProgramData folder. Loose DLLs in the user
        // folder were a DLL-hijack path into this elevated process, so scripts
        // are written fresh from the app into a random-named subfolder
        Assets.DataDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Rendara");
        Assets.Wipe();
        Assets.NewEngineDir();
        List<string> acl;
        try { acl = SecureDir.Harden(Assets.DataDir, new[] { @"BUILTIN\Users" }); }
        catch (Exception ex)
        {
            MessageBox.Show("Rendara could not protect its data folder " + Assets.DataDir + ": " +
                            ex.Message + "\n\nContact support if this keeps happening.", "Rendara");
            Shutdown();
            return;
        }
        Log.Path = System.IO.Path.Combine(Assets.DataDir, "Rendara.log");
        try
        {
            if (System.IO.File.Exists(Log.Path) && new System.IO.FileInfo(Log.Path).Length > 2 * 1048576)
                System.IO.File.Delete(Log.Path);
            // a log left in the app folder is removed too
            string oldLog = System.IO.Path.Combine(ExeDir, "Rendara.log");
            if (System.IO.File.Exists(oldLog)) System.IO.File.Delete(oldLog);
        }
        catch { }
        Log.Write("Rendara starting");
        foreach (var entry in acl) Log.Write("Data folder ACL: " + entry);

        DispatcherUnhandledException += (s, e) =>
        {
            Log.Write("UI error: " + e.Exception?.ToString());
            e.Handled = true;
            Toast("Something went wrong, but Rendara kept running. Contact support if this keeps happening.");
        };
        AppDomain.CurrentDomain.UnhandledException += (s, e) => Log.Write("Fatal error: " + e.ExceptionObject);
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) =>
        {
            // e.Exception is an AggregateException that wraps the real cause,
            // so unwrap it or the log reads "One or more errors occurred."
            Log.Write("Background error: " + Log.Describe(e.Exception));
            e.SetObserved();
        };

        Environment.SetEnvironmentVariable("RENDARA_SELF", Environment.ProcessPath!);
        Settings.FilePath = System.IO.Path.Combine(Assets.DataDir, "settings.json");
        Set = Settings.Load();
        long boot = BootStamp();
        if (Math.Abs(Set.App.RestartBootStamp - boot) > 1)
        {
            Set.App.RestartBootStamp = boot;
            if (Set.App.PendingRestart.Count > 0) { Set.App.PendingRestart.Clear(); }
            Set.Save();
        }
        Animations = Set.App.Animations;
        DisplayColor.ApplySaved(Set.Display);
        try { AppLook.SetAccent(Set.Accent); AppLook.LoadThemeForAccent(); }
        catch (Exception ex) { AppLook.SetAccent("orange"); Log.Write("Theme load failed: " + Log.Describe(ex)); }
        try { AppLook.Prepare(Set.App); }
        catch (Exception ex) { Log.Write("Appearance load failed: " + Log.Describe(ex)); }
        if (Update.CheckAndApply()) return; // updating, process restarts

        SignatureRecheck.Start();

        if (!Gate()) { Shutdown(); return; }

        if (!License.HasValidOfflineLease())
        {
            MessageBox.Show("A license check is required before Rendara can start. Connect to the internet and try again.", "Rendara");
            Shutdown();
            return;
        }

        try { Assets.Extract(); }
        catch (Exception ex) { Log.Write("Asset extraction failed: " + ex); }
        Eng = new Engine();
        Eng.Start();
        St = new Stats(); St.Start();
        Sess = new SessionTracker(); Sess.Start();
        CatalogLoaded += () => Sess.RefreshGames();
        var sched = new Scheduler();
        sched.Start();
        sched.Did += m => Dispatcher.BeginInvoke(new Action(() => {
            Win?.AddLog(m, "schedule");
            Win?.ShowToast(m);
        }));
        Al = new Alerts(); Al.Start();
        Al.Raised += m => Dispatcher.BeginInvoke(new Action(() => Win?.Notify(m)));
        Sess.Ended += r => Win?.ShowToast(r.Game + ": " + Math.Round(r.Minutes) + " min, avg " +
                                          Math.Round(r.AvgFps) + " FPS",
                                          "Sessions", () => Win.Navigate("gaming"));
        Med = new Media(); Med.Start();
        Fps = new FpsMonitor();
        Det = new StutterDetective();
        Prof = new ProfileWatcher(() => Set, Eng);
        Prof.Start();
        Prof.Notify += m => Dispatcher.BeginInvoke(new Action(() => Toast(m)));
        Eng.Changed += () => RefreshStates();

        bool startup = e.Args.Any(i => i.Equals("--startup", StringComparison.OrdinalIgnoreCase));
        Win = new MainWindow();
        GameIcons.Loaded += RaiseGameSetupsChanged;
        CatalogLoaded += () => GameIcons.Start(Dispatcher);
        try { AppLook.Apply(); } catch (Exception ex) { Log.Write("Appearance load failed: " + Log.Describe(ex)); }
        if (startup) Win.StartHidden(); else Win.Show();
        LoadCatalog();

        if (Set.App.Detective) StartDetective();
    }

    // identify the user from their saved license key, or ask
    private bool Gate()
    {
        License.Startup st; string? failed;
        try { (st, failed) = Task.Run(License.CheckAsync).GetAwaiter().GetResult(); }
        catch (Exception ex) { Log.Write("License startup failed: " + Log.Describe(ex)); st = License.Startup.NeedKey; failed = null; }

        bool linkCue = DiscordAuth.IsConfigured && !DiscordAuth.Linked;
        if (st == License.Startup.Active)
        {
            if (linkCue && !new LicenseWindow(null, discordStep: true, keyStep: false).ShowDialog().GetValueOrDefault())
                return false;
            License.StartWatch(OnRevoked);
            return true;
        }

        var win = new LicenseWindow(st == License.Startup.Invalid ? failed : null, discordStep: linkCue, keyStep: true);
        bool? ok = win.ShowDialog();
        if (ok == true)
        {
            License.StartWatch(OnRevoked);
            return true;
        }
        return false;
    }

    private void OnRevoked(string reason)
    {
        Dispatcher.BeginInvoke(new Action(() =>
        {
            // Block every window before any shutdown work, so that nothing stays
            // clickable.
            try
            {
                foreach (Window w in Windows) { w.IsEnabled = false; w.Hide(); }
            }
            catch (Exception ex) { Log.Write("Revocation lockdown: " + Log.Describe(ex)); }
            // if the dialog is not closed within a minute, the process ends anyway
            var guard = new System.Threading.Timer(_ =>
            {
                TryStop("FPS overlay", () => Fps?.Stop());
                TryStop("engine", () => Eng?.Shutdown());
                TryStop("settings", () => Set?.Save());
                Log.Write("Revocation: forced exit after timeout");
                Native.ExitProcessNow(0);
            }, null, 60000, System.Threading.Timeout.Infinite);
            try { MessageBox.Show((string.IsNullOrEmpty(reason) ? "This license is no longer valid." : reason) + " The program will now close.", "Rendara"); } catch { }
            GC.KeepAlive(guard);
            Shutdown();
        }));
        TryStop("engine", () => Eng?.Shutdown());
        TryStop("asset folder", () => Assets.Wipe());
    }

    protected override void OnExit(ExitEventArgs e)
    {
        TryStop("CPU stats", () => St?.Stop());
        TryStop("media", () => Med?.Stop());
        TryStop("profiles", () => Prof?.Stop());
        TryStop("FPS overlay", () => Fps?.Stop());
        TryStop("engine", () => Eng?.Shutdown());
        TryStop("settings", () => Set?.Save());
        TryStop("asset folder", () => Assets.Wipe());
        Log.Write("Rendara exiting");
        base.OnExit(e);
        Native.ExitProcessNow(e.ApplicationExitCode);
    }

    private static void TryStop(string name, Action stop)
    {
        try { stop(); } catch (Exception ex) { Log.Write("Shutdown: stopping " + name + " failed: " + Log.Describe(ex)); }
    }

    public static void Toast(string text)
    {
        if (Win != null) Win.ShowToast(text);
    }

    public static async void RefreshStates()
    {
        if (Interlocked.CompareExchange(ref refreshing, 1, 0) == 1)
        {
            Interlocked.Exchange(ref refreshAgain, 1);
            return;
        }
        try
        {
            while (true)
            {
                Interlocked.Exchange(ref refreshAgain, 0);
                var st = await Eng.Query("state");
                var states = J.P(st, "tweaks");
                await Application.Current.Dispatcher.InvokeAsync(() => ApplyStates(states));
                if (Interlocked.Exchange(ref refreshAgain, 0) != 1) break;
            }
        }
        catch (Exception ex)
        {
            Log.Write("State refresh: " + Log.Describe(ex));
        }
        finally { Interlocked.Exchange(ref refreshing, 0); }
        if (Volatile.Read(ref refreshAgain) == 1) RefreshStates();   // asked for after the loop's last check
    }

    private static void ApplyStates(JsonElement states)
    {
        foreach (var i in Tweaks)
            if (!i.Busy)
                i.Active = states.ValueKind == JsonValueKind.Object &&
                           states.TryGetProperty(i.Id, out var v) && v.ValueKind == JsonValueKind.True;
        bool first = !StatesLoaded;
        StatesLoaded = true;
        StatesChanged?.Invoke();
        if (first)
        {
            try { Welcome.ShowIfFirstRun(); }
            catch (Exception ex) { Log.Write("Welcome cue failed: " + Log.Describe(ex)); }
        }
    }

    // flag the engine as slow when no states arrived within 15 seconds
    private static async void WatchEngineSlow()
    {
        await Task.Delay(15000);
        if (!StatesLoaded && EngineError == null)
        {
            EngineSlow = true;
            Log.Write("Engine results were slow. Restart offers recovery; timeouts may be transient.");
            StatesChanged?.Invoke();
        }
    }

    private static async void LoadCatalog()
    {
        WatchEngineSlow();
        try
        {
            Catalog = await Eng.Query("catalog", new { win11 = Win11Now() });
            Vendor = J.S(Catalog, "vendor") ?? "";
            IsLaptop = J.B(Catalog, "laptop");
            IsWin11 = J.B(Catalog, "win11");
            Tweaks = J.A(Catalog, "tweaks").Select(ToTweak).ToList();
            CleanItems = J.A(Catalog, "clean");
            int shown = Tweaks.Count(i => i.Show);
            Log.Write("Catalog: " + Tweaks.Count + " tweaks, " + shown + " shown" +
                      (shown < Tweaks.Count ? ", reasons " + string.Join(", ",
                      Tweaks.Where(i => !i.Show).Select(i => i.Id)) : ""));
            CatalogLoaded?.Invoke();
            RefreshStates();
        }
        catch (Exception ex)
        {
            Log.Write("Catalog: " + ex.Message);
            EngineError = ex.Message;
            StatesChanged?.Invoke();
            Toast("Rendara could not communicate with its tweak engine: " + ex.Message);
        }
    }

    private static Tweak ToTweak(JsonElement i) => new()
    {
        Id = J.S(i, "id") ?? "",
        Cat = J.S(i, "cat") ?? "",
        Name = J.S(i, "name") ?? "",
        Desc = J.S(i, "desc") ?? "",
        Level = J.S(i, "level") ?? "",
        Rec = J.B(i, "rec"),
        Reboot = J.B(i, "reboot"),
        Show = J.B(i, "show"),
        Why = J.S(i, "why") ?? "",
        NoFull = J.B(i, "noFull")
    };

    // returns true while a restart is pending
    public static async Task<bool> SetTweaks(IEnumerable<string> ids, bool on, string title = null)
    {
        var set = Tweaks.Where(i => ids.Contains(i.Id) && !i.Busy).ToList();
        var changed = set.Select(i => i.Id).ToList();
        if (changed.Count == 0) return false;
        foreach (var i in set) i.Busy = true;
        StatesChanged?.Invoke();
        try
        {
            var r = await Eng.Do(title ?? ((on ? "Turning on " : "Reverting ") +
                (changed.Count == 1 ? set[0].Name : changed.Count + " tweaks")), "tweaks",
                new Dictionary<string, object>
            {
                ["ids"] = changed,
                ["value"] = on ? "on" : "off"
            });
            var failed = new List<string>();
            var notes = new List<string>();
            var written = new List<Tweak>();
            foreach (var row in J.A(r, "results"))
            {
                var tw = set.FirstOrDefault(i => i.Id == J.S(row, "id"));
                if (tw == null) continue;
                bool before = tw.Active;
                tw.Failed = !J.B(row, "ok");
                tw.Error = J.S(row, "error");
                var note = J.S(row, "note");
                if (!string.IsNullOrEmpty(note)) notes.Add(tw.Name + ": " + note);
                string verify = J.S(row, "verify");
                if ((verify == "active" && !before && on) || (verify == "reverted" && before && !on))
                    written.Add(tw);
                switch (J.S(row, "verify"))
                {
                    case "active": tw.Active = true; break;
                    case "reverted": tw.Active = false; break;
                    case "set": tw.Active = on; break;
                }
                if (tw.Failed) failed.Add(tw.Name + ": " + tw.Error);
            }

            foreach (var tw in written)
                Set.History.Insert(0, new HistoryEntry { At = DateTime.Now, Id = tw.Id, Name = tw.Name, On = on });
            if (written.Count > 0)
            {
                if (Set.History.Count > 300) Set.History.RemoveRange(300, Set.History.Count - 300);
                Set.Save();
                HistoryChanged?.Invoke();
            }

            if (failed.Count == 1) Toast("Could not change " + failed[0]);
            else if (failed.Count > 1) Toast(failed.Count + " tweaks could not be changed. Check Settings for details, then try again.");
            else if (notes.Count == 1) Toast(notes[0]);
            else if (notes.Count > 1) Toast(notes.Count + " tweaks skipped items already in the target state.");
            else if (written.Count == 1 && title == null) Win?.ShowToast(written[0].Name + (on ? " turned on" : " reverted"),
                     "Undo", () => SetTweaks(new[] { written[0].Id }, !on));

            bool restart = false;
            foreach (var i in written)
                if (i.Reboot)
                {
                    if (Set.App.PendingRestart.Contains(i.Id)) Set.App.PendingRestart.Remove(i.Id);
                    else Set.App.PendingRestart.Add(i.Id);
                    restart = true;
                }
            if (restart) Set.Save();
            bool needRestart = Set.App.PendingRestart.Count > 0;
            Win?.SetRestartBanner(needRestart);
            return needRestart;
        }
        catch (Exception ex)
        {
            foreach (var i in set) { i.Failed = true; i.Error = ex.Message; }
            Toast("Rendara could not apply the change: " + ex.Message);
            return false;
        }
        finally
        {
            foreach (var i in set) i.Busy = false;
            StatesChanged?.Invoke();
            RefreshStates();
        }
    }

    public static void SuspendFps(bool suspend)
    {
        fpsSuspended = suspend;
        if (suspend) { if (Fps.Running) Fps.Stop(); }
        else if (fpsUsers > 0 && !Fps.Running) StartFps();
    }

    private static void StartFps()
    {
        string script = System.IO.Path.Combine(Assets.EngineDir, "fpsmon.ps1");
        if (!System.IO.File.Exists(script))
        {
            Log.Write("fpsmon.ps1 missing, restoring");
            if (!Assets.Restore("fpsmon.ps1")) Log.Write("fpsmon.ps1 still missing, restore failed");
        }
        Fps.Start(script);
    }

    // something independent asked for live FPS; keep monitoring while any consumer is active
    public static void UseFps(bool use)
    {
        fpsUsers = Math.Max(0, fpsUsers + (use ? 1 : -1));
        if (fpsSuspended) { if (Fps.Running) Fps.Stop(); return; }
        if (fpsUsers > 0 && !Fps.Running) StartFps();
        else if (fpsUsers == 0 && Fps.Running) Fps.Stop();
    }

    // the stutter detective needs live FPS, so it keeps the FPS monitor running
    public static void StartDetective()
    {
        UseFps(true);
        Det.Start(Fps);
        Set.App.Detective = true;
        Set.Save();
    }

    public static void StopDetective()
    {
        Det.Stop(Fps);
        UseFps(false);
        Set.App.Detective = false;
        Set.Save();
    }

    public static void Restart()
    {
        try { Process.Start(new ProcessStartInfo(Environment.ProcessPath!, "--restarting") { UseShellExecute = false }); }
        catch (Exception ex) { Toast("Could not restart Rendara: " + ex.Message); return; }
        ExitApp();
    }

    public static void ExitApp()
    {
        try { OverlayManager.CloseAll(); } catch { }
        try { Win?.DisposeTray(); } catch { }
        Application.Current.Shutdown();
    }
}
