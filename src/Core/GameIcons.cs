using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Rendara.Core
{
    /// Finds each offered game's install through its shortcuts, the engine's known paths
    /// or the preset's own paths, and provides a picture per title: the packaged art where
    /// it loads, otherwise the icon of the installed file taken from the shell.
    public static class GameIcons
    {
        /// <summary>
        /// Keyed by preset name, ignoring case. Entries are only written in the dispatcher callback
        /// of Start, on the UI thread.
        /// </summary>
        static readonly Dictionary<string, ImageSource> cache = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Names of presets whose install was found. Offered reads this together with the recorded
        /// setups.
        /// </summary>
        static readonly HashSet<string> owned = new(StringComparer.OrdinalIgnoreCase);
        static object shell;

        /// <summary>
        /// Set only after cache and owned are filled, so Offered returns nothing until the scan has
        /// finished.
        /// </summary>
        public static bool Done;

        /// <summary>True for a shortcut whose icon file is not on disk and whose target is a
        /// missing path of the marked kind; such a shortcut is not used as a game's install.</summary>
        static bool IsJunk(string path)
        {
            if (!path.EndsWith(aba.ahi.iz(), StringComparison.OrdinalIgnoreCase)) return false;
            try
            {
                shell ??= Activator.CreateInstance(Type.GetTypeFromProgID(aba.ahi.JA()));
                var link = shell.GetType().InvokeMember(aba.ahi.Ja(), BindingFlags.InvokeMethod, null, shell, new object[] { path });
                var target = link.GetType().InvokeMember(aba.ahi.JB(), BindingFlags.GetProperty, null, link, null) as string;
                // The icon location may carry an index after a comma, so only the path part before
                // it is checked.
                var icon = (link.GetType().InvokeMember(aba.ahi.Jb(), BindingFlags.GetProperty, null, link, null) as string ?? aba.ahi.a()).Split(',')[0].Trim();
                if (!string.IsNullOrEmpty(icon) && File.Exists(Environment.ExpandEnvironmentVariables(icon))) return false;
                return !string.IsNullOrEmpty(target) && target.Contains(aba.ahi.JC())
                    && !File.Exists(target) && !Directory.Exists(target);
            }
            catch
            {
                // Any failure to read the shortcut counts as not junk, so the shortcut stays a
                // candidate.
                return false;
            }
        }

        public static event Action Loaded;

        /// <summary>Titles this machine actually has: those with an install found on disk
        /// or a recorded setup; if nothing at all is usable the full offer shows as a fallback.</summary>
        public static List<GamePreset> Offered(bool all = false)
        {
            // Before the scan is done, even the full-offer fallback is withheld.
            if (!Done) return [];
            var mine = GamePreset.All.Where(e => owned.Contains(e.Name) || App.Set.GameSetups.Contains(e.Name)).ToList();
            // For example, nothing owned and no setups recorded gives a copy of the full list.
            return all || mine.Count == 0 ? [..GamePreset.All] : mine;
        }

        /// <summary>True when the picker is showing only the titles this machine actually has
        /// (nothing found → the full set stays as a fallback), so the page can say so outright.</summary>
        public static bool Filtered => Done && Offered().Count < GamePreset.All.Count;

        public static ImageSource Get(string game)
        {
            // A name with no picture yields null rather than throwing.
            cache.TryGetValue(game, out var icon);
            return icon;
        }

        static ImageSource Extract(string path)
        {
            var iid = new Guid(aba.ahi.iZ());
            // A nonzero result or a null factory means no picture, and the caller gets null.
            if (SHCreateItemFromParsingName(path, 0, ref iid, out var factory) != 0 || factory == null) return null;
            nint hbmp = 0;
            try
            {
                // 64px, icon only, a bigger size allowed (SIIGBF_BIGGERSIZEOK | SIIGBF_ICONONLY).
                if (factory.GetImage(new Size { W = 64, H = 64 }, 5, out hbmp) != 0 || hbmp == 0)
                    return null;
                // The GDI handle is freed in finally on every path, including when this call
                // throws.
                var bmp = Imaging.CreateBitmapSourceFromHBitmap(hbmp, 0, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                // Frozen so the image can be shared across threads and is never changed
                // afterwards.
                bmp.Freeze();
                return bmp;
            }
            finally
            {
                if (hbmp != 0) DeleteObject(hbmp);
                Marshal.ReleaseComObject(factory);
            }
        }

        /// <summary>
        /// Sequential layout is needed so the struct passes by value as two ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct Size { public int W, H; }

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b")]
        interface IShellItemImageFactory { [PreserveSig] int GetImage(Size size, int flags, out nint image); }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        static extern int SHCreateItemFromParsingName(string path, nint bind,
            ref Guid iid, [MarshalAs(UnmanagedType.Interface)] out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")] static extern bool DeleteObject(nint obj);

        /// <summary>Shortcut name fragments that rule a match out.</summary>
        static readonly string[] junkHints =
        [
            aba.ahi.Jc(), aba.ahi.JD(), aba.ahi.Jd(), aba.ahi.JE(), aba.ahi.Je(), aba.ahi.JF()
        ];

        /// <summary>
        /// The scan runs on the thread pool. All writes to cache, owned and Done happen in the
        /// dispatcher callback below.
        /// </summary>
        public static void Start(Dispatcher ui) => Task.Run(async () =>
        {
            var installs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<string> known = [];
            var shortcuts = new List<string>();
            try
            {
                // One recursive pass over the start-menu and desktop trees collects every
                // candidate shortcut, so installs outside the usual directories still resolve.
                string[] trees =
                [
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu),
                    Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),
                    Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory)
                ];
                // Skipping inaccessible folders keeps one protected subfolder from ending the
                // whole enumeration.
                var recursive = new EnumerationOptions { IgnoreInaccessible = true, RecurseSubdirectories = true };
                foreach (var root in trees)
                    if (!string.IsNullOrEmpty(root) && Directory.Exists(root))
                    {
                        shortcuts.AddRange(Directory.EnumerateFiles(root, aba.ahi.aBf(), recursive));
                        shortcuts.AddRange(Directory.EnumerateFiles(root, aba.ahi.aBG(), recursive));
                    }
                try
                {
                    // Paths the engine already knows of, matched by the game's exe name below.
                    var found = await App.Eng.Query(aba.ahi.Qu(), null);
                    foreach (var item in J.A(found, aba.ahi.QV()))
                        known.Add(J.S(item, aba.ahi.Qv(), aba.ahi.a()));
                }
                catch { }
                foreach (var p in GamePreset.All)
                {
                    var match = shortcuts.Where(path =>
                    {
                        var file = Path.GetFileNameWithoutExtension(path);
                        // Fragments of four characters or fewer must equal the whole file name, so
                        // a short fragment does not match inside unrelated names.
                        return p.Find.Any(n => n.Length > 4
                            ? file.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0
                            : file.Equals(n, StringComparison.OrdinalIgnoreCase)) && !junkHints.Any(h => file.IndexOf(h, StringComparison.OrdinalIgnoreCase) >= 0);
                    })
                    .OrderBy(path => Path.GetFileNameWithoutExtension(path).Length).FirstOrDefault(path => !IsJunk(path));

                    // No shortcut: a known path with the game's exe name, then the preset's own paths.
                    if (match == null && !p.Exe.Equals(aba.ahi.ju(), StringComparison.OrdinalIgnoreCase))
                        match = known.FirstOrDefault(path =>
                            Path.GetFileNameWithoutExtension(path).Equals(p.Exe, StringComparison.OrdinalIgnoreCase)
                            && File.Exists(path));
                    // No shortcut, no known path and no existing preset path leaves the title not
                    // owned.
                    string target = match ?? p.Paths.Select(Environment.ExpandEnvironmentVariables)
                        .FirstOrDefault(File.Exists);
                    if (target != null) installs[p.Name] = target;
                }
                // The lists are dropped before the wait on the UI thread.
                shortcuts = null;
                known = null;
            }
            catch (Exception ex) { Log.Write(aba.ahi.aBg() + Log.Describe(ex)); }
            await ui.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                foreach (var p in GamePreset.All)
                {
                    try
                    {
                        // The name with its punctuation struck out.
                        var shortName = new string((from c in p.Name where char.IsLetterOrDigit(c) || c is ' ' or '-' select c).ToArray());
                        var art = new BitmapImage(new Uri(aba.ahi.yD() + Uri.EscapeDataString(shortName) + aba.ahi.Bi()));
                        art.Freeze();
                        GameIcons.cache[p.Name] = art;
                    }
                    catch { }
                }
                foreach (var (name, target) in installs)
                {
                    owned.Add(name);
                    // Packaged art takes priority. The shell icon is only extracted where loading
                    // the art failed, but the title counts as owned either way.
                    if (GameIcons.cache.ContainsKey(name)) continue;
                    try
                    {
                        var icon = Extract(target);
                        if (icon != null) GameIcons.cache[name] = icon;
                    }
                    catch (Exception ex) { Log.Write(aba.ahi.yd() + name + aba.ahi.av() + Log.Describe(ex)); }
                }
                // Done is set before Loaded so that handlers already see the final offer.
                Done = true;
                Loaded?.Invoke();
            }));
        });
    }
}
