/*
 * Sizes a WPF window to fit its content and places it centred on a reference point, clamped to the
 * top-left of the monitor under that point. It also hides a window from the Alt+Tab switcher by
 * adding the tool-window extended style. ResizeToContent depends on MonitorHelper to find the
 * monitor. RemoveWindowFromAltTab reads the extended style, ORs in the flag and writes it back
 * through a SetWindowLong wrapper. The wrapper picks the 32- or 64-bit user32 entry point and
 * turns a failed call into a Win32Exception.
 */
namespace AlbeLix.Helpers;

using System;
using System.Runtime.InteropServices;
using System.Windows;
using Models;
using System.Windows.Interop;
using System.Windows.Shell;

/// <summary>
/// Adapted from https://stackoverflow.com/questions/19289680/hide-the-application-from-alt-tab-and-taskbar#19289882
/// </summary>
public class WindowHelper
{
    /// <summary>
    /// Resize the window to the correct size with regards to one monitor.
    /// </summary>
    public static void ResizeToContent(Window window, FrameworkElement content, bool windowHasTitlebar)
    {
        // A null window or content leaves the window unchanged.
        if (content == null || window == null)
        {
            return;
        }

        // The reference point defaults to the centre of the primary screen, so a 1920x1080 primary
        // screen gives (960, 540).
        var origPointX = SystemParameters.PrimaryScreenWidth / 2;
        var origPointY = SystemParameters.PrimaryScreenHeight / 2;

        if (window.WindowStartupLocation == WindowStartupLocation.CenterOwner && window.Owner != null)
        {
            origPointX = window.Owner.Left + window.Owner.Width / 2;
            origPointY = window.Owner.Top + window.Owner.Height / 2;
        }

        // Measuring with unlimited space gives the content's natural width. Width is that plus 2,
        // unless a positive MaxWidth is smaller; for example, a desired width of 300 with MaxWidth
        // 250 gives 250, and with MaxWidth 0 gives 302.
        content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        // add a extra pixel, because making the window tiny big bigger, than the content is small, otherwise GridSplitter appear
        window.Width = content.MaxWidth > 0 && content.MaxWidth < content.DesiredSize.Width + 2 ? content.MaxWidth : content.DesiredSize.Width + 2;
        // Measuring again at the chosen width makes DesiredSize.Height the height the content
        // needs at that width, for example after text wraps.
        content.Measure(new Size(window.Width, double.PositiveInfinity));

        if (windowHasTitlebar)
        {
            window.Height = content.DesiredSize.Height + WindowChrome.GetWindowChrome(window).CaptionHeight;
        }
        else
        {
            window.Height = content.DesiredSize.Height;
        }

        var monitors = MonitorHelper.GetAllMonitors();
        // If the reference point lies on no monitor, the monitor containing screen point (1, 1) is
        // used instead.
        var monitor = MonitorHelper.GetMonitorFromPoint(monitors, origPointX, origPointY) ?? MonitorHelper.GetMonitorFromPoint(monitors, 1, 1);

        // With no monitor found, the size is already applied but the position is left as it was.
        if(monitor == null)
        {
            return;
        }

        var newWindowPointX = origPointX - (window.Width / 2);
        var newWindowPointY = origPointY - window.Height / 2;

        // Only the left and top edges are clamped; for example, a 2000-wide window centred at x
        // 960 would start at -40 and is moved to monitor.Left, while its right edge may still
        // extend past the monitor.
        window.Left = newWindowPointX > monitor.Left ? newWindowPointX : monitor.Left;
        window.Top = newWindowPointY > monitor.Top ? newWindowPointY : monitor.Top;
    }

    /// <summary>
    /// Removes the window from alt tab default windows switcher
    /// </summary>
    /// <param name="window">The window.</param>
    public static void RemoveWindowFromAltTab(Window window)
    {
        // Handle is zero until the window's native window exists, so call this after the window
        // has been shown or its source has been created.
        var windowInteropHelper = new WindowInteropHelper(window);

        var exStyle = (int)GetWindowLong(windowInteropHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE);

        exStyle |= (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;
        SetWindowLong(windowInteropHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE, (IntPtr)exStyle);
    }

    [DllImport("user32.dll")]
    private static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

    /// <summary>
    /// Sets the window long.
    /// </summary>
    /// <param name="hWnd">The window handle.</param>
    /// <param name="nIndex">The index.</param>
    /// <param name="dwNewLong">The new long.</param>
    private static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
    {
        int error = 0;
        IntPtr result = IntPtr.Zero;

        // The last error is cleared first because SetWindowLong can return zero as a valid
        // previous value; failure is a zero result together with a non-zero error.
        SetLastError(0);

        // A 4-byte IntPtr means a 32-bit process, where user32 exports only SetWindowLong and not
        // SetWindowLongPtr.
        if (IntPtr.Size == 4)
        {
            int tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
            error = Marshal.GetLastWin32Error();
            result = new IntPtr(tempResult);
        }
        else
        {
            result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
            error = Marshal.GetLastWin32Error();
        }

        if ((result == IntPtr.Zero) && (error != 0))
        {
            throw new System.ComponentModel.Win32Exception(error);
        }

        return result;
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
    private static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
    private static extern int IntSetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
    private static extern void SetLastError(int dwErrorCode);

    /// <summary>
    /// Keeps only the low 32 bits, without an overflow check, for the 32-bit entry point.
    /// </summary>
    private static int IntPtrToInt32(IntPtr intPtr)
    {
        return unchecked((int)intPtr.ToInt64());
    }

    private enum GetWindowLongFields
    {
        GWL_EXSTYLE = (-20),
    }

    [Flags]
    private enum ExtendedWindowStyles
    {
        WS_EX_TOOLWINDOW = 0x00000080,
    }
}
