/*
 * Stores one play session's summary figures as settable properties that System.Text.Json can
 * serialize; Game starts from aba.ahi.a() rather than null.
 */
using System.Text.Json;

namespace Rendara.Core;

public sealed class SessionRecord
{
    public string Game { get; set; } = aba.ahi.a();
    public DateTime Start { get; set; }
    public double Minutes { get; set; }
    public double AvgFps { get; set; }
    public double Low1 { get; set; }
    public double MaxGpuTemp { get; set; }
    public double MaxCpuTemp { get; set; }
    public double AvgGpu { get; set; }
    public double AvgCpu { get; set; }
    public double PeakRamPct { get; set; }
}
