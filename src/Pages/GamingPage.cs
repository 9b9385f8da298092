/*
 * Builds a page that shows GPU driver status and live GPU readings, manages per-game profiles with
 * tuning options and CPU core selection, lists a game library held by App.Eng, and shows recent
 * play sessions. Build creates the controls and keeps the containers in fields, and each Render
 * method later clears and refills its own container. Tick refreshes the readings from
 * App.St.Latest. Profile edits go straight to App.Set and are saved at once. Library edits go
 * through App.Eng.Do and are followed by Load, which queries the library again and redraws it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Rendara.Core;
using Microsoft.Win32;

namespace Rendara.Pages;

/// <summary>
/// Page with a key, title, subtitle and icon. Build lays it out, Tick is polled for live values,
/// and OnShow rescans running apps for suggestions.
/// </summary>
public sealed class GamingPage : KPage
{
    public override string Key => Strings.El("CDxZ");
    public override string Title => Strings.El("Cdxu");
    public override string Subtitle => Strings.El("Cdx6");
    public override string Icon => Strings.El("FZRZ6");
    /// <summary>
    /// Maps each short key of the tuning grid to its value text. Tick writes by these same eight
    /// keys, so a key missing from Build would throw a KeyNotFoundException there.
    /// </summary>
    private readonly Dictionary<string,TextBlock> _gpu = new();
    private TextBlock _driverBrand=null!,_driverVer=null!,_driverAge=null!;
    private StackPanel _profiles=null!;
    private TextBox _exe=null!;
    private WrapPanel _suggest=null!;
    /// <summary>
    /// Stamp of the last sample drawn. Tick leaves the page untouched while the sample's stamp
    /// equals this value.
    /// </summary>
    private long _lastStamp;
    private StackPanel _sessions=null!;
    private StackPanel _library=null!;
    /// <summary>
    /// Executable names that AddProfile refuses. They are compared case-insensitively against the
    /// typed name after its suffix is stripped.
    /// </summary>
    private static readonly HashSet<string> _launchers = new(StringComparer.OrdinalIgnoreCase)
    {
        Strings.El("TBdRUVZY"),Strings.El("TAJQVFY="),Strings.El("KBdRU1Q="),Strings.El("UlNQSl8="),Strings.El("Ug5RXw=="),
        Strings.El("YhgXOQwJ"),Strings.El("WhgaOQ0I"),Strings.El("USh/NBYO"),Strings.El("BRknKQxTAg=="),Strings.El("Shk9IypSDls="),
        Strings.El("WRk/Jz5fAA=="),Strings.El("FBoqMRpRGQ=="),Strings.El("VC8mOytUDQ=="),Strings.El("BQwQHFAlIg=="),
        Strings.El("WBoiJCBfAwA="),Strings.El("VRoqKA1XFA=="),
        Strings.El("UARfBQRO"),Strings.El("BRA2Pw1CBw=="),Strings.El("UQ0nKT1AAg=="),
        Strings.El("SBo/JCFBHww="),Strings.El("Vhg2AxxZBg=="),Strings.El("UAhaCwxA"),Strings.El("Bh0AHEIuNg=="),Strings.El("AxsAOUU7MQ==")
    };

    /// <summary>
    /// Field order matters: every container field is assigned before the first Render call that
    /// writes into it, and the event handlers are attached only after the controls they touch
    /// exist.
    /// </summary>
    public override void Build()
    {
        // game + driver status overview
        Header();
        // Starts with the same placeholder the GPU cells use, until RenderCatalog fills it in.
        _driverBrand = Ui.Text(Strings.El("AwMZAR8UBwo="), 19, null, true);
        _driverBrand.FontFamily = Ui.Res<System.Windows.Media.FontFamily>(Strings.El("bAoFCgQTAlINAR0BEhAHBxsDFAQfAA0VAwNHBBsTF1cDBxYEVA=="));
        _driverVer = Ui.M(Ui.Muted(Strings.El(""), 12.5), top: 3);
        _driverAge = Ui.M(Ui.Text(Strings.El(""), 12.5, Ui.MutedKey, wrap: true), top: 10);
        // Four columns with eight cells gives two rows of readings.
        var tuneGrid = new UniformGrid { Columns = 4, Margin = new Thickness(0, 18, 0, 0) };
        // Each key becomes its own upper-cased label, and its value text is stored in _gpu under
        // the same key.
        foreach (var k in new[]{Strings.El("Og=="),Strings.El("PAo="),Strings.El("ARk="),Strings.El("BBI="),Strings.El("FA0="),Strings.El("EAA="),Strings.El("GhQ="),Strings.El("GhU=")})
        {
            var v = Ui.Text(Strings.El("AwMZAR8UBwo="), 17, Ui.TextKey, bold: true);
            _gpu[k] = v;
            tuneGrid.Children.Add(Ui.M(Ui.Stack(Ui.Muted(k.ToUpperInvariant(),10.5), Ui.M(v,top:3)), bottom:12));
        }

        // Three-column header row: a fixed-size icon tile, the driver name and version in the star
        // column, and a button in column 2 that opens the driver page.
        Root.Children.Add(Ui.Hero(Ui.Stack(
            Ui.Add(Ui.Cols(Strings.El("CBU="),Strings.El("FBUyAxsSAgoLAx4="),Strings.El("CBU=")),
                new Border{Width=54,Height=54,CornerRadius=new CornerRadius(15),
                   Background=Ui.Res<Brush>(Strings.El("TgkyPx8UBwoa08nVrtHU")),
                   Child= Ui.Glyph(Strings.El("AA8WHl9Be2Utfg=="),22,Ui.Cyan), Margin=new Thickness(0,0,18,0)},
                Ui.At(Ui.VC(Ui.Stack(_driverBrand,_driverVer)),1,0),
                Ui.At(Ui.VC(Ui.Btn(Strings.El("XgwQGwJfFlUCBxM="),"AccentButton",()=>Actions.GpuDriverPage())),2,0)),
            _driverAge,
            tuneGrid)));


        _profiles = new StackPanel();
        _exe = new TextBox{
            Style=Ui.St(Strings.El("VA0AGw9XBz4ECAM=")), Tag=Strings.El("XRUKHR88BhkGCw5BABIDBRENBxNJZ0ILWA8DBENzNilYRw=="), Width=230, Margin=new Thickness(0,0,8,0), VerticalAlignment=VerticalAlignment.Center};
        _suggest = new WrapPanel{ Margin=new Thickness(0,0,0,12) };
        // The button reads _exe through AddProfile, so typing a name and pressing it is the same
        // as clicking a suggestion.
        var addRow = Ui.HStack(_exe,
            Ui.Btn(Strings.El("XRUKHR88BhkGC0M="), "AccentButton", AddProfile));
        var customCard = Ui.Card(Ui.Stack(
            Ui.Add(Ui.Cols(Strings.El("FBUyAxsSAgoLAx4="),Strings.El("CBU=")),
                Ui.Stack(Ui.H2(Strings.El("FzgzGDM8PBgDEBcYPRAHDA==")), Ui.M(Ui.Muted(Strings.El("FzgzGDM0AQgAFVUVBw8ABw0YAxQS"), 12.5),top:3,right:30,bottom:14)),
                Ui.At(Ui.VC(addRow),1,0)),
            _suggest, _profiles));
        Root.Children.Add(Ui.M(customCard,top:14));

        _library = new StackPanel();
        Root.Children.Add(Ui.M(Ui.Card(Ui.Stack(
            Ui.Add(Ui.Cols(Strings.El("FBUyAxsSAgoLAx4="),Strings.El("CBU=")),
                Ui.Stack(Ui.H2(Strings.El("AQwAERQSGBcAHQ==")), Ui.M(Ui.Muted(Strings.El("FzgzGDM8PBgDEEMKFxARBxs5AA=="), 12.5),top:3,right:30,bottom:14)),
                Ui.At(Ui.VC(Ui.HStack(
                    Ui.M(Ui.Btn(Strings.El("AQwAERQSGBcAHTU="),"SoftButton",ScanLibrary),right:8),
                    Ui.Btn(Strings.El("AxgRGBgfHB0YBg=="),"SoftButton",AddLibraryFolders))),1,0)),
            _library)),top:14));

        // session history -- what was played, how it ran, thermals
        _sessions = new StackPanel();
        Root.Children.Add(Ui.M(Ui.Card(Ui.Stack(
            Ui.H2(Strings.El("CR4QFBszPQQTEg==")),
            Ui.M(Ui.Muted(Strings.El("CR4QFBtdABMEHAE5DhgFGQ=="), 12.5),top:3,right:30,bottom:14),
            _sessions)),top:14));
        // Draws once now, then again each time App.Sess raises Ended.
        RenderSessions();
        App.Sess.Ended += s => RenderSessions();

        Root.Children.Add(Ui.M(Ui.Section(Strings.El("BRwLFQMRPTEXABEAGw==")),4,28,0,10));
        var tweaks = new StackPanel();
        // Fills the panel with tweak rows chosen by a category string and this page's Key. The
        // second section below uses another category string.
        TweakUi.Build(tweaks, Strings.El("Cdxu"), Key);
        Root.Children.Add(tweaks);

        Root.Children.Add(Ui.M(Ui.Section(Strings.El("BRtJHBwfAABGHB8JGBkVAA==")),4,22,0,10));
        var gaming=new StackPanel();
        TweakUi.Build(gaming, Strings.El("Aw0aAQQDE0weGA=="), Key);
        Root.Children.Add(gaming);

        // Catalog and profile events can arrive on other threads, so BeginInvoke queues the redraw
        // on the UI dispatcher before any control is touched.
        App.CatalogLoaded += ()=>Application.Current.Dispatcher.BeginInvoke(new Action(RenderCatalog));
        App.Prof.Changed += ()=>Application.Current.Dispatcher.BeginInvoke(new Action(RenderProfiles));
        // Initial draw from whatever is already loaded. Load is async void and returns at its
        // first await, so Build does not wait for the engine query.
        RenderCatalog();
        RenderProfiles();
        Load();
    }

    /// <summary>
    /// Driver panel from the gpu object in App.Catalog. Without that object it shows only the
    /// vendor, or the placeholder when the vendor equals one particular string, and it leaves the
    /// version and age lines as they are.
    /// </summary>
    void RenderCatalog()
    {
        var gpu = J.P(App.Catalog, Strings.El("DyARBx8dGQ=="));
        if (gpu.ValueKind!=JsonValueKind.Object)
        {
            _driverBrand.Text = App.Vendor==Strings.El("BBUdFA4VBw==") ? Strings.El("AwMZAR8UBwo=") : App.Vendor;
            return;
        }
        _driverBrand.Text = J.S(gpu,Strings.El("Dy0ABEA="),Strings.El(""));
        var date = J.S(gpu,Strings.El("DiYCE0se"),Strings.El(""));
        // The date part of the version line is appended only when the catalog gave a non-empty
        // date.
        _driverVer.Text = Strings.El("GQ0AAVAqN1UBEDEAB44=")+J.S(gpu,Strings.El("GRcYATALGg=="),Strings.El(""))+(date!=Strings.El("")?Strings.El("GUsMGAMAFQ==")+date:Strings.El(""));
        if (DateTime.TryParse(date,out var d)){
            // Age is whole days divided by 30, then truncated. Example: 130 days gives 4 months,
            // so the amber text with the count is shown. 100 days gives 3 months and the cyan
            // text. A date that does not parse leaves the age line unchanged.
            int months=(int)((DateTime.Now-d).TotalDays/30);
            _driverAge.Text = months>=4
                ? Strings.El("DRoRHBgRRxUXGEJF")+months+Strings.El("Gh1R")
                : Strings.El("DRoRHBgRRxUXGEJHWBEEGxwBF1I=");
            _driverAge.Foreground=Ui.B(months>=4?Ui.Amber:Ui.Cyan);
        }
    }
    /// <summary>
    /// Called repeatedly by the page host. The stamp check skips redraws when no new sample
    /// arrived.
    /// </summary>
    public override void Tick()
    {
        var s = App.St.Latest;
        if (s==null || s.Stamp==_lastStamp) return;
        _lastStamp = s.Stamp;
        // Load and fan use a negative value for "unavailable" (0 is a real reading), while
        // temperatures, clocks, VRAM and power use 0 or less. Math.Round rounds halves to even, so
        // 2.5 becomes 2.
        _gpu[Strings.El("Og==")].Text=s.Gpu>=0?Math.Round(s.Gpu)+Strings.El("Cw=="):Strings.El("AwMZAR8UBwo=");
        _gpu[Strings.El("PAo=")].Text=s.GpuTemp>0?s.GpuTemp+Strings.El("BUNP"):Strings.El("AwMZAR8UBwo=");
        // Colour bands: above 83 is red, 76 to 83 is amber, anything else is the normal text
        // colour. Example: 80 gives amber.
        _gpu[Strings.El("PAo=")].Foreground=Ui.B(s.GpuTemp>83?Ui.Red:s.GpuTemp>75?Ui.Amber:Ui.TextKey);
        _gpu[Strings.El("ARk=")].Text=s.GpuCoreMHz>0?s.GpuCoreMHz+Strings.El("DQQZEVRo"):Strings.El("AwMZAR8UBwo=");
        _gpu[Strings.El("BBI=")].Text=s.GpuMemMHz>0?s.GpuMemMHz+Strings.El("DQQZEVRo"):Strings.El("AwMZAR8UBwo=");
        // Shown only when the total VRAM is known. Used and total are formatted with separate
        // format strings.
        _gpu[Strings.El("FA0=")].Text=s.VramTotalGB>0?s.VramUsedGB.ToString(Strings.El("Y1ZY"))+Strings.El("CxtS")+s.VramTotalGB.ToString(Strings.El("WDAY"))+Strings.El("CkM="):Strings.El("AwMZAR8UBwo=");
        _gpu[Strings.El("EAA=")].Text=s.GpuPowerW>0?Math.Round(s.GpuPowerW)+Strings.El("BQgAAQ8AB00="):Strings.El("AwMZAR8UBwo=");
        _gpu[Strings.El("GhQ=")].Text=s.GpuFan>=0?s.GpuFan+Strings.El("Cw=="):Strings.El("AwMZAR8UBwo=");
        // Refresh-rate cell. cur[2] is read as the current rate, and an exception leaves the cell
        // with its previous text and colour.
        try{
            var scr=System.Windows.Forms.Screen.PrimaryScreen;
            var cur=Native.DisplayCurrent(scr.DeviceName);
            int max=Native.DisplayMaxHz(scr.DeviceName);
            _gpu[Strings.El("GhU=")].Text=cur!=null?cur[2]+Strings.El("BE0bTlc="):Strings.El("AwMZAR8UBwo=");
            // Red only when the maximum rate exceeds the current one by more than 1. Example: max
            // 144 with current 60 is red, while 144 with current 143 is not, since 144 > 144 is
            // false.
            _gpu[Strings.El("GhU=")].Foreground=Ui.B(cur!=null && max>cur[2]+1?Ui.Red:Ui.TextKey);
        }catch{}
    }

    /// <summary>
    /// Rescans running apps every time the page is shown, so the suggestions follow what is open
    /// now.
    /// </summary>
    public override void OnShow() => RenderDetected();

    /// <summary>Running windowed apps that are not a profile yet, offered as one-click suggestions.</summary>
    async void RenderDetected()
    {
        // The case-insensitive sorted set removes duplicate process names and gives an
        // alphabetical order for the Take(14) below.
        var installed = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
        // The process scan runs off the UI thread. The code after the await touches _suggest, so
        // it depends on resuming on the UI context the call started from.
        await Task.Run(() =>
        {
            var winDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            foreach (var p in Process.GetProcesses())
                try
                {
                    // Keeps processes that have a main window, are not in session 0, are not this
                    // app and are not on FpsMonitor.Ignore.
                    if (p.MainWindowHandle != IntPtr.Zero && p.SessionId != 0 && p.Id != Environment.ProcessId
                        && !FpsMonitor.Ignore.Contains(p.ProcessName))
                    {
                        // Reading MainModule can throw for some processes. The path then stays
                        // empty and the process is skipped. Processes whose path lies under the
                        // Windows folder are skipped as well.
                        var path = Strings.El(""); try { path = p.MainModule?.FileName ?? Strings.El(""); } catch {}
                        if (path.Length > 0 && !path.StartsWith(winDir, StringComparison.OrdinalIgnoreCase))
                            installed.Add(p.ProcessName);
                    }
                }
                catch {} finally { p.Dispose(); }
        });

        // Cleared before the early return, so old suggestions disappear even when nothing new is
        // found.
        _suggest.Children.Clear();
        // Removal uses the set's case-insensitive comparer, so an existing profile hides its
        // suggestion whatever the letter case.
        foreach (var p in App.Set.Profiles) installed.Remove(p.Exe);
        if (installed.Count==0) return;   // everything running is already a profile
        _suggest.Children.Add(Ui.M(Ui.VC(Ui.Muted(Strings.El("XRUKHR88BhkGCw5EAA0HEQ=="),12)),0,0,10,6));
        foreach (var exe in installed.Take(14))
        {
            // Each suggestion fills the text box and runs the same path as a typed entry,
            // including every refusal check.
            _suggest.Children.Add(Ui.M(Ui.Btn(exe,"SoftButton",()=>{_exe.Text=exe;AddProfile();}),0,0,6,6));
        }
    }

    /// <summary>
    /// Validates the typed name, stores a new profile, then redraws the profile list and
    /// suggestions. Each failure shows a toast and returns without saving.
    /// </summary>
    void AddProfile()
    {
        var raw=(_exe.Text??Strings.El("")).Trim();
        // Drops the last four characters only when the text ends with that suffix, so a name and
        // the same name with the suffix give the same Exe.
        if (raw.EndsWith(Strings.El("ZBkIGw=="),StringComparison.OrdinalIgnoreCase)) raw=raw[..^4];
        if (raw==Strings.El("")){App.Toast(Strings.El("XRUKHR88BhkGCw5BQRoAHxI="));return;}
        if (_launchers.Contains(raw)) { App.Toast(string.Concat(raw, Strings.El("XRUKHR88BhkGCw5BQgsRGxUHFxsUQxkMFSwCFBMBEQ=="))); return; }
        // Duplicate check ignores case, so two names differing only in case cannot both become
        // profiles.
        if (App.Set.Profiles.Any(p=>p.Exe.Equals(raw,StringComparison.OrdinalIgnoreCase)))
            {App.Toast(string.Concat(Strings.El("XRUKHR88BhkGCw5BABcAAxVT"), raw, Strings.El("XRUKHR88BhkGCw5FDRkEEQ==")));return;}
        // Three specific executables get a fixed display name. Every other name is shown as typed.
        var clean=raw==Strings.El("ABA2NRA5OjA=")?Strings.El("AxUeHgNFfHZY"):raw==Strings.El("BRApMg==")?Strings.El("Uxk9IwdGABwcCRweVA=="):
                  raw==Strings.El("USwmOyxdAQ==")?Strings.El("ThowNAZBBhgbGh0="):raw;
        App.Set.Profiles.Add(new GameProfile{Name=clean,Exe=raw});
        App.Set.Save();
        _exe.Text = Strings.El("");
        RenderProfiles();
        // Runs the scan again so the newly added executable leaves the suggestion row.
        RenderDetected();   // it just left that list
        App.Toast(Strings.El("TBsBOy1CABwcCRweQwUZBgRB")+clean+Strings.El("Tj8bAQVCDRYFQxAXBxQAABc="));
    }
    /// <summary>Render the current profiles (used after add/delete/mutation).</summary>
    void RenderProfiles()
    {
        _profiles.Children.Clear();
        if (App.Set.Profiles.Count==0){
            _profiles.Children.Add(Ui.M(Ui.EmptyState(Strings.El("FZRZ6"), Strings.El("GBsbHkMdEgsRGRcVQ0QEABwCUhMRERsRSVkfGA0dPB0FABNXEwsREAg4"), Strings.El("DB0AGCQWHhxDBwQHEANeQyoXEREdXA==")),top:4));
            return;
        }
        var list=new StackPanel();
        // Iterates a copy of the list, so changes to App.Set.Profiles cannot break this loop.
        foreach (var p in App.Set.Profiles.ToList())
        {
            bool active=App.Prof.Active.Contains(p.Exe);
            // Each row's tuning panel is built now and only hidden. AddTune enumerates running
            // processes, so that cost is paid once per profile on every redraw.
            StackPanel tune = new StackPanel{Visibility=Visibility.Collapsed,Margin=new Thickness(71,0,18,16)};
            AddTune(tune, p);
            var on = Ui.Toggle(p.Enabled, x=>{p.Enabled=x;App.Set.Save();});
            // Toggles the tuning panel. The fade runs only when the panel becomes visible.
            var act = Ui.HStack(Ui.M(Ui.Btn(Strings.El("RQtaCg=="),"SoftButton",()=>{tune.Visibility=tune.Visibility==Visibility.Visible?Visibility.Collapsed:Visibility.Visible;
                    if (tune.Visibility==Visibility.Visible) Ui.FadeIn(tune,-6,200);}),right:8),
                Ui.M(Ui.Btn(Strings.El("WxccLw=="),"AccentButton",()=>{if (App.Win.Ask(Strings.El("Jy0hJAxUSyw2YkM4Kx0hC0suKhxPJEA1JgAbAUsjKicpSBkRBw8NAhksEl5FUlU="), Strings.El("NCY8Ox0ECToyKQ=="))){
                    App.Set.Profiles.Remove(p);App.Set.Save();RenderProfiles();}}), right:12), on);
            // Builds a summary from non-null parts only. The core tag appears only when topology
            // is supported, the stored mask restricts to some but not all CPUs, and the game is
            // not protected. Example: mask 0b1111 on 8 CPUs shows 4 and 8.
            var tags = string.Join(Strings.El("fA=="),new[]{
                CpuTopology.Supported && (p.CoreMask & CpuTopology.AllMask)!=0 && (p.CoreMask & CpuTopology.AllMask)!=CpuTopology.AllMask && !AntiCheat.IsProtected(p.Exe)
                    ? CpuTopology.Bits(p.CoreMask)+Strings.El("QAUEADAY")+CpuTopology.Count+Strings.El("QAQBHBYHFwMFDV8CEV5Z") : null,
                p.PowerPlan ? Strings.El("MjYrNhw3") : null, p.FreeRam ? Strings.El("MjU7NSA=") : null,
                p.PauseUpdates ? Strings.El("MCYiMwJSGQwHGAMVQhA=") : null, p.HighPriority ? Strings.El("MjormMS1C") : null,
                p.CloseApps.Count>0 ? Strings.El("MTosOyxRBxoVREM=")+p.CloseApps.Count+Strings.El("Q1MSAQE=") : null}.Where(s=>s!=null));
            // When no tag applies, the joined string is empty and a fixed text takes its place
            // after the executable name.
            var row = Ui.Row(Strings.El("FZRZ6"),p.Name, p.Exe+Strings.El("Qx4cHA==")+(tags==Strings.El("")?Strings.El("WDgXOQMJQ1IBEQ=="):tags),act,
                active?Ui.Badge(Strings.El("WywYHxsdIRYDAAZB"),Ui.Ok):null);
            var card = Ui.Stack(row, tune);
            // A separator goes before every row except the first, so none appears above the top
            // row or below the last.
            if (list.Children.Count>0) list.Children.Add(new Border{Height=1,Background=Ui.B(Strings.El("TwkTGwBWEF0cGxEA")),Margin=new Thickness(18,0,18,0)});
            list.Children.Add(card);
        }
        _profiles.Children.Add(new Border{Background=Ui.B(Strings.El("TDssACxAKSc8IDAhLDciLR8tNj8mJjs1fX5DQXI=")),BorderBrush=Ui.Res<Brush>(Strings.El("TDssACxAKSc8IDAhLDciLR8tNj8mJjs1fX5Doag=")),BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(14),Child=list,ClipToBounds=true});
    }

    /// <summary>Per-profile controls -- tuning options, core grid and apps to close.</summary>
    void AddTune(StackPanel panel, GameProfile p)
    {
        // Every control here saves the whole settings object right after changing the profile in
        // memory.
        Action save = () => App.Set.Save();
        var row = new WrapPanel();
        // Adds one checkbox whose handler applies the new value through the setter and then saves.
        void option(string label, bool value, Action<bool> set)
        {
            var cb = Ui.Check(label, value, x => { set(x); save(); });
            cb.Margin = new Thickness(0, 0, 22, 10);
            row.Children.Add(cb);
        }
        option(Strings.El("FDciIA0dLiAhKQAvLCw8"), p.PowerPlan, x => p.PowerPlan = x);
        option(Strings.El("JiwqJA1GCj0YLDghKTo6PRw="), p.FreeRam, x => p.FreeRam = x);
        option(Strings.El("GD03MjQCPToYJwQwKDw0Ew=="), p.PauseUpdates, x => p.PauseUpdates = x);
        option(Strings.El("FCYqNA0dLiAhKQAvLCw8"), p.HighPriority, x => p.HighPriority = x);
        option(Strings.El("AR0OGDU7Gy4mJhYKKjw="), p.CloseLeaks, x => p.CloseLeaks = x);
        option(Strings.El("GzguGDUnAw=="), p.ReopenApps, x => p.ReopenApps = x);
        panel.Children.Add(row);
        AddCpuMask(panel, p, save);
        panel.Children.Add(Ui.M(Ui.Muted(Strings.El("GTonJDMrIw02KQUhMyw7Byo9JCwhPBQ0KD09YQ=="),12), 0,6,0,8));

        // Saved entries, known background offenders and running windowed apps
        // (other than the game itself) are offered.
        var offered = new SortedSet<string>(p.CloseApps, StringComparer.OrdinalIgnoreCase);
        foreach (var known in new[]
                 {
                     Strings.El("QRQCGBwJHUsHABACHQI="),Strings.El("QRQbHgMRKSdT"),Strings.El("MiwlOxw="),Strings.El("MiwlOwkfEw=="),
                     Strings.El("Uyo/Ii9UCSAlKyomJyo7"),Strings.El("MjsvMDo8KjwnUzMsOzw4"),Strings.El("MiwlIA4RHRAR"),Strings.El("QRQCGBwJHRA="),
                     Strings.El("MiwlOxwZFw=="),Strings.El("ShgsLCFSGgYMEBsf")
                 })
            offered.Add(known);
        // The outer try covers GetProcesses itself, and the inner one covers each process, whose
        // properties can throw while it exits.
        try
        {
            foreach (var proc in Process.GetProcesses())
                try
                {
                    if (proc.MainWindowHandle!=IntPtr.Zero && proc.SessionId!=0
                        && !proc.ProcessName.Equals(p.Exe,StringComparison.OrdinalIgnoreCase)
                        && !FpsMonitor.Ignore.Contains(proc.ProcessName))
                        offered.Add(proc.ProcessName);
                }
                catch {} finally { proc.Dispose(); }
        }
        catch {}
        var apps = new WrapPanel();
        foreach (var exe in offered)
        {
            // Removes every case-insensitive match before re-adding, so switching on or off leaves
            // at most one entry for that name.
            var cb = Ui.Check(exe,p.CloseApps.Contains(exe,StringComparer.OrdinalIgnoreCase),on=>{
                p.CloseApps.RemoveAll(x=>x.Equals(exe,StringComparison.OrdinalIgnoreCase));
                if (on) p.CloseApps.Add(exe); save(); });
            // The fixed width lines the checkboxes up in columns inside the wrap panel.
            cb.Width=190; cb.Margin=new Thickness(0,0,8,8); apps.Children.Add(cb);
        }
        panel.Children.Add(apps);
        // Adds an extra note only for one specific executable.
        if (p.Exe.Equals(Strings.El("ABA2NRA5OjA="),StringComparison.OrdinalIgnoreCase))
            panel.Children.Add(Ui.M(Ui.Muted(Strings.El("CAMbGAEGHL0dAQ0aHVIAHVcSUwIeFg0YGB4TPgxQAwYaRwkeERpIUwkTSAAYGh0XCDghKD84KRxAMQ=="),11.5),0,6,0,0));
    }

    /// <summary>Pick exactly which logical CPUs a game gets. Offered only where the
    /// CPU topology supports it.</summary>
    void AddCpuMask(StackPanel panel, GameProfile p, Action save)
    {
        // Adds nothing at all on unsupported topology, so the tuning panel then has no core
        // section.
        if (!CpuTopology.Supported) return;

        panel.Children.Add(Ui.M(Ui.Muted(Strings.El("GgUZHwMVPUweGG8GEQcGH0QKGBgAFQ=="), 12), 0,6,0,8));
        // Protected games get only the notice. No grid is built and CoreMask is never written from
        // here.
        if (AntiCheat.IsProtected(p.Exe))
        {
            // No affinity is offered or written for anti-cheat protected games.
            panel.Children.Add(Ui.M(Ui.Muted(Strings.El("BQkRGxBWUQg1EyEMFwANDT0RBgscUV8kDzcpKwcyNBQLEUsGR1UOBFkjIA8YHRgNBTEC"), 11.5), 0, 0, 0, 12));
            return;
        }

        // All valid CPU bits. Every stored mask is ANDed with it first, so bits above the CPU
        // count are ignored.
        long full = CpuTopology.AllMask;
        var host = new StackPanel{ Margin = new Thickness(0, 0, 0, 12) };
        panel.Children.Add(host);

        // Declared before mask because mask calls grid. The lambda is assigned below and read only
        // when mask runs.
        Action grid = null!;
        // Stores 0 for both an empty and a full mask, and 0 means no restriction. Example with 8
        // CPUs (full 0xFF): 0xFE is kept, while 0xFF or 0 is stored as 0, so clearing the last box
        // brings back all CPUs.
        void mask(long set)
        {
            var v = set & full; p.CoreMask=v==0||v==full?0:v; save(); grid();
        }

        // Redraws the presets, the boxes and the count from the current CoreMask. It runs after
        // every change.
        grid = () =>
        {
            host.Children.Clear();
            // A stored 0 is shown as every CPU selected, matching how mask stores "all".
            long cur = (p.CoreMask & full) == 0 ? full : (p.CoreMask & full);

            // -- Presets
            var presets = new WrapPanel();
            void Chip(string label, long set)
            {
                var b = Ui.Btn(label, "SoftButton", () => mask(set));
                b.Margin = new Thickness(0, 0, 8, 8);
                // The preset equal to the current selection is drawn at full opacity, and the
                // others are dimmed.
                b.Opacity = cur == (set & full) ? 1.0 : 0.6;
                presets.Children.Add(b);
            }
            Chip(Strings.El("GToqMCQ="), full);
            if (CpuTopology.PerformanceMask != 0) Chip(Strings.El("DTguGDUnAw=="), CpuTopology.PerformanceMask);
            if (CpuTopology.CacheMask != 0)       Chip(Strings.El("DToxOSo8JCs7Kw=="), CpuTopology.CacheMask);
            // Every CPU except CPU 0, offered only with more than two CPUs. Example: 8 CPUs gives
            // 0xFE.
            if (CpuTopology.Count > 2)            Chip(Strings.El("FToROw=="), full & ~1L);
            host.Children.Add(presets);

            // -- One checkbox per logical CPU, active count shown plainly.
            var wrap = new WrapPanel();
            for (int i = 0; i < CpuTopology.Count; i++)
            {
                // Bit i of the 64-bit mask stands for logical CPU i.
                long bit = 1L << i;
                var cb = Ui.Check(i.ToString(), (cur & bit) != 0, on =>
                {
                    // Reads the stored mask at click time instead of the captured cur, then adds
                    // or removes this CPU's bit.
                    long now = (p.CoreMask & full) == 0 ? full : p.CoreMask & full;
                    mask(on ? now | bit : now & ~bit);
                });
                cb.Width = 62; cb.Margin = new Thickness(0, 0, 4, 6);
                wrap.Children.Add(cb);
            }
            host.Children.Add(wrap);
            int chosen = CpuTopology.Bits(cur);
            // All selected shows a single text. Otherwise it shows the chosen count and the total,
            // for example 6 and 8.
            host.Children.Add(Ui.M(Ui.Muted(chosen == CpuTopology.Count ? Strings.El("CQQVHVlCKjFvLCw8JyobPgIkAD0hOSoo") : Strings.El("BRwXFVZdVw==") + chosen + Strings.El("QAUEADAY") + CpuTopology.Count + Strings.El("Q1kdEg=="), 11.5), 0, 2, 0, 0));
        };
        grid();
    }

    // --- Library
    void RenderLibrary(List<JsonElement> rows)
    {
        // Asks App.Sess to refresh its game data first, when a session object exists.
        App.Sess?.RefreshGames();
        _library.Children.Clear();
        if (rows.Count == 0)
        {
            _library.Children.Add(Ui.Muted(Strings.El("HAFVERUHKGRrbEgEAQELGQxLERIDFAcOSAEb"), 12.5));
            return;
        }
        var list = new StackPanel();
        // OrderBy on strings uses the default culture-sensitive comparer. A row without a name
        // sorts as an empty string, ahead of the others.
        foreach (var row in rows.OrderBy(r => J.S(r, Strings.El("GQ8AAVBdFw=="), Strings.El(""))))
        {
            var id = J.S(row, Strings.El("WBE="), Strings.El(""));
            var name = J.S(row, Strings.El("GQ8AAVBdFw=="), Strings.El(""));
            var on = J.B(row, Strings.El("UCoEAAIdWw=="));
            // Each handler captures this row's id and name, so a click acts on the right entry
            // after redraws.
            var toggle = Ui.Toggle(on, x => Save(id, name, x));
            var open = Ui.Btn(Strings.El("QFE="), "AccentButton", () => Open(id, name));
            var play = Ui.Btn(Strings.El("UFlb"), "AccentButton", () => Actions.PlayGame(name, id));
            play.ToolTip = Strings.El("CDcqRhdBABoLAUAHEhMAB15NEw9TEgsMFBcLCw==") + name;
            open.ToolTip = Strings.El("SB0GFFRZFgAAFBcRCRxZKw==");
            var act = Ui.HStack(Ui.M(play, right: 10),
                Ui.M(open, right: 12),
                toggle);
            // The subtitle joins one field of the row with its id. The badge is shown when the
            // same enabled flag used by the toggle is set.
            var item = Ui.Row(Strings.El("FZRZ6"), name,
                J.S(row, Strings.El("EQ46DjMbGw=="), Strings.El("")) + Strings.El("fA==") + id, act, J.B(row, Strings.El("UCoEAAIdWw=="))? Ui.Badge(Strings.El("UCoEAAIdWw=="), Ui.Ok):null);
            if (list.Children.Count > 0)
                list.Children.Add(new Border{ Height = 1, Background = Ui.B(Strings.El("TwkTGwBWEF0cGxEA")), Margin = new Thickness(18, 0, 18, 0) });
            list.Children.Add(item);
        }
        _library.Children.Add(new Border
        {
            Background = Ui.B(Strings.El("TDssACxAKSc8IDAhLDciLR8tNj8mJjs1fX5DQXI=")), BorderBrush = Ui.Res<Brush>(Strings.El("TDssACxAKSc8IDAhLDciLR8tNj8mJjs1fX5Doag=")),
            BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(14), Child = list, ClipToBounds = true
        });
        // The footer counts the rows whose enabled flag is set, out of all rows.
        _library.Children.Add(Ui.M(Ui.HStack(
            Ui.M(Ui.Btn(Strings.El("AQwAERhNEzg6PQozFg=="), "AccentButton", ()=>Load()), right:8),
            Ui.VC(Ui.Muted(rows.Count(r=>J.B(r,Strings.El("UCoEAAIdWw==")))+Strings.El("QAUEADAY")+rows.Count+Strings.El("Q0MbHRserLTVRRAE="),12))),top:12));
    }

    /// <summary>
    /// Sends the enabled flag for one id. Load runs even after a failure, so the toggle goes back
    /// to whatever the engine reports.
    /// </summary>
    async void Save(string id, string name, bool enabled)
    {
        try
        {
            await App.Eng.Do(Strings.El("CxYIMwQTHCw7PQIjCg=="),
                Strings.El("OhwMCxEfBxsbWVs="),
                new Dictionary<string, object> { [Strings.El("WBE=")] = id, [Strings.El("VBQME0lP")] = enabled });
        }
        catch (Exception ex) { App.Toast(ex.Message); }
        Load();
    }

    /// <summary>
    /// Load runs only after success. On failure the list stays as it was and the error is shown in
    /// a toast.
    /// </summary>
    async void Open(string id, string name)
    {
        try
        {
            await App.Eng.Do(string.Concat(Strings.El("CxYIMwQUHBs6NybT2djVCDAxJDwg"), name), Strings.El("OhwMCxEfBxsbWVs="), new Dictionary<string, object> { [Strings.El("WBE=")] = id });
            Load();
        }
        catch (Exception ex) { App.Toast(ex.Message); }
    }

    /// <summary>
    /// Asks the engine to scan, then reloads whether or not the scan succeeded.
    /// </summary>
    async void ScanLibrary()
    {
        try
        {
            await App.Eng.Do(Strings.El("CxYIMwQRHFAYGB08GwgI"),
                Strings.El("OhwMCxEfBxsbWVs="),
                null);
        }
        catch (Exception ex) { App.Toast(ex.Message); }
        Load();
    }

    /// <summary>
    /// Queries the library and draws its rows. On failure the list is replaced by the error text,
    /// so a stale list is never left on view.
    /// </summary>
    async void Load()
    {
        try
        {
            var catalog = await App.Eng.Query(Strings.El("ABwMERYM"), null);
            // J.A reads one array field from the query result and hands those rows to
            // RenderLibrary.
            RenderLibrary(J.A(catalog, Strings.El("UBoMC18qPQ==")));
        }
        catch (Exception ex)
        {
            _library.Children.Clear();
            _library.Children.Add(Ui.Text(ex.Message, 12.5, Ui.Red, wrap: true));
        }
    }

    async void AddLibraryFolders()
    {
        try
        {
            var dialog = new OpenFileDialog
            {
                Filter = Strings.El("XxEPG0Q="),
                Title = Strings.El("AQwAERQSCwcLBBsb")
            };
            // ShowDialog returns bool?. Both a cancel (false) and null skip the engine call.
            if (dialog.ShowDialog() == true)
            {
                // The chosen path is sent as the id with the enabled flag set to true.
                await App.Eng.Do(Strings.El("CxYIMwQRHFAJGw=="),
                    Strings.El("OhwMCxEfBxsbWVs="),
                    new Dictionary<string, object> { [Strings.El("WBE=")] = dialog.FileName, [Strings.El("VBQME0lP")] = true });
                Load();
            }
        }
        catch (Exception ex) { App.Toast(ex.Message); }
    }

    /// <summary>
    /// Shows up to eight entries of App.Set.Sessions in their stored order, with five metrics each.
    /// </summary>
    void RenderSessions()
    {
        // Can be reached from the Ended handler or before Build has run, and the null check keeps
        // it from touching an unassigned field.
        if (_sessions is null) return;
        _sessions.Children.Clear();
        if (App.Set.Sessions.Count==0)
        {
            _sessions.Children.Add(Ui.EmptyState(Strings.El("MSoqOCM="), Strings.El("GQ8AAUMKFxARBxs5AEFEHA0fAwlFARxYQxwUWVMnOj5IC10bARFDFwJSQ2Y="),Strings.El("GQ8AAUMKFxARBxs5AERDBgtSV1co")));
            return;
        }
        var list=new StackPanel();
        foreach (var s in App.Set.Sessions.Take(8))
        {
            WrapPanel meta = new WrapPanel{VerticalAlignment=VerticalAlignment.Center};
            // Adds one value-over-label column. A null colour falls back to Ui.Text's default.
            void Metric(string lbl,string val,string color){
                var stack=Ui.Stack(Ui.Text(val,14,color,true),Ui.Muted(lbl,10.5));
                stack.MinWidth=76; stack.Margin=new Thickness(18,0,0,0);
                meta.Children.Add(stack);
            }
            Metric(Strings.El("PQs2ADY="), Math.Round(s.AvgFps).ToString(), Strings.El("T0Nb"));
            Metric(Strings.El("HAI5FRE="), s.Low1>0?Math.Round(s.Low1).ToString():Strings.El("AwMZAR8UBwo="), null);
            // Peaks at or above 85 for GPU and 90 for CPU are drawn red. Zero means no reading and
            // shows the placeholder.
            Metric(Strings.El("PQkYESoKDBUXHg=="), s.MaxGpuTemp>0?Math.Round(s.MaxGpuTemp)+Strings.El("BUNP"):Strings.El("AwMZAR8UBwo="), s.MaxGpuTemp>=85?Ui.Red:null);
            Metric(Strings.El("PQkYESoKDBUXHh4K"), s.MaxCpuTemp>0?Math.Round(s.MaxCpuTemp)+Strings.El("BUNP"):Strings.El("AwMZAR8UBwo="), s.MaxCpuTemp>=90?Ui.Red:null);
            Metric(Strings.El("PQkYESoA"), Math.Round(s.AvgGpu)+Strings.El("Cw=="),null);
            if (list.Children.Count>0) list.Children.Add(new Border{Height=1,Background=Ui.B(Strings.El("TwkTGwBWEF0cGxEA")),Margin=new Thickness(18,0,18,0)});
            list.Children.Add(Ui.Row(Strings.El("FZRZ6"),s.Game, When(s.Start)+Strings.El("fA==")+Len(s.Minutes), meta));
        }
        _sessions.Children.Add(new Border{Background=Ui.B(Strings.El("TDssACxAKSc8IDAhLDciLR8tNj8mJjs1fX5DQXI=")),BorderBrush=Ui.Res<Brush>(Strings.El("TDssACxAKSc8IDAhLDciLR8tNj8mJjs1fX5Doag=")),BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(14),Child=list,ClipToBounds=true});
    }
    /// <summary>
    /// Today's and yesterday's sessions get a prefix and a time format, and older ones get a
    /// different format.
    /// </summary>
    static string When(DateTime d) => d.Date==DateTime.Today ? Strings.El("TionNC01") + d.ToString(Strings.El("LQkbGAA5"))
        : d.Date==DateTime.Today.AddDays(-1) ? Strings.El("TisrNT8bSw==") + d.ToString(Strings.El("LQkbGAA5"))
        : d.ToString(Strings.El("Kh0bGAA5"));
    /// <summary>
    /// Under 60 minutes shows rounded minutes, for example 45.6 gives 46. Otherwise it shows whole
    /// hours and leftover minutes, for example 135 gives 2 and 15.
    /// </summary>
    static string Len(double m) => m<60 ? Math.Round(m)+Strings.El("Gh8BBBMWERgfAg==") : (int)(m/60)+Strings.El("WR0XCV5YDRYfAg==")+(int)(m%60)+Strings.El("Gh8BBBMWERgfAg==");
}
