using System;

namespace Rendara.Core
{
    // One published reading of the FPS monitor: the tracked app and its frame statistics.
    public sealed class FpsData
    {
        public string? Error;
        public bool Running;
        public string App = "";
        /// <summary>
        /// Pid -1 means no process is tracked. Hist holds at most the last 240 frame times, oldest
        /// first.
        /// </summary>
        public int Pid = -1;
        public int Fps;
        public double Avg;
        public double Low1;
        public double Low01;
        public double FrameMs;
        public double[] Hist = Array.Empty<double>();
    }
}
