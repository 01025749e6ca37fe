/*
 * Turns a source image into either a line-art coloring page made by an ONNX model or a
 * paint-by-numbers page built on top of that line art, then saves the result as a temp PNG and
 * returns it with an optional color legend. ProcessAsync runs the work on a pool thread and picks
 * one of the two generators; GeneratePaintByNumbers first calls GenerateColoringPage, then labels
 * the enclosed regions and numbers them by average color. Each saved temp path goes into one
 * static list shared by all instances under a lock, and CleanupTempFiles deletes those files.
 * AddTextOverlay stands apart and draws outlined text onto a WPF image.
 */
using CytaLin.Commons.Interfaces;
using EasyLineArt.Helpers;
using EasyLineArt.Interfaces;
using EasyLineArt.Model;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.ImageProcessing;
using Easy.MessageHub;
using Microsoft.ML.OnnxRuntime;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace EasyLineArt.Services
{
    public sealed class ImageProcessingService : IImageProcessingService
    {
        private readonly ICytaLin _log;
        private readonly IMessageHub _messageHub;
        /// <summary>
        /// Static, so every instance records into the same list; ProcessAsync adds under a lock and
        /// only CleanupTempFiles removes entries.
        /// </summary>
        private static readonly List<string> _tempFiles = new List<string>();

        public ImageProcessingService(ICytaLin log, IMessageHub messageHub)
        {
            _log = log;
            _messageHub = messageHub;
        }

        // ==========================================
        // 1. Processing Pipeline
        // ==========================================
        public async Task<ProcessingResult> ProcessAsync(ProcessingOptions options, IProgress<int> progress, CancellationToken cancellationToken = default)
        {
            // Because the token is also passed to Task.Run, a token already cancelled before the
            // work starts cancels the task itself, and the await throws instead of returning a
            // failed result.
            return await Task.Run(() =>
            {
                Bitmap sourceBitmap = null;
                try
                {
                    progress?.Report(10);
                    // The source file is opened here and disposed on every path, including
                    // failures and cancellation.
                    sourceBitmap = new Bitmap(options.SourceImagePath);

                    cancellationToken.ThrowIfCancellationRequested();

                    Bitmap outputBitmap = null;
                    Dictionary<int, Color> colorLegend = null;

                    // Any mode other than ColoringPage takes the paint-by-numbers branch.
                    if (options.Mode == OutputMode.ColoringPage)
                    {
                        _log.Info($"Generating coloring page using model style: {options.LineArtModelStyle}");
                        outputBitmap = GenerateColoringPage(sourceBitmap, options, progress, cancellationToken);
                    }
                    else
                    {
                        _log.Info($"Generating paint-by-numbers using model style: {options.LineArtModelStyle}");
                        var result = GeneratePaintByNumbers(sourceBitmap, options, progress, cancellationToken);
                        outputBitmap = result.outputImage;
                        colorLegend = result.colorLegend;
                    }

                    progress?.Report(90);

                    // The "N" format gives 32 hex digits with no hyphens, so each call gets its
                    // own file name in the user's temp folder.
                    string tempFilePath = Path.Combine(Path.GetTempPath(), $"EasyLineArt_{Guid.NewGuid():N}.png");
                    if (outputBitmap != null)
                    {
                        outputBitmap.Save(tempFilePath, ImageFormat.Png);
                        outputBitmap.Dispose();

                        // Calls can run at the same time on different pool threads, so adds to the
                        // shared list are serialized with the same lock CleanupTempFiles takes.
                        lock (_tempFiles)
                        {
                            _tempFiles.Add(tempFilePath);
                        }
                    }
                    sourceBitmap.Dispose();

                    progress?.Report(100);

                    // The returned image is read back from the saved file, because the generated
                    // bitmap was already disposed after saving.
                    return new ProcessingResult
                    {
                        Success = true,
                        TempFilePath = tempFilePath,
                        OutputImage = ImageConversionHelper.LoadBitmap(tempFilePath),
                        ColorLegend = colorLegend
                    };
                }
                catch (OperationCanceledException ex)
                {
                    // Cancellation is turned into a failed result with the message "Cancelled."
                    // rather than an exception; any other failure returns its own message.
                    _log.Error("Image processing was cancelled by the user.", ex);
                    return new ProcessingResult { Success = false, ErrorMessage = "Cancelled." };
                }
                catch (Exception ex)
                {
                    _log.Error("Image processing failed: " + ex.Message);
                    return new ProcessingResult { Success = false, ErrorMessage = ex.Message };
                }
                finally
                {
                    sourceBitmap?.Dispose();
                }
            }, cancellationToken);
        }

        // ==========================================
        // 2. Add Text Overlays
        // ==========================================
        public BitmapSource AddTextOverlay(BitmapSource source, ObservableCollection<TextOverlayItem> overlays)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            // With nothing to draw, the same instance is returned as it is, not a frozen copy.
            if (overlays == null || overlays.Count == 0) return source;

            // Converting to Bgra32 fixes every pixel at 4 bytes, which the stride below depends
            // on; a width of 800 gives a stride of 3200 bytes.
            var converted = new FormatConvertedBitmap(source, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            int width = converted.PixelWidth;
            int height = converted.PixelHeight;

            int stride = width * 4;
            byte[] pixelData = new byte[stride * height];
            converted.CopyPixels(pixelData, stride, 0);

            // Bgra32 and GDI+ Format32bppArgb share the same B, G, R, A byte order in memory, and
            // a 32-bit row needs no padding, so the raw bytes can be copied straight in.
            Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Marshal.Copy(pixelData, 0, bmpData.Scan0, pixelData.Length);
            bmp.UnlockBits(bmpData);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    foreach (var ov in overlays)
                    {
                        // One path object is reused for all overlays, so it is cleared first or
                        // earlier text would be drawn again.
                        path.Reset();

                        System.Drawing.FontFamily ff;
                        // The FontFamily constructor throws for a name that is not an installed
                        // font; such overlays fall back to Arial instead of failing the whole
                        // image.
                        try
                        {
                            ff = new System.Drawing.FontFamily(ov.FontFamilyName);
                        }
                        catch
                        {
                            ff = new System.Drawing.FontFamily("Arial");
                        }

                        // The text is laid out at the origin with style 0, which is regular, and
                        // an em size of FontSize; the matrix below then moves it to the overlay's
                        // position.
                        path.AddString(ov.Text, ff, 0, ov.FontSize, new PointF(0f, 0f), StringFormat.GenericTypographic);
                        ff.Dispose();

                        using (var m = new System.Drawing.Drawing2D.Matrix())
                        {
                            m.Translate(ov.X, ov.Y);
                            path.Transform(m);
                        }

                        // Letters are only stroked with a 2-pixel black outline and never filled;
                        // the round joins and caps keep sharp corners from spiking.
                        using (var pen = new System.Drawing.Pen(System.Drawing.Color.Black, 2f)
                        {
                            LineJoin = System.Drawing.Drawing2D.LineJoin.Round,
                            StartCap = System.Drawing.Drawing2D.LineCap.Round,
                            EndCap = System.Drawing.Drawing2D.LineCap.Round
                        })
                        {
                            g.DrawPath(pen, path);
                        }
                    }
                }
            }

            var bmpDataOut = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // BitmapSource.Create copies the locked pixels, which is why the GDI+ bitmap can be
            // unlocked and disposed right after.
            var result = BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, bmpDataOut.Scan0, bmpDataOut.Stride * height, bmpDataOut.Stride);
            bmp.UnlockBits(bmpDataOut);
            bmp.Dispose();

            // Freezing makes the result read-only, so it can be used from threads other than the
            // one that made it.
            result.Freeze();
            return result;
        }

        // ==========================================
        // 3. Coloring Page (Line Art)
        // ==========================================
        public Bitmap GenerateColoringPage(Bitmap sourceImage, ProcessingOptions options, IProgress<int> progress, CancellationToken ct)
        {
            // A value outside the enum falls back to Original, so the model file name is always
            // one of the defined style names.
            LineArtModelStyle modelStyle = Enum.IsDefined(typeof(LineArtModelStyle), options.LineArtModelStyle)
                ? (LineArtModelStyle)options.LineArtModelStyle
                : LineArtModelStyle.Original;

            // In a restricted build the Anime style shows the buy screen and returns null instead
            // of a bitmap; ProcessAsync then writes no file.
            if (RestrictedFeatureLimits.IsRestrictedBuild && options.LineArtModelStyle == LineArtModelStyle.Anime)
            {
                _messageHub.Publish(new Model.Messages.ShowBuyScreen());
                return null;
            }

            // The model is picked by style name, so Original loads Assets/AIModels/Original.onnx
            // under the application's base folder.
            string modelPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "AIModels", $"{modelStyle}.onnx");
            if (!File.Exists(modelPath))
                throw new FileNotFoundException($"ONNX model not found at: {modelPath}");

            // A new session is created on every call and disposed when the call ends, so a run
            // still going never sees its session disposed by a later one.
            using var session = new InferenceSession(modelPath);

            // These checks run after the model is loaded, so a missing model file is reported
            // before a null argument.
            if (sourceImage == null) throw new ArgumentNullException(nameof(sourceImage));
            if (options == null) throw new ArgumentNullException(nameof(options));

            ct.ThrowIfCancellationRequested();
            progress?.Report(10);

            var inputMeta = session.InputMetadata.Values.First();
            // The input size is read from the third dimension of the model's first input; a shape
            // of 1,3,512,512 gives 512, while an unfixed size, shown as a value of zero or less,
            // falls back to 1024.
            int inputSize = (inputMeta.Dimensions.Count() > 2 && inputMeta.Dimensions[2] > 0)
                ? inputMeta.Dimensions[2] : 1024;

            var tensor = ImageConversionHelper.ApplyPreprocessing(sourceImage, inputSize);
            progress?.Report(40);

            var inputName = session.InputMetadata.Keys.First();
            var inputs = new List<NamedOnnxValue> { NamedOnnxValue.CreateFromTensor(inputName, tensor) };

            progress?.Report(60);

            // The output tensor belongs to the results collection, so it is turned into a bitmap
            // inside this block, before the collection is disposed.
            using (var results = session.Run(inputs))
            {
                // A Cancel during the model run ends here, before the page is made.
                ct.ThrowIfCancellationRequested();
                var bitmap = ImageConversionHelper.ApplyPostProcessing(
                    results.First().AsTensor<float>(), sourceImage.Width, sourceImage.Height);

                progress?.Report(80);

                if (!options.InvertOutput)
                    return bitmap;

                // BitwiseNot flips every channel value, so 0 becomes 255 and 200 becomes 55; the
                // uninverted bitmap is disposed and the caller owns the new one.
                using (Mat mat = BitmapConverter.ToMat(bitmap))
                using (Mat invertedMat = new Mat())
                {
                    Cv2.BitwiseNot(mat, invertedMat);
                    Bitmap invertedBmp = BitmapConverter.ToBitmap(invertedMat);
                    bitmap.Dispose();
                    return invertedBmp;
                }
            }
        }

        // ==========================================
        // 4. Paint by Numbers
        // ==========================================
        public (Bitmap outputImage, Dictionary<int, Color> colorLegend) GeneratePaintByNumbers(Bitmap source, ProcessingOptions options, IProgress<int> progress, CancellationToken ct)
        {
            // This changes the caller's options object, so InvertOutput stays false after the
            // call; the threshold below works on the uninverted line art.
            options.InvertOutput = false;

            Bitmap lineArtBitmap = null;
            if (progress != null) progress.Report(10);

            lineArtBitmap = GenerateColoringPage(source, options, progress, ct);

            ct.ThrowIfCancellationRequested();

            // Putting the line art in a using block disposes it together with the matrices once
            // numbering is done.
            using (lineArtBitmap)
            using (Mat matOriginal = BitmapConverter.ToMat(source))
            using (Mat matLineArt = BitmapConverter.ToMat(lineArtBitmap))
            using (Mat matGray = new Mat())
            using (Mat matBinary = new Mat())
            {
                if (matLineArt.Channels() > 1)
                    Cv2.CvtColor(matLineArt, matGray, ColorConversionCodes.BGR2GRAY);
                else
                    matLineArt.CopyTo(matGray);

                // Pixels above 200 become 255 and the rest 0, so 180 turns to 0; the bright areas
                // become the regions to label and the darker lines become background.
                Cv2.Threshold(matGray, matBinary, 200, 255, ThresholdTypes.Binary);

                Mat labels = new Mat();
                Mat stats = new Mat();
                Mat centroids = new Mat();
                // Four-way connectivity keeps areas that touch only at a diagonal corner as
                // separate regions; label 0 is the background, and numLabels counts it.
                int numLabels = Cv2.ConnectedComponentsWithStats(matBinary, labels, stats, centroids, PixelConnectivity.Connectivity4);

                long[] sumsR = new long[numLabels];
                long[] sumsG = new long[numLabels];
                long[] sumsB = new long[numLabels];
                long[] pixelCounts = new long[numLabels];

                int imgW = matOriginal.Width;
                int imgH = matOriginal.Height;
                // Labels are read at the source image's coordinates, so the line art has to match
                // the source size, which holds because post-processing is given the source width
                // and height; Item0 through Item2 are blue, green and red in OpenCV order.
                for (int r = 0; r < imgH; r++)
                {
                    for (int c = 0; c < imgW; c++)
                    {
                        int label = labels.At<int>(r, c);
                        if (label == 0) continue;

                        Vec3b pixel = matOriginal.At<Vec3b>(r, c);
                        sumsB[label] += pixel.Item0;
                        sumsG[label] += pixel.Item1;
                        sumsR[label] += pixel.Item2;
                        pixelCounts[label]++;
                    }
                }

                if (progress != null) progress.Report(70);

                var colorRegistry = new Dictionary<int, System.Drawing.Color>();
                var labelToColorId = new Dictionary<int, int>();
                var validComponents = new List<(int id, System.Drawing.Color avgColor, long size)>();

                for (int i = 1; i < numLabels; i++)
                {
                    // Regions under 15 pixels get neither a color nor a number.
                    if (pixelCounts[i] < 15) continue;

                    // Integer division truncates the average, so a sum of 3000 over 20 pixels
                    // gives 150.
                    byte avgR = (byte)(sumsR[i] / pixelCounts[i]);
                    byte avgG = (byte)(sumsG[i] / pixelCounts[i]);
                    byte avgB = (byte)(sumsB[i] / pixelCounts[i]);
                    System.Drawing.Color avgColor = System.Drawing.Color.FromArgb(avgR, avgG, avgB);

                    validComponents.Add((i, avgColor, pixelCounts[i]));
                }

                // Largest regions come first, so they claim the palette slots and the lowest ids.
                var sortedComponents = validComponents.OrderByDescending(s => s.size).ToList();
                double strictThreshold = 35.0;
                int colorCounter = 1;

                // First pass builds the palette: a region joins the first registered color closer
                // than 35; otherwise it registers a new id while the counter is still at or below
                // ColorCount. With ColorCount 3, once three distinct colors exist, any later
                // far-off color adds nothing here.
                foreach (var comp in sortedComponents)
                {
                    int matchedColor = -1;
                    foreach (var existing in colorRegistry)
                    {
                        if (ImageConversionHelper.GetColorDistance(existing.Value, comp.avgColor) < strictThreshold)
                        {
                            matchedColor = existing.Key;
                            break;
                        }
                    }

                    if (matchedColor == -1)
                    {
                        if (colorCounter <= options.ColorCount)
                        {
                            matchedColor = colorCounter++;
                            colorRegistry[matchedColor] = comp.avgColor;
                        }
                    }
                }

                if (progress != null) progress.Report(80);

                // Second pass maps every kept region, in label order, to its nearest palette color
                // with no distance limit; globalMatch stays -1 only when the palette is empty.
                foreach (var comp in validComponents)
                {
                    int globalMatch = -1;
                    double minDistance = double.MaxValue;

                    foreach (var existing in colorRegistry)
                    {
                        double d = ImageConversionHelper.GetColorDistance(existing.Value, comp.avgColor);
                        if (d < minDistance)
                        {
                            minDistance = d;
                            globalMatch = existing.Key;
                        }
                    }

                    if (globalMatch != -1)
                    {
                        labelToColorId[comp.id] = globalMatch;
                    }
                }

                if (progress != null) progress.Report(90);

                Mat outputMat = new Mat();
                // The page starts from the black and white binary image in three channels: white
                // regions separated by black lines, with no fill colors.
                Cv2.CvtColor(matBinary, outputMat, ColorConversionCodes.GRAY2BGR);

                for (int i = 1; i < numLabels; i++)
                {
                    if (!labelToColorId.ContainsKey(i)) continue;
                    int colorId = labelToColorId[i];

                    int componentArea = stats.At<int>(i, (int)ConnectedComponentsTypes.Area);

                    // Only regions over 120 pixels get a printed number; those from 15 to 120
                    // pixels still count toward the palette but are left unnumbered.
                    if (componentArea > 120)
                    {
                        double cx = centroids.At<double>(i, 0);
                        double cy = centroids.At<double>(i, 1);

                        string text = colorId.ToString();
                        // PutText places its point at the text's bottom-left, so the centroid is
                        // moved 6 pixels left and 4 down.
                        OpenCvSharp.Point textPos = new OpenCvSharp.Point((int)cx - 6, (int)cy + 4);

                        // A thick white pass followed by a thin black pass at the same spot leaves
                        // a black number with a white halo that shows over the lines.
                        Cv2.PutText(outputMat, text, textPos, HersheyFonts.HersheySimplex, 0.5, Scalar.FromRgb(255, 255, 255), 3, LineTypes.AntiAlias);
                        Cv2.PutText(outputMat, text, textPos, HersheyFonts.HersheySimplex, 0.5, Scalar.FromRgb(0, 0, 0), 1, LineTypes.AntiAlias);
                    }
                }

                Bitmap finalBmp = BitmapConverter.ToBitmap(outputMat);
                outputMat.Dispose();
                labels.Dispose();
                stats.Dispose();
                centroids.Dispose();

                if (progress != null) progress.Report(100);
                // The palette is returned as the legend, with ids running from 1 to at most
                // ColorCount.
                return (finalBmp, colorRegistry);
            }
        }

        // ==========================================
        // 5. Cleanup
        // ==========================================
        public static void CleanupTempFiles()
        {
            // Uses the same lock as ProcessAsync, so no path can be added while the list is walked
            // and cleared.
            lock (_tempFiles)
            {
                foreach (string file in _tempFiles)
                {
                    try
                    {
                        if (File.Exists(file))
                            File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        // Being static, this method has no instance logger, so it logs through the
                        // application-wide log and skips logging when that is null; a file that
                        // fails to delete is dropped from the list by the Clear below.
                        MinoDor.AbstractApplication.Log?.Error($"Failed to delete temp file {file}: {ex.Message}");
                    }
                }
                _tempFiles.Clear();
            }
        }
    }
}
