/*
 * Describes one display: full and working-area rectangles, name, primary flag, and four separate
 * edge coordinates.
 */
using System.Windows;

namespace AlbeLix.Models
{
    public sealed class Monitor
    {
        public Monitor(Rect bounds, Rect workingArea, string name, bool isPrimary, double left, double right, double top, double bottom)
        {
            Name = name;
            IsPrimary = isPrimary;
            Bounds = bounds;
            WorkingArea = workingArea;

            // The edges are stored exactly as passed and are not derived from Bounds or
            // WorkingArea, so nothing keeps them consistent with either.
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public Rect Bounds { get; set; }
        public Rect WorkingArea { get; set; }
        public string Name { get; set; }
        public bool IsPrimary { get; set; }

        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }
}
