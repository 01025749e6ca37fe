using System.Collections.Generic;
using System.Windows.Media;

namespace EasyLineArt.Model;

/// <summary>
/// Undo/redo records for coloring sessions. Bitmap undo uses changed-pixel deltas; text/color use full state.
/// </summary>
public sealed class Snapshot
{
    /// <summary>
    /// Plain fields copied from a TextOverlayItem so the undo record holds values, not the live
    /// bindable item.
    /// </summary>
    public sealed class TextOverlaySnapshot
    {
        public string Text;
        public float X;
        public float Y;
        public float FontSize;
        public string FontFamilyName;
    }

    public sealed class FullEditState
    {
        public Dictionary<int, Color> RegionColors;
        public byte[] BrushPixels;
        public List<TextOverlaySnapshot> Overlays;
    }

    public struct PixelChange
    {
        /// <summary>
        /// Index identifies the pixel within the buffer; the BGRA bytes hold the value to restore.
        /// </summary>
        public int Index;
        public byte B;
        public byte G;
        public byte R;
        public byte A;
    }
}
