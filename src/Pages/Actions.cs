/*
 * Runs user-triggered system actions from the pages: optimization, a game boost, freeing RAM,
 * launching a game, a restore point, opening BIOS and GPU driver pages, and reverting all tweaks.
 * The long-running actions are async void methods that push each step's state into an
 * OptimizeProgress window, the log and toasts. The static flags _optRunning and _boostRunning stop
 * these runs from overlapping. Each of those flags is set before the first await and cleared in a
 * finally block. Engine work goes through App.Eng.Do or App.Eng.Fire, and tweak changes go through
 * App.SetTweaks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Rendara.Core;

namespace Rendara.Pages
{
    public static class Actions
    {
        /// <summary>
        /// Static flags shared across calls. GameBoost checks both of them, and OptimizeNow checks
        /// only its own.
        /// </summary>
        static bool _optRunning, _boostRunning;

        public static async void OptimizeNow()
        {
            // A busy engine gets a toast and no run, while a run that is already going is ignored
            // silently.
            if (App.Eng.Busy) { App.Toast(aba.ahi.Nz()); return; }
            if (_optRunning) return;
            // The tweaks that get applied are the ones marked InFull and not yet Active. The smart
            // list is only shown and marked in the progress window, and this method never applies
            // it.
            var set = App.Tweaks.Where(t => t.InFull && !t.Active).ToList();
            var smart = App.Tweaks.Where(t => t.Show && t.Rec && t.Excluded && !t.Active).ToList();
            var setIds = set.Select(t => t.Id).ToList();
            var setNames = set.Select(t => aba.ahi.NL() + t.Name).ToList();
            // The confirmation text lists at most 18 tweak names. With 25 names, the first 18 are
            // joined and then the nb() text is added after them.
            var msg = aba.ahi.nA() + setIds.Count + aba.ahi.na()
                + (setNames.Count > 0 ? aba.ahi.nB() + string.Join(aba.ahi.BR(), setNames.Take(18)) + (setNames.Count > 18 ? aba.ahi.nb() : aba.ahi.a()) : aba.ahi.a())
                + aba.ahi.nC() + (smart.Count > 0 ? aba.ahi.nc() + string.Join(aba.ahi.DU(), smart.Select(t => t.Name)) : aba.ahi.a())
                + aba.ahi.nD();
            if (!App.Win.Ask(msg, aba.ahi.Fv())) return;

            _optRunning = true;
            // The run counter goes up as soon as the user confirms, even if every later step
            // fails.
            App.Set.OptimizeRuns++;
            // Rows are added in the order the steps run. Tweak rows are keyed by a prefix plus the
            // tweak Id, so the progress callback and the final pass can address them.
            var prog = new OptimizeProgress();
            prog.Add(aba.ahi.nd(), aba.ahi.cm(), false);
            prog.Add(aba.ahi.nE(), aba.ahi.ne() + setIds.Count + aba.ahi.na(), false);
            foreach (var t in set) prog.Add(aba.ahi.Nn() + t.Id, t.Name, true);
            foreach (var t in smart) { prog.Add(aba.ahi.nF() + t.Id, t.Name, true); prog.Set(aba.ahi.nF() + t.Id, aba.ahi.NV(), aba.ahi.nf()); }
            prog.Add(aba.ahi.nG(), aba.ahi.ng(), false);
            prog.Add(aba.ahi.Nr(), aba.ahi.NS(), false);
            prog.Add(aba.ahi.LE(), aba.ahi.Ns(), false);
            prog.Show();

            int errs = 0;
            bool restart = false;
            int ok = 0;
            try
            {
                // 1) Restore point first (best-effort)
                prog.Set(aba.ahi.nd(), aba.ahi.du());
                // A failed restore point adds to the error count but does not stop the remaining
                // steps.
                try { await App.Eng.Do(aba.ahi.cm(), aba.ahi.nH()); prog.Set(aba.ahi.nd(), aba.ahi.ao()); }
                catch (Exception ex) { prog.Set(aba.ahi.nd(), aba.ahi.nh(), ex.Message); errs++; }

                // 2) Full Set — single batch
                prog.Set(aba.ahi.nE(), aba.ahi.du());
                if (setIds.Count > 0)
                {
                    string curId = null;
                    // Each engine progress status that starts with the NN() prefix names a tweak:
                    // everything after its first ten characters is matched to a tweak Name in the
                    // batch. The row update is posted to the dispatcher. The row that was marked
                    // before is set to ao(), and the new row is set to du().
                    Action<double, string> onProg = (_, status) =>
                    {
                        if (status == null || !status.StartsWith(aba.ahi.NN(), StringComparison.Ordinal)) return;
                        var name = status.Substring(10);
                        var t = set.FirstOrDefault(x => x.Name == name);
                        if (t == null) return;
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            if (curId != null && curId != aba.ahi.Nn() + t.Id) prog.Set(curId, aba.ahi.ao());
                            curId = aba.ahi.Nn() + t.Id;
                            prog.Set(curId, aba.ahi.du());
                        });
                    };
                    // The handler is attached only for this batch, and the finally block detaches
                    // it even if SetTweaks throws.
                    App.Eng.Act.Progress += onProg;
                    try { restart = await App.SetTweaks(setIds, true, aba.ahi.mT() + setIds.Count + aba.ahi.nI()); }
                    finally { App.Eng.Act.Progress -= onProg; }

                    // The final state of each row comes from the tweak's own Failed, Error and
                    // Reboot values after the batch, not from the progress messages.
                    int fails = 0;
                    foreach (var t in set)
                    {
                        if (t.Failed) { fails++; prog.Set(aba.ahi.Nn() + t.Id, aba.ahi.nh(), t.Error); }
                        else { ok++; prog.Set(aba.ahi.Nn() + t.Id, aba.ahi.ao(), t.Reboot ? aba.ahi.ni() : null); }
                    }
                    errs += fails;
                    prog.Set(aba.ahi.nE(), fails == 0 ? aba.ahi.ao() : aba.ahi.nh(), fails == 0 ? null : fails + aba.ahi.nJ());
                }
                else prog.Set(aba.ahi.nE(), aba.ahi.NV(), aba.ahi.nj());

                // 3) Cleanup
                prog.Set(aba.ahi.nG(), aba.ahi.du());
                try
                {
                    // The cleanup receives the Id strings of the CleanItems whose mH flag is true.
                    // The numeric nL field in the result is shown as a size, and it falls back to
                    // 0 if the field is absent.
                    var r = await App.Eng.Do(aba.ahi.nK(), aba.ahi.nk(), new Dictionary<string, object> { [aba.ahi.mu()] = App.CleanItems.Where(e => J.B(e, aba.ahi.mH())).Select(e => J.S(e, aba.ahi.mF(), aba.ahi.a())).ToList() });
                    prog.Set(aba.ahi.nG(), aba.ahi.ao(), aba.ahi.NP() + Ui.Size(J.D(r, aba.ahi.nL(), 0d)));
                }
                catch (Exception ex) { prog.Set(aba.ahi.nG(), aba.ahi.nh(), ex.Message); errs++; }

                // 4) Close heavy processes
                prog.Set(aba.ahi.Nr(), aba.ahi.du());
                // The process closing and the RAM freeing run on the thread pool so the UI stays
                // responsive. The names that come back are logged one by one.
                var closed = await Task.Run(() => Bloat.Close(App.Set.App.BoostAggressive));
                foreach (var n in closed) App.Win.AddLog(aba.ahi.NU() + n, aba.ahi.ao());
                prog.Set(aba.ahi.Nr(), closed.Count > 0 ? aba.ahi.ao() : aba.ahi.NV(), closed.Count > 0 ? aba.ahi.NW() + string.Join(aba.ahi.DU(), closed) : aba.ahi.Nw());

                // 5) Free RAM
                prog.Set(aba.ahi.LE(), aba.ahi.du());
                var freed = await Task.Run(() => Native.FreeRam());
                prog.Set(aba.ahi.LE(), aba.ahi.ao(), aba.ahi.NP() + freed + aba.ahi.cM());
                App.Win.AddLog(aba.ahi.NO() + freed + aba.ahi.NX(), aba.ahi.ao());

                string rstTxt = restart ? aba.ahi.nl() : aba.ahi.a();
                // There are three outcomes. With nothing applied and no errors, the text is nn().
                // With no errors, it is dT() plus a restart note when one is needed. Otherwise the
                // error count is included, so two errors give nM() + 2 + nm().
                string status = ok == 0 && errs == 0 ? aba.ahi.nn()
                              : errs == 0 ? aba.ahi.dT() + rstTxt
                              : aba.ahi.nM() + errs + aba.ahi.nm() + (restart ? aba.ahi.nN() : aba.ahi.a());
                prog.Finish(status);
                App.Toast(status + aba.ahi.Dv());
                if (restart) App.Win.ShowRestartBanner();
            }
            catch (Exception ex) { prog.Finish(aba.ahi.nO() + ex.Message); App.Toast(aba.ahi.no() + ex.Message); }
            finally { _optRunning = false; }
        }

        public static async void GameBoost()
        {
            // Neither flag may be set. This stops a boost from starting while an optimization is
            // running.
            if (_boostRunning || _optRunning) return;
            _boostRunning = true; App.Win.AddLog(aba.ahi.NQ(), aba.ahi.Bs());
            var prog = new OptimizeProgress();
            prog.Add(aba.ahi.Nq(), aba.ahi.NR(), false);
            prog.Add(aba.ahi.Nr(), aba.ahi.NS(), false);
            prog.Add(aba.ahi.LE(), aba.ahi.Ns(), false);
            prog.Add(aba.ahi.NT(), aba.ahi.Nt(), false);
            prog.Show();
            try
            {
                prog.Set(aba.ahi.Nq(), aba.ahi.du());
                var closed = await Task.Run(() =>
                {
                    var killed = new List<string>();
                    var guarded = AntiCheat.GamePids();
                    // Candidates are processes holding more than 200,000 handles, excluding PIDs 0
                    // to 4 and the PIDs that AntiCheat.GamePids returns. Each kill is tried on its
                    // own, failures are swallowed, and a name is recorded only after a successful
                    // kill.
                    var cand = ProcSnap.Take().Where(e => e.Handles > 200_000 && e.Pid > 4 && !guarded.Contains(e.Pid));
                    foreach (var e in cand) { try { using var p = Process.GetProcessById(e.Pid); p.Kill(); killed.Add(e.Name); } catch { } }
                    return killed;
                });
                foreach (var n in closed) App.Win.AddLog(aba.ahi.NU() + n + aba.ahi.Nu(), aba.ahi.ao());
                prog.Set(aba.ahi.Nq(), closed.Count > 0 ? aba.ahi.ao() : aba.ahi.NV(), closed.Count > 0 ? aba.ahi.NW() + string.Join(aba.ahi.DU(), closed) : aba.ahi.Nv());
                prog.Set(aba.ahi.Nr(), aba.ahi.du());
                var closed2 = await Task.Run(() => Bloat.Close(App.Set.App.BoostAggressive));
                foreach (var n in closed2) App.Win.AddLog(aba.ahi.NU() + n, aba.ahi.ao());
                prog.Set(aba.ahi.Nr(), closed2.Count > 0 ? aba.ahi.ao() : aba.ahi.NV(), closed2.Count > 0 ? aba.ahi.NW() + string.Join(aba.ahi.DU(), closed2) : aba.ahi.Nw());
                prog.Set(aba.ahi.LE(), aba.ahi.du());
                var freed = await Task.Run(() => Native.FreeRam());
                App.Win.AddLog(aba.ahi.NO() + freed + aba.ahi.NX(), aba.ahi.ao());
                prog.Set(aba.ahi.LE(), aba.ahi.ao(), aba.ahi.NP() + freed + aba.ahi.cM());
                prog.Set(aba.ahi.NT(), aba.ahi.du());
                // A helper process runs with no window and gets up to three seconds to exit. Any
                // failure is ignored, and the row is still marked ao().
                await Task.Run(() => { try { using var p = Process.Start(new ProcessStartInfo(aba.ahi.Nl(), aba.ahi.NM()) { CreateNoWindow = true, UseShellExecute = false }); p?.WaitForExit(3000); } catch { } });
                prog.Set(aba.ahi.NT(), aba.ahi.ao());
                // The summary adds the count from the handle-based kills to the count from
                // Bloat.Close, and it mentions that total only when it is above zero.
                var tot = closed.Count + closed2.Count;
                prog.Finish(aba.ahi.Nx(), aba.ahi.NP() + freed + aba.ahi.NX() + (tot > 0 ? aba.ahi.NY() + tot + aba.ahi.Ny() : aba.ahi.a()) + aba.ahi.Dv());
            }
            catch (Exception ex) { prog.Finish(aba.ahi.NZ(), ex.Message); }
            finally { _boostRunning = false; }
        }

        public static async void FreeRam()
        {
            // There is no try block here, so an exception from Native.FreeRam escapes this async
            // void method.
            var freed = await Task.Run(() => Native.FreeRam());
            App.Win.AddLog(aba.ahi.NO() + freed + aba.ahi.No(), aba.ahi.ao());
            App.Toast(aba.ahi.NP() + freed + aba.ahi.Np());
        }

        public static async void PlayGame(string name, string path)
        {
            // A missing file gets a toast and stops before any RAM is freed.
            if (!File.Exists(path)) { App.Toast(name + aba.ahi.nP() + path + aba.ahi.np()); return; }
            App.Toast(aba.ahi.nQ() + name + aba.ahi.nq());
            long before = 0;
            // If freeing RAM fails, 'before' stays 0, and that 0 is what gets logged.
            try { before = await Task.Run(() => Native.FreeRam()); }
            catch { }
            try
            {
                // The game path is wrapped in az() on both sides. It is passed to a program under
                // the Windows folder, not started directly.
                Process.Start(new ProcessStartInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), aba.ahi.lM()), aba.ahi.az()+path+aba.ahi.az()) { UseShellExecute = false });
                App.Win.AddLog(aba.ahi.nR() + name + aba.ahi.nr() + before + aba.ahi.nS(), aba.ahi.ao());
            }
            catch (Exception ex) { App.Toast(aba.ahi.ns()+name+aba.ahi.av()+ex.Message); }
        }

        /// <summary>
        /// The engine call is fire-and-forget. The callback ignores its result and only shows a
        /// toast.
        /// </summary>
        public static void RestorePoint() => App.Eng.Fire(aba.ahi.cm(), aba.ahi.cN(), null, _ => App.Toast(aba.ahi.Nm()));

        public static void BiosPage(string maker, string model)
        {
            // A null maker is treated as a(). Matching is case-insensitive because the maker is
            // lowercased.
            var m = (maker ?? aba.ahi.a()).ToLowerInvariant();
            // The first matching maker test in this chain opens its fixed URL and ends the method.
            // The order matters when a maker string matches more than one test.
            string url =
                m.Contains(aba.ahi.cn()) || m.Contains(aba.ahi.cO()) ? aba.ahi.ct()
              : m.Contains(aba.ahi.co()) || m == aba.ahi.cP() || m.StartsWith(aba.ahi.cp()) ? aba.ahi.cT()
              : m.Contains(aba.ahi.cQ()) ? aba.ahi.cs()
              : m.Contains(aba.ahi.cq()) ? aba.ahi.cS()
              : m.Contains(aba.ahi.cR()) ? aba.ahi.cr()
              : null;
            if (url != null) { OpenUrl(url); return; }
            // If no fixed URL applies, a second chain picks an extra term that is added to the
            // query, again with the first match winning.
            var asusLike =
                m.Contains(aba.ahi.cU()) || m.Contains(aba.ahi.cu()) ? aba.ahi.Dc()
              : m.Contains(aba.ahi.cV()) || m.Contains(aba.ahi.cv()) ? aba.ahi.DC()
              : m.Contains(aba.ahi.cW()) ? aba.ahi.Db()
              : m.Contains(aba.ahi.cw()) ? aba.ahi.DB()
              : m.Contains(aba.ahi.cX()) ? aba.ahi.Da()
              : m.Contains(aba.ahi.cx()) ? aba.ahi.DA()
              : m.Contains(aba.ahi.cY()) ? aba.ahi.cz()
              : m.Contains(aba.ahi.cy()) ? aba.ahi.cZ()
              : null;
            // The model is cleaned by removing matches of the DD() pattern and then trimmed.
            model = Regex.Replace(model ?? aba.ahi.a(), aba.ahi.DD(), aba.ahi.a()).Trim();
            // When asusLike matched, the query is the cleaned model alone. Otherwise it is the
            // maker and model joined by D(), and a blank result becomes Dd().
            var query = asusLike != null ? model : (maker + aba.ahi.D() + model).Trim();
            if (string.IsNullOrWhiteSpace(query)) query = aba.ahi.Dd();
            OpenUrl(aba.ahi.DE() + Uri.EscapeDataString(query.Trim() + aba.ahi.De() + (asusLike != null ? aba.ahi.DF() + asusLike : aba.ahi.a())));
        }

        public static void GpuDriverPage()
        {
            // The vendor text and the catalog brand are lowercased into one string. Brand falls
            // back to a() when the catalog is not a JSON object.
            var vendor = (App.Vendor ?? aba.ahi.a()).ToLowerInvariant();
            var brand = App.Catalog.ValueKind == JsonValueKind.Object ? J.S(J.P(App.Catalog, aba.ahi.Df()), aba.ahi.DG(), aba.ahi.a()) : aba.ahi.a();
            var q = (vendor + aba.ahi.D() + brand.ToLowerInvariant());
            // There are three vendor tests in order, and the first match opens its page. When no
            // brand is known, a fixed text stands in for "brand + Dh()". Anything unmatched uses
            // the brand with DM() added.
            if (q.Contains(aba.ahi.Dg()) || q.Contains(aba.ahi.DH())) { OpenUrl(aba.ahi.DE() + Uri.EscapeDataString((string.IsNullOrWhiteSpace(brand) ? aba.ahi.DI() : brand + aba.ahi.Dh()) + aba.ahi.Di())); return; }
            if (q.Contains(aba.ahi.DJ()) || q.Contains(aba.ahi.Dj())) { OpenUrl(aba.ahi.DE() + Uri.EscapeDataString((string.IsNullOrWhiteSpace(brand) ? aba.ahi.DK() : brand + aba.ahi.Dh()) + aba.ahi.Dk())); return; }
            if (q.Contains(aba.ahi.cy()))  { OpenUrl(aba.ahi.DE() + Uri.EscapeDataString((string.IsNullOrWhiteSpace(brand) ? aba.ahi.DL() : brand + aba.ahi.Dh()) + aba.ahi.Dl())); return; }
            OpenUrl(aba.ahi.DE() + Uri.EscapeDataString((brand + aba.ahi.DM()).Trim()));
        }

        public static async void RevertAll()
        {
            if (!App.Win.Ask(aba.ahi.nT(), aba.ahi.by())) return;
            try
            {
                var r = await App.Eng.Do(aba.ahi.nt(), aba.ahi.nU());
                // The counts arrive as JSON numbers, are read as doubles and are cast to int. A
                // missing field counts as 0.
                int reverted = (int)J.D(r, aba.ahi.nu(), 0d), failed = (int)J.D(r, aba.ahi.nV(), 0d);
                var restart = J.B(r, aba.ahi.mh());
                // When nothing was reverted, only a toast appears. The pending-restart list and
                // the banner are left as they were.
                if (reverted == 0) App.Toast(aba.ahi.nv()+(failed > 0 ? failed + aba.ahi.nw() : aba.ahi.nW()));
                else
                {
                    App.Toast(aba.ahi.nX() + reverted + aba.ahi.nx() + (restart ? aba.ahi.ny() : aba.ahi.nY()) + (failed > 0 ? aba.ahi.D() + failed + aba.ahi.nZ() : aba.ahi.a()));
                    // The pending list is replaced, not appended to. It ends up holding at most
                    // the single nz() entry, it is saved, and the banner follows whether the list
                    // is empty.
                    App.Set.App.PendingRestart.Clear();
                    if (restart) App.Set.App.PendingRestart.Add(aba.ahi.nz());
                    App.Set.Save();
                    App.Win.SetRestartBanner(App.Set.App.PendingRestart.Count > 0);
                }
            }
            catch (Exception ex) { App.Toast(aba.ahi.OA() + ex.Message); }
        }
        public static void OpenUrl(string url)
        {
            // UseShellExecute hands the URL to the system's default handler. Launch errors are
            // ignored.
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch { }
        }
    }
}
