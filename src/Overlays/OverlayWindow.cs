/*
 * Captures the native handle on SourceInitialized and passes it, together with ClickThrough, to
 * Native.MakeOverlay. Until then Hwnd is zero, so SetClickThrough only records the flag, Top does
 * nothing and Scale returns 1. Subclasses place themselves in Position, which runs on Loaded and
 * on every SizeChanged.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Rendara.Core;

namespace Rendara.Overlays;

/// <summary>Transparent always-on-top click-through base. DPI & topmost handled.</summary>
public abstract class OverlayWindow : Window
{
    protected nint Hwnd;

    /// <summary>
    /// Field order matches the native rectangle that GetWindowRect fills: left, top, right, bottom.
    /// </summary>
    public struct RECT { public int L, T, R, B; }

    [DllImport("user32.dll")]
    public static extern bool GetWindowRect(nint h, out RECT r);

    protected abstract void Position();
    public abstract void Apply();

    /// <summary>
    /// Ratio of the window's DPI to 96; for example, 144 DPI gives 1.5.
    /// </summary>
    protected double Scale => Hwnd == IntPtr.Zero ? 1 : Native.GetDpiForWindow(Hwnd) / 96.0;

    protected bool ClickThrough = true;

    protected OverlayWindow()
    {
        WindowStyle = WindowStyle.None;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        Topmost = true;
        ShowInTaskbar = false;
        ShowActivated = false;
        ResizeMode = ResizeMode.NoResize;
        SizeToContent = SizeToContent.WidthAndHeight;
        Focusable = false;
        FontFamily = Ui.Res<FontFamily>(aba.ahi.fG());
        UseLayoutRounding = true;

        SourceInitialized += (_, _) =>
        {
            Hwnd = new WindowInteropHelper(this).Handle;
            Native.MakeOverlay(Hwnd, ClickThrough);
        };
        SizeChanged += (_, _) => Position();
        Loaded += (_, _) => Position();
    }

    public void SetClickThrough(bool on)
    {
        ClickThrough = on;
        if (Hwnd != IntPtr.Zero) Native.MakeOverlay(Hwnd, on);
    }

    public void Top()
    {
        if (Hwnd != IntPtr.Zero) Native.KeepOnTop(Hwnd);
    }

    /// <summary>
    /// Returns width and height in physical pixels taken from the window rectangle. It needs Hwnd
    /// to be set, which Position in PerfOverlay checks before calling it.
    /// </summary>
    protected void PhysSize(out int w, out int h)
    {
        GetWindowRect(Hwnd, out var r);
        w = r.R - r.L;
        h = r.B - r.T;
    }
}
