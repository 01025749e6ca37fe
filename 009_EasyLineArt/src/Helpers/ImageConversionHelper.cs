using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace EasyLineArt.Helpers;

/// <summary>
/// Provides utility methods for image conversion and preprocessing operations,
/// including tensor transformations, post-processing, resizing, and color distance calculations.
/// </summary>
public static class ImageConversionHelper
{
    #region Image-to-Tensor

    /// <summary>
    /// Converts an image to a ONNX tensor with shape [1, 3, Height, Width].
    /// </summary>
    /// <remarks>
    /// Channel ordering: NCHW (batch=1, channels=3, height=Height, width=Width).
    /// Normalization: RGB values divided by 255 for [0,1] range.
    /// Output: Float32Array ready for ONNX Runtime inference.
    /// </remarks>
    public static DenseTensor<float> ImageToTensor(Bitmap bitmap, int width, int height)
    {
        // Dimensions are listed height before width, matching NCHW indexing [batch, channel, y,
        // x].
        var tensor = new DenseTensor<float>(new[] { 1, 3, height, width });

        for (var y = 0; y < height; y++)
        {
            for (var x = 0; x < width; x++)
            {
                // GetPixel is called once per pixel, so cost grows with width times height; width
                // and height must not exceed the bitmap's size.
                var pixel = bitmap.GetPixel(x, y);

                // RGB in [0, 1] range
                tensor[0, 0, y, x] = pixel.R / 255.0f;
                tensor[0, 1, y, x] = pixel.G / 255.0f;
                tensor[0, 2, y, x] = pixel.B / 255.0f;
            }
        }

        return tensor;
    }

    /// <summary>
    /// Applies preprocessing to resize image to target size and convert to tensor.
    /// </summary>
    public static DenseTensor<float> ApplyPreprocessing(Bitmap image, int size)
    {
        if (image == null)
        {
            throw new ArgumentNullException(nameof(image));
        }

        if (size <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(size));
        }

        // Squashes the image into a size-by-size square whatever its aspect ratio, so non-square
        // photos are stretched.
        using (var resized = new Bitmap(size, size, PixelFormat.Format24bppRgb))
        {
            using (var graphics = Graphics.FromImage(resized))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.CompositingQuality = CompositingQuality.HighQuality;

                graphics.DrawImage(image, 0, 0, size, size);
            }

            // The tensor is filled before the using block ends, so disposing the resized bitmap
            // afterward is fine.
            return ImageToTensor(resized, size, size);
        }
    }

    /// <summary>
    /// Loads an image from disk and prepares it for display in WPF.
    /// </summary>
    public static BitmapSource LoadBitmap(string path)
    {
        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        // OnLoad reads the whole file during EndInit, so the file is not left locked afterward.
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.UriSource = new Uri(path);
        bitmap.EndInit();
        // Freezing makes the bitmap usable from threads other than the one that created it.
        bitmap.Freeze();
        return bitmap;
    }

    /// <summary>
    /// Converts model output tensors to grayscale bitmaps.
    /// </summary>
    /// <remarks>
    /// Reads the first channel of the output tensor ([1, 1, Height, Width])
    /// and converts it to a grayscale bitmap for rendering.
    /// </remarks>
    public static Bitmap ApplyPostProcessing(Tensor<float> tensor, int targetWidth, int targetHeight)
    {
        if (tensor == null)
        {
            throw new ArgumentNullException(nameof(tensor));
        }

        // Expects a [1, 1, H, W] layout; only channel 0 of batch 0 is read.
        var height = tensor.Dimensions[2];
        var width = tensor.Dimensions[3];

        // Create grayscale bitmap from tensor
        var grayscale = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        var bitmapData = grayscale.LockBits(
            new Rectangle(0, 0, width, height),
            ImageLockMode.WriteOnly,
            PixelFormat.Format24bppRgb);

        unsafe
        {
            // Each row begins Stride bytes after the last, and Stride may exceed width*3 because
            // of padding.
            var ptr = (byte*)bitmapData.Scan0;
            var stride = bitmapData.Stride;

            for (var y = 0; y < height; y++)
            {
                var row = ptr + (y * stride);
                for (var x = 0; x < width; x++)
                {
                    // Clamp the values and convert to 0-255 range.
                    var grayValue = (byte)Clamp(tensor[0, 0, y, x] * 255.0f, 0.0f, 255.0f);
                    // Writing the same value to B, G and R gives grey in 24bpp.
                    row[x * 3] = grayValue;
                    row[x * 3 + 1] = grayValue;
                    row[x * 3 + 2] = grayValue;
                }
            }

            grayscale.UnlockBits(bitmapData);
        }

        // Resize to the requested target size.
        if (targetWidth > 0 && targetHeight > 0 && (targetWidth != width || targetHeight != height))
        {
            var resized = new Bitmap(targetWidth, targetHeight, PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(resized))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.DrawImage(grayscale, 0, 0, targetWidth, targetHeight);
            }

            // The intermediate bitmap is disposed here; the caller owns whichever bitmap is
            // returned.
            grayscale.Dispose();
            return resized;
        }

        return grayscale;
    }

    /// <summary>
    /// Clamps a value to safe color ranges.
    /// </summary>
    private static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

    #endregion

    /// <summary>
    /// Calculates Euclidean distance between two colors in RGB space.
    /// </summary>
    public static double GetColorDistance(Color c1, Color c2)
    {
        var dr = c1.R - c2.R;
        var dg = c1.G - c2.G;
        var db = c1.B - c2.B;
        // Example: black against white gives sqrt(3*255²), about 441.7, the largest possible
        // value.
        return Math.Sqrt((dr * dr) + (dg * dg) + (db * db));
    }
}
