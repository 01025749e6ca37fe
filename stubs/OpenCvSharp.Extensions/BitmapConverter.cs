// Working replacement for OpenCvSharp4.Extensions' BitmapConverter (package not served here): only
// ToMat / ToBitmap, copying 24-bit (CV_8UC3, BGR) and 32-bit (CV_8UC4, BGRA) pixels row by row
// through LockBits. Other bitmap formats are first drawn into a 24-bit copy.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    /// <summary>
    /// Converts between System.Drawing bitmaps and OpenCV matrices.
    /// </summary>
    public static class BitmapConverter
    {
        public static Mat ToMat(Bitmap src)
        {
            if (src == null)
            {
                throw new ArgumentNullException(nameof(src));
            }

            int channels;
            switch (src.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    channels = 3;
                    break;
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppRgb:
                    channels = 4;
                    break;
                // Indexed and other formats are redrawn into a 3-channel BGR copy, so an 8-bit
                // indexed bitmap yields CV_8UC3 here. OpenCvSharp's BitmapConverter turns such a
                // bitmap into a single-channel matrix.
                default:
                    using (var copy = new Bitmap(src.Width, src.Height, PixelFormat.Format24bppRgb))
                    {
                        using (var graphics = Graphics.FromImage(copy))
                        {
                            graphics.DrawImage(src, 0, 0, src.Width, src.Height);
                        }

                        return ToMat(copy);
                    }
            }

            var mat = new Mat(src.Height, src.Width, channels == 3 ? MatType.CV_8UC3 : MatType.CV_8UC4);
            var data = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
            try
            {
                CopyRows(data.Scan0, data.Stride, mat.Data, (int)mat.Step(), src.Width * channels, src.Height);
            }
            finally
            {
                src.UnlockBits(data);
            }

            return mat;
        }

        public static Bitmap ToBitmap(Mat src)
        {
            if (src == null)
            {
                throw new ArgumentNullException(nameof(src));
            }

            var channels = src.Channels();
            // Single-channel matrices throw here, whereas OpenCvSharp's ToBitmap turns them into
            // an 8-bit indexed grayscale bitmap.
            if (src.Depth() != MatType.CV_8U || (channels != 3 && channels != 4))
            {
                throw new NotSupportedException("Only 8-bit matrices with 3 or 4 channels are supported.");
            }

            var format = channels == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            var bitmap = new Bitmap(src.Width, src.Height, format);
            var data = bitmap.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.WriteOnly, format);
            try
            {
                CopyRows(src.Data, (int)src.Step(), data.Scan0, data.Stride, src.Width * channels, src.Height);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            return bitmap;
        }

        private static void CopyRows(IntPtr source, int sourceStride, IntPtr target, int targetStride, int rowLength, int rows)
        {
            var row = new byte[rowLength];
            for (var y = 0; y < rows; y++)
            {
                Marshal.Copy(source + y * sourceStride, row, 0, rowLength);
                Marshal.Copy(row, 0, target + y * targetStride, rowLength);
            }
        }
    }
}
