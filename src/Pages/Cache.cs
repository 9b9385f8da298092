/*
 * Holds two JSON results, hardware and health, each fetched from the engine's slow query path and
 * each with its own loaded flag. After either load succeeds, Updated is raised on the UI
 * dispatcher so subscribers can refresh. The load methods are async void, so a failure is only
 * logged and that flag stays false. Displays builds a fresh list of connected screens on each
 * call.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using Rendara.Core;

namespace Rendara.Pages
{
    public static class Cache
    {
        public static JsonElement Hardware;
        public static bool HardwareLoaded;
        public static JsonElement Health;
        public static bool HealthLoaded;
        public static event System.Action Updated;
        public static async void LoadHardware()
        {
            // HardwareLoaded is set only after the assignment succeeds, so on an exception the
            // previous Hardware value and flag are kept.
            try { Hardware = J.P(await App.Eng.QuerySlow(aba.ahi.Oa()), aba.ahi.OB()); HardwareLoaded = true; Notify(); }
            catch (System.Exception exc) { Log.Write(aba.ahi.Ob() + exc.Message); }
        }
        public static async void LoadHealth()
        {
            try { Health = J.P(await App.Eng.QuerySlow(aba.ahi.OC()), aba.ahi.Oc()); HealthLoaded = true; Notify(); }
            catch (System.Exception exc) { Log.Write(aba.ahi.OD() + exc.Message); }
        }
        /// <summary>
        /// Queuing through the dispatcher means handlers run on the UI thread, after Notify has
        /// returned.
        /// </summary>
        static void Notify() { Application.Current.Dispatcher.BeginInvoke(new System.Action(() => Updated?.Invoke())); }
        public static List<System.Tuple<int, string, bool, int, int>> Displays()
        {
            var list = new List<System.Tuple<int, string, bool, int, int>>();
            int i = 0;
            foreach (var s in System.Windows.Forms.Screen.AllScreens)
            {
                i++;
                var cur = Rendara.Core.Native.DisplayCurrent(s.DeviceName);
                // Index is 1-based; the third slot is 0 when DisplayCurrent returns null.
                list.Add(System.Tuple.Create(i, s.DeviceName, s.Primary, cur != null ? cur[2] : 0, Rendara.Core.Native.DisplayMaxHz(s.DeviceName)));
            }
            return list;
        }
    }
}
