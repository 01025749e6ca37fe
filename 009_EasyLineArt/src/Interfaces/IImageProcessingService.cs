/*
 * Contract for running a processing job with progress reports and cancellation, and for drawing
 * text overlays onto a bitmap.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using EasyLineArt.Model.ImageProcessing;

namespace EasyLineArt.Interfaces;

public interface IImageProcessingService
{
    Task<ProcessingResult> ProcessAsync(
        ProcessingOptions options,
        System.IProgress<int> progress,
        CancellationToken cancellationToken = default);

    BitmapSource AddTextOverlay(
        BitmapSource source,
        ObservableCollection<TextOverlayItem> overlays);
}
