using System.Collections.Generic;
using System.Windows.Media;

namespace EasyLineArt.Model;

/// <summary>
/// Undo/redo records for coloring sessions. Bitmap undo uses changed-pixel deltas; text/color use full state.
/// </summary>
public sealed class Snapshot
{
    /// <summary>
    /// Plain fields copied from a TextOverlayItem, and the item itself, which the undo puts back
    /// with these values so that earlier undo records still find it.
    /// </summary>
    public sealed class TextOverlaySnapshot
    {
        public EasyLineArt.Model.ImageProcessing.TextOverlayItem Overlay;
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
