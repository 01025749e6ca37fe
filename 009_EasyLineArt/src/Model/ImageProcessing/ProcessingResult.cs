/*
 * Outcome of a processing run: the output image, a temp file path, a success flag with error text,
 * and a number-to-color legend that uses System.Drawing colors.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace EasyLineArt.Model.ImageProcessing;

public class ProcessingResult
{
    public BitmapSource OutputImage { get; set; }
    public string TempFilePath { get; set; }
    public bool Success { get; set; }
    public string ErrorMessage { get; set; }
    public Dictionary<int, Color> ColorLegend { get; set; }
}
