using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using AlbeLix.Models;

namespace AlbeLix.Helpers;

/// <summary>
/// Adapted from here: https://stackoverflow.com/questions/2118334/how-to-get-all-display-monitors-in-a-wpf-app
/// And here: https://stackoverflow.com/questions/27656789/how-to-get-monitor-information-based-on-point-x-y-in-wpf
/// </summary>
public static class MonitorHelper
{
    public static HandleRef NullHandleRef { get; set; } = new HandleRef(null, IntPtr.Zero);
    
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern bool GetMonitorInfo(HandleRef hmonitor, [In, Out] MonitorInfoEx info);

    private const int MonitorinfofPrimary = 0x00000001;
    
    delegate bool MonitorEnumProc(IntPtr monitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr lParam);

    [DllImport("user32.dll", ExactSpelling = true)]
    static extern bool EnumDisplayMonitors(HandleRef hdc, IntPtr rcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

    /// <summary>
    /// Gathers one Monitor per display while EnumDisplayMonitors runs; the list is only complete
    /// after that call returns.
    /// </summary>
    private sealed class MonitorEnumCallback
    {
        public ArrayList Monitors { get; }

        public MonitorEnumCallback() => Monitors = new ArrayList();

        /// <summary>
        /// Called once per display; returning true keeps the enumeration going, false would stop it
        /// after this monitor.
        /// </summary>
        public bool Callback(IntPtr monitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr lparam)
        {
            // cbSize is set by the field initializer, which GetMonitorInfo needs to accept the
            // extended structure.
            MonitorInfoEx info1 = new MonitorInfoEx();
            GetMonitorInfo(new HandleRef(null, monitor), info1);
            // Width and height are always non-negative, e.g. left -1920 and right 0 give a width
            // of 1920.
            System.Windows.Rect monitorRect = new System.Windows.Rect(info1.rcMonitor.left, info1.rcMonitor.top, CalculatePointDistance(info1.rcMonitor.right, info1.rcMonitor.left), CalculatePointDistance(info1.rcMonitor.bottom, info1.rcMonitor.top));
            System.Windows.Rect workAreaRect = new System.Windows.Rect(info1.rcWork.left, info1.rcWork.top, CalculatePointDistance(info1.rcWork.right, info1.rcWork.left), CalculatePointDistance(info1.rcWork.bottom, info1.rcWork.top));
            // Tests the same bit as MonitorinfofPrimary.
            bool isPrimary = (info1.dwFlags & 1) != 0;
            // szDevice is a fixed 32-char buffer padded with NUL chars, which are trimmed off
            // here.
            string deviceName = new string(info1.szDevice).TrimEnd(new char[1]);
            // The raw edges are passed separately so point tests can use device pixels rather than
            // the Rect values.
            Monitors.Add(new Monitor(monitorRect, workAreaRect, deviceName, isPrimary, info1.rcMonitor.left, info1.rcMonitor.right, info1.rcMonitor.top, info1.rcMonitor.bottom));
            return true;
        }

        /// <summary>
        /// Calculates the difference between points respectively the distances
        /// This basically calculates the pixel count
        /// </summary>
        /// <param name="d1">Value of point 1</param>
        /// <param name="d2">Value of point 2</param>
        /// <returns>The Distance/Pixel-count</returns>
        private static double CalculatePointDistance(double d1, double d2)
        {
            // Returns the absolute difference of the two values, e.g. (-1920, 0) gives 1920 and
            // (-100, -300) gives 200.
            if (d1 < 0 && d2 >= 0)
            {
                return -1 * d1 + d2;
            }

            if (d1 >= 0 && d2 < 0)
            {
                return -1 * d2 + d1;
            }

            if (d1 < 0 && d2 < 0)
            {
                if (d1 < d2)
                {
                    return -1 * (d1 - d2);
                }

                return -1 * (d2 - d1);
            }

            if (d1 > d2)
            {
                return (d1 - d2);
            }

            return (d2 - d1);
        }
    }

    /// <summary>
    /// Gets all currently active monitors
    /// </summary>
    /// <returns>The list of active monitors</returns>
    public static List<Monitor> GetAllMonitors()
    {
        MonitorEnumCallback enumCallback = new MonitorEnumCallback();
        // Kept in a local so the delegate stays alive while native code calls it back.
        MonitorEnumProc d = enumCallback.Callback;
        EnumDisplayMonitors(NullHandleRef, IntPtr.Zero, d, IntPtr.Zero);
        return new List<Monitor>(enumCallback.Monitors.Cast<Monitor>());
    }

    /// <summary>
    /// Gets the monitor based on the current location
    /// </summary>
    /// <param name="monitors">All active monitors</param>
    /// <param name="x">Point x-Coord</param>
    /// <param name="y">Point y-Coord</param>
    /// <returns>The matching monitor or null</returns>
    public static Monitor GetMonitorFromPoint(List<Monitor> monitors, double x, double y)
    {
        // A null or empty list returns null rather than throwing.
        if (monitors != null && monitors.Count > 0)
        {
            foreach (var monitor in monitors)
            {
                // Edges are inclusive, so a point on a border shared by two monitors matches
                // whichever comes first in the list.
                if (x >= monitor.Left && x <= monitor.Right && y >= monitor.Top && y <= monitor.Bottom)
                {
                    return monitor;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a value indicating whether a rectangle is fully in the monitor area.
    /// </summary>
    /// <returns>true if the rectangle lies completely inside the monitor</returns>
    public static bool IsRectangleCompletelyInMonitor(Monitor monitor, System.Windows.Rect rect)
    {
        if (monitor == null)
        {
            return false;
        }

        // A rectangle touching the monitor edges still counts as inside.
        if (rect.Left >= monitor.Left && 
            rect.Right <= monitor.Right &&
            rect.Top >= monitor.Top &&
            rect.Bottom <= monitor.Bottom)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Check if the given width and height is completely inside the working area of the monitor and then returns the coordinates of a centered rectangle
    /// with the given size in the monitor working area.
    /// </summary>
    public static System.Windows.Rect? GetCenteredAppRectInMonitor(Monitor monitor, double width, double height)
    {           
        // Returns null for no monitor, a non-positive size, or a size bigger than the work area.
        if (monitor != null && width > 0 && height > 0 && monitor.WorkingArea.Height >= height && monitor.WorkingArea.Width >= width)
        {
            // Example: a work area at left 0, width 1920 and a width of 800 gives an x of 960 -
            // 400 = 560.
            double centerX = monitor.WorkingArea.Left + monitor.WorkingArea.Width / 2;
            double centerY = monitor.WorkingArea.Top + monitor.WorkingArea.Height / 2;
            double appRectX = centerX - width / 2; 
            double appRectY = centerY - height / 2; 
            return new System.Windows.Rect(appRectX, appRectY, width, height);
        }

        return null;
    }

    /// <summary>
    /// Layout must match the native MONITORINFOEX, so fields cannot be reordered.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
    private sealed class MonitorInfoEx
    {
        internal int cbSize = Marshal.SizeOf(typeof(MonitorInfoEx));
        internal Rect rcMonitor = new Rect();
        internal Rect rcWork = new Rect();
        internal int dwFlags = 0;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        internal char[] szDevice = new char[32];
    }

    /// <summary>
    /// Mirrors the native RECT; the field order left, top, right, bottom matters.
    /// </summary>
    private struct Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
