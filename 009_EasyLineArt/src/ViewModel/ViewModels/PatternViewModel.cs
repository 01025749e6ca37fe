/*
 * Drives the pattern-colouring screen, which gets its pattern either from an image-processing
 * result or from a randomly seeded template. Edits are kept in three layers: fill colours keyed by
 * region id, a BGRA brush buffer the size of the template, and text overlays. Most edits rebuild
 * PreviewImage through RefreshPreview, and each edit pushes a closure that reverses it onto a
 * single undo stack. A StartProcessingMessage runs the processing service, and the resulting
 * ProcessingCompleteMessage is handled by this same class to load the output. Save and print both
 * build one export bitmap that adds the overlays and an optional legend strip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AbLanguage.Interface;
using CytaLin.Commons.Interfaces;
using Easy.MessageHub;
using EasyLineArt.Helpers;
using EasyLineArt.Interfaces;
using EasyLineArt.Model;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.ImageProcessing;
using EasyLineArt.Model.Messages;
using static EasyLineArt.Model.Snapshot;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using Size = System.Windows.Size;
using Color = System.Windows.Media.Color;
namespace EasyLineArt.ViewModel.ViewModels
{
    public sealed class PatternViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled once by ColorPaletteService. PickColorCommand picks an entry, and the first entry
        /// becomes active in the constructor.
        /// </summary>
        public ObservableCollection<NumberColorEntry> ColorPalette { get; }
        /// <summary>
        /// Action names passed to the telemetry service. This one goes with the selected template's
        /// name when a template is generated.
        /// </summary>
        private const string _usedTemplate = "usedTemplate:";
        private const string _printImage = "printImage";
        private const string _saveImage = "saveImage";
        /// <summary>
        /// Supplies a fresh seed to GenerateAsync on each regeneration, so the same template type
        /// gives a different pattern each time.
        /// </summary>
        private readonly Random _random = new Random();
        /// <summary>
        /// Fill colour per region id, passed to Colorize. Fill mode adds entries and erasing
        /// removes the entry under the stroke centre. A new result, ClearAll and StartOver all
        /// clear it.
        /// </summary>
        private readonly Dictionary<int, Color> _regionColors = new Dictionary<int, Color>();
        /// <summary>
        /// Overlays are never drawn into PreviewImage. Only BuildExportBitmap burns them into the
        /// saved or printed image.
        /// </summary>
        private readonly ObservableCollection<TextOverlayItem> _overlays = new ObservableCollection<TextOverlayItem>();
        /// <summary>
        /// Each entry restores the state captured when its edit was made. The stack is emptied when
        /// a new result loads and in StartOver, because old closures refer to the replaced layers.
        /// </summary>
        private Stack<Action> _undoActions = new Stack<Action>();
        /// <summary>
        /// Used as a diameter: the brush radius is Math.Max(1, BrushSize / 2), so 10 gives 5 and 1
        /// still gives 1.
        /// </summary>
        private int _brushSize = 10;
        private bool _includeLegendInExport = true;
        private string _statusText = "Ready";
        /// <summary>
        /// Acts as the input form for new text. ApplyTextOverlay copies its text and font into a
        /// new item, so this instance can be reused.
        /// </summary>
        private TextOverlayItem _textOverlayItem = new TextOverlayItem();
        /// <summary>
        /// Rebuilt from each processing result. A non-empty legend turns on HasLegend, adds the
        /// export legend strip, and forces RefreshPreview to recolourise instead of showing the raw
        /// output.
        /// </summary>
        public ObservableCollection<NumberColorEntry> LegendEntries { get; } = new ObservableCollection<NumberColorEntry>();
        public ObservableCollection<TextOverlayItem> Overlays => _overlays;
        public PatternViewModel(
            AppSettings appSettings,
            ICytaLin log,
            IMessageHub messageHub,
            ITelemetryService telemetryService,
            ILanguage language,
            ITemplateGeneratorService templateGenerator,
            IImageProcessingService processingService)
        {
            _appSettings = appSettings;
            _log = log;
            _messageHub = messageHub;
            _language = language;
            _templateGenerator = templateGenerator;
            _processingService = processingService;
            _telemetryService = telemetryService;
            ColorPalette = ColorPaletteService.CreatePaletteEntries();

            // Clear and Generate stay disabled while IsBusy is true, which covers both a running
            // generation and a running processing job.
            ClearCommand = new RelayCommand(_ => ClearAll(), _ => !IsBusy);
            // The returned task is discarded. Generation exceptions are caught inside
            // RegenerateAsync, and the rest of that method only sets state.
            GenerateNewCommand = new RelayCommand(_ => _ = RegenerateAsync(), _ => !IsBusy);
            PickColorCommand = new RelayCommand(p =>
            {
                if (p is NumberColorEntry entry)
                {
                    ActivePaletteEntry = entry;
                }
            });
            BackCommand = new RelayCommand(_ =>
            {
                _messageHub.Publish(new SelectMainWindowView(MainWindowView.Home));
            });
            EditColorCommand = new RelayCommand(_ => EditActiveColor(), _ => _activePaletteEntry != null);
            SaveAsJpgCommand = new RelayCommand(SaveAsJpg, _ => PreviewImage != null);
            PrintCommand = new RelayCommand(Print, _ => PreviewImage != null);
            StartOverCommand = new RelayCommand(_ => StartOver());
            CancelCommand = new RelayCommand(_ => CancelProcessing(), _ => IsProcessing);
            // Enabled only while the undo stack has entries; NotifyUndoStateChanged prompts WPF to
            // check this again.
            UndoCommand = new RelayCommand(_ => Undo(), _ => CanUndo());

            _messageHub.Subscribe<UpdateProBadgeVisibility>(_ => UpdateProBadge());
            // The processing request reaches this view model only through the hub, so whichever
            // view publishes it can also ask for navigation afterwards.
            _messageHub.Subscribe<StartProcessingMessage>(msg =>
            {
                BeginProcessing(msg.Options, msg.NavigateToGenerateView);
            });
            // Runs for both successful and failed results, because BeginProcessing publishes in
            // both cases. The order matters: old region colours go first, and the raw output is
            // stored before the template is rebuilt from it. The brush buffer is then resized to
            // the new template and the undo history is dropped. IsBusy is cleared only at the end
            // of this handler.
            _messageHub.Subscribe<ProcessingCompleteMessage>(async msg =>
            {
                _regionColors.Clear();
                _originalOutputImage = msg.Result.OutputImage;
                PreviewImage = msg.Result.OutputImage;
                _currentTemplate = await _templateGenerator.BuildTemplateFromImageAsync(msg.Result.OutputImage);
                // The legend rebuild is sent to the application dispatcher, because after the
                // await the handler may resume off the UI thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    LegendEntries.Clear();
                    if (msg.Result.ColorLegend != null)
                    {
                        // Sorted by number so the legend reads in ascending order. Each colour is
                        // copied as opaque RGB, dropping any alpha.
                        foreach (var kv in msg.Result.ColorLegend.OrderBy(x => x.Key))
                        {
                            var wpfColor = Color.FromRgb(kv.Value.R, kv.Value.G, kv.Value.B);
                            LegendEntries.Add(new NumberColorEntry(kv.Key, wpfColor));
                        }
                    }
                    // HasLegend is computed from LegendEntries, so its change has to be announced
                    // by hand.
                    InvokePropertyChanged(nameof(HasLegend));
                });
                InitBrushBuffer();
                _undoActions.Clear();
                NotifyUndoStateChanged();

                // With a legend, the preview is rebuilt through Colorize with no region colours
                // yet. Without one, the raw output image set above stays on screen.
                if (LegendEntries.Count > 0)
                    RefreshPreview();

                IsBusy = false;
            });

            // Null when the palette is empty; brush and fill painting then do nothing until an
            // entry is picked.
            ActivePaletteEntry = ColorPalette.FirstOrDefault();
        }

        /// <summary>
        /// startX and startY are in image pixels; AddTextOverlayAtCenter passes half the preview's
        /// pixel size. The undo removes the overlay by its captured Id. If the overlay is no longer
        /// in the collection, for example after ClearAll, that undo does nothing.
        /// </summary>
        public void ApplyTextOverlay(double startX, double startY)
        {
            if (PreviewImage == null || string.IsNullOrWhiteSpace(TextOverlayItem.Text)) return;
            try
            {
                var newOverlay = new TextOverlayItem
                {
                    Text = TextOverlayItem.Text,
                    FontFamilyName = TextOverlayItem.FontFamilyName,
                    FontSize = TextOverlayItem.FontSize,
                    X = (float)startX,
                    Y = (float)startY
                };
                Overlays.Add(newOverlay);
                var addedId = newOverlay.Id;
                PushUndoAction(() =>
                {
                    var toRemove = Overlays.FirstOrDefault(o => o.Id == addedId);
                    if (toRemove != null)
                        Overlays.Remove(toRemove);
                });
            }
            catch (Exception ex)
            {
                // A failure is only logged; no undo entry is pushed and StatusText is not changed.
                _log.Error("Text overlay failed: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Publishes the image path first and then switches to the image view; any other view
        /// models subscribed to these messages receive both.
        /// </summary>
        public void LoadDroppedImage(string path)
        {
            _messageHub.Publish(new ImageSelectedMessage(path));
            _messageHub.Publish(new SelectMainWindowView(MainWindowView.Image));
        }

        /// <summary>
        /// Takes template pixel coordinates; points outside the template are ignored. Brush and
        /// Erase edit the brush buffer, and any other tool mode fills the region under the point.
        /// Each change that alters something pushes exactly one undo entry.
        /// </summary>
        public void PaintAtPixel(int x, int y)
        {
            if (_currentTemplate == null)
                return;
            if (x < 0 || y < 0 || x >= _currentTemplate.Width || y >= _currentTemplate.Height)
                return;

            switch (ActiveToolMode)
            {
                case ToolMode.Brush:
                    if (_brushPixels == null || _activePaletteEntry == null) return;
                    var paintChanges = PaintBrushAtWithChanges(x, y, _activePaletteEntry.Color);
                    // An empty list means every pixel under the brush already had this colour, so
                    // no undo entry is pushed and the preview is not redrawn.
                    if (paintChanges.Count == 0) return;
                    PushUndoAction(() =>
                    {
                        RestorePixelChanges(paintChanges);
                        RefreshPreview();
                    });
                    RefreshPreview();
                    return;

                case ToolMode.Erase:
                {
                    if (_brushPixels == null) return;
                    // RegionMap is row-major: with Width 600, pixel (10, 2) reads index 2 * 600 +
                    // 10 = 1210.
                    var eraseRegion = _currentTemplate.RegionMap[y * _currentTemplate.Width + x];
                    // When the template reports no positive MaxRegionId, 6 is used as the upper
                    // bound for region ids.
                    var maxR = _currentTemplate.MaxRegionId > 0 ? _currentTemplate.MaxRegionId : 6;
                    var wasPainted = eraseRegion >= 1 && eraseRegion <= maxR;
                    var previousRegionColor = default(Color);
                    // Erasing also clears the fill of the region under the stroke centre. Its old
                    // colour is kept so the single undo entry can put back both the pixels and the
                    // fill.
                    var hadRegionColor = wasPainted && _regionColors.TryGetValue(eraseRegion, out previousRegionColor);
                    var eraseChanges = EraseBrushAtWithChanges(x, y);
                    // Early-exit only if nothing changed at all.
                    if (eraseChanges.Count == 0 && !hadRegionColor) return;
                    if (hadRegionColor)
                        _regionColors.Remove(eraseRegion);
                    PushUndoAction(() =>
                    {
                        RestorePixelChanges(eraseChanges);
                        if (hadRegionColor)
                            _regionColors[eraseRegion] = previousRegionColor;
                        RefreshPreview();
                    });
                    RefreshPreview();
                    return;
                }

                default:
                {
                    var region = _currentTemplate.RegionMap[y * _currentTemplate.Width + x];
                    var maxRegion = _currentTemplate.MaxRegionId > 0 ? _currentTemplate.MaxRegionId : 6;
                    // Ids outside 1..maxRegion, such as 0, are not fillable, so a click there does
                    // nothing.
                    if (region < 1 || region > maxRegion)
                        return;
                    if (_activePaletteEntry == null) return;

                    var hadPrev = _regionColors.TryGetValue(region, out var prevColor);
                    var newColor = _activePaletteEntry.Color;
                    // Re-filling a region with the colour it already has is ignored, so it adds no
                    // undo entry.
                    if (hadPrev && prevColor == newColor) return;
                    _regionColors[region] = newColor;
                    PushUndoAction(() =>
                    {
                        if (hadPrev) _regionColors[region] = prevColor;
                        else _regionColors.Remove(region);
                        RefreshPreview();
                    });
                    RefreshPreview();
                    break;
                }
            }
        }

        /// <summary>
        /// Maps a point in the preview control to template pixels and assumes uniform, centred
        /// scaling. Example: a 600x400 template in a 900x900 control gives scale 1.5 and a rendered
        /// size of 900x600, leaving 150 px above and below. The point (450, 450) then maps to pixel
        /// (300, 200). A point in the top margin gives a negative y, which PaintAtPixel rejects.
        /// </summary>
        public void PaintAtPreviewPoint(double positionX, double positionY, double actualWidth, double actualHeight)
        {
            if (_currentTemplate == null)
                return;
            if (actualWidth <= 0 || actualHeight <= 0)
                return;

            var templateWidth = _currentTemplate.Width;
            var templateHeight = _currentTemplate.Height;
            if (templateWidth <= 0 || templateHeight <= 0)
                return;

            // Image uses Stretch="Uniform", so it is scaled to fit preserving aspect ratio and is centered.
            var scaleX = actualWidth / templateWidth;
            var scaleY = actualHeight / templateHeight;
            var scale = Math.Min(scaleX, scaleY);
            if (scale <= 0)
                return;

            var renderedWidth = templateWidth * scale;
            var renderedHeight = templateHeight * scale;
            var marginX = (actualWidth - renderedWidth) / 2.0;
            var marginY = (actualHeight - renderedHeight) / 2.0;

            // The cast truncates toward zero, so a value between -1 and 0 becomes 0.
            var x = (int)((positionX - marginX) / scale);
            var y = (int)((positionY - marginY) / scale);
            PaintAtPixel(x, y);
        }

        public void AddTextOverlayAtCenter()
        {
            if (PreviewImage == null)
                return;
            // For a 600x400 preview the text is placed at (300, 200).
            var centerX = PreviewImage.PixelWidth / 2.0;
            var centerY = PreviewImage.PixelHeight / 2.0;
            ApplyTextOverlay(centerX, centerY);
        }

        public bool IsSupportedImagePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;
            var ext = Path.GetExtension(path);
            if (string.IsNullOrWhiteSpace(ext))
                return false;
            // The extension is lower-cased before lookup, so "photo.PNG" matches ".png". A path
            // with no extension returns false.
            return Array.IndexOf(AppConstants.SupportedImageExtensions, ext.ToLowerInvariant()) >= 0;
        }

        /// <summary>
        /// Moves the item in place without pushing an undo entry.
        /// </summary>
        public void MoveTextOverlay(TextOverlayItem item, double deltaX, double deltaY)
        {
            if (item == null)
                return;
            item.X += (float)deltaX;
            item.Y += (float)deltaY;
        }

        private void InitBrushBuffer()
        {
            if (_currentTemplate == null)
            {
                _brushPixels = null;
                return;
            }
            // Four bytes per pixel in B, G, R, A order, all zero, which means unpainted. A 600x400
            // template needs 960,000 bytes. Replacing the buffer drops every brush stroke.
            _brushPixels = new byte[_currentTemplate.Width * _currentTemplate.Height * 4];
        }

        /// <summary>
        /// Stamps a filled circle in the active colour without recording changes or pushing undo,
        /// then redraws. PaintBrushAtWithChanges is the tracked version that PaintAtPixel uses.
        /// </summary>
        private void PaintBrushAt(int cx, int cy)
        {
            if (_brushPixels == null || _activePaletteEntry == null) return;
            int w = _currentTemplate.Width, h = _currentTemplate.Height;
            // The bounding box is clipped to the template, and only points with dx² + dy² <= r²
            // are painted. For BrushSize 10 that is r = 5 and 81 pixels away from the edges.
            int r = Math.Max(1, BrushSize / 2);
            int minX = Math.Max(0, cx - r), maxX = Math.Min(w - 1, cx + r);
            int minY = Math.Max(0, cy - r), maxY = Math.Min(h - 1, cy + r);
            var color = _activePaletteEntry.Color;
            for (int y = minY; y <= maxY; y++)
                for (int x = minX; x <= maxX; x++)
                {
                    int dx = x - cx, dy = y - cy;
                    if (dx * dx + dy * dy <= r * r)
                    {
                        int i = (y * w + x) * 4;
                        _brushPixels[i] = color.B; _brushPixels[i + 1] = color.G; _brushPixels[i + 2] = color.R; _brushPixels[i + 3] = 255;
                    }
                }
            RefreshPreview();
        }

        /// <summary>
        /// Clears a circle of pixels back to all-zero. Unlike PaintBrushAt, it does not redraw the
        /// preview itself.
        /// </summary>
        private void EraseBrushAt(int cx, int cy)
        {
            if (_brushPixels == null) return;
            int w = _currentTemplate.Width, h = _currentTemplate.Height;
            int r = Math.Max(1, BrushSize / 2);
            int minX = Math.Max(0, cx - r), maxX = Math.Min(w - 1, cx + r);
            int minY = Math.Max(0, cy - r), maxY = Math.Min(h - 1, cy + r);
            for (int y = minY; y <= maxY; y++)
                for (int x = minX; x <= maxX; x++)
                {
                    int dx = x - cx, dy = y - cy;
                    if (dx * dx + dy * dy <= r * r)
                    {
                        int i = (y * w + x) * 4;
                        _brushPixels[i] = 0; _brushPixels[i + 1] = 0; _brushPixels[i + 2] = 0; _brushPixels[i + 3] = 0;
                    }
                }
        }

        /// <summary>
        /// StartOver clears template, colours, overlays and undo. The raw output is dropped so that
        /// RefreshPreview cannot fall back to an image from the earlier processing run.
        /// </summary>
        private async Task RegenerateAsync()
        {
            IsBusy = true;
            LegendEntries.Clear();
            InvokePropertyChanged(nameof(HasLegend));
            StartOver();
            _originalOutputImage = null;
            // Example: two quick template changes start generations 1 and 2. When generation 1
            // finishes, the counter reads 2, so its result is thrown away.
            var generation = ++_templateGeneration;
            GeneratedTemplate template = null;
            try
            {
                template = await _templateGenerator.GenerateAsync(SelectedTemplate, _random.Next(), 600);
            }
            catch (Exception ex)
            {
                // On failure the template stays null. The lines below then leave no brush buffer,
                // keep PreviewImage null and still clear IsBusy.
                _log.Error("Template generation failed: " + ex.Message, ex);
            }
            // A later selection has started its own generation, which owns the template and IsBusy.
            if (generation != _templateGeneration)
                return;
            _currentTemplate = template;
            // Telemetry is recorded for every generation that is still current, whether or not it
            // succeeded.
            _telemetryService.RecordEvent("pattern", _usedTemplate, SelectedTemplate.ToString(), 0, false);
            InitBrushBuffer();
            RefreshPreview();
            InvokePropertyChanged(nameof(HasImage));
            IsBusy = false;
        }

        /// <summary>
        /// There are three outcomes. With no edits and no legend but a stored raw output, that raw
        /// image is shown. Otherwise the template is colourised with the region colours and used as
        /// is when the brush buffer is empty. When the buffer has paint, the strokes are laid over
        /// the colourised image.
        /// </summary>
        private void RefreshPreview()
        {
            if (_currentTemplate == null)
                return;

            var hasRegion = _regionColors.Count > 0;
            // The whole buffer is scanned on each refresh; any non-zero byte counts as brush
            // paint.
            var hasBrush = _brushPixels != null && Array.Exists(_brushPixels, b => b != 0);
            if (!hasRegion && !hasBrush && LegendEntries.Count == 0 && _originalOutputImage != null)
            {
                PreviewImage = _originalOutputImage;
                return;
            }

            var baseBitmap = _templateGenerator.Colorize(_currentTemplate, _regionColors);

            if (_brushPixels == null || !Array.Exists(_brushPixels, b => b != 0))
            {
                PreviewImage = baseBitmap;
                return;
            }

            // Composite brush paint over the base artwork.
            int w = _currentTemplate.Width, h = _currentTemplate.Height;
            int stride = w * 4;
            var basePixels = new byte[stride * h];
            // Converted to Bgra32 so the byte layout and stride match the brush buffer, which lets
            // the loop below copy by matching index.
            var converted = new FormatConvertedBitmap(baseBitmap, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            converted.CopyPixels(basePixels, stride, 0);

            for (int i = 0; i < _brushPixels.Length; i += 4)
            {
                // Only pixels with non-zero alpha replace the base, and they are written fully
                // opaque, so strokes are not blended.
                if (_brushPixels[i + 3] != 0)
                {
                    basePixels[i] = _brushPixels[i];
                    basePixels[i + 1] = _brushPixels[i + 1];
                    basePixels[i + 2] = _brushPixels[i + 2];
                    basePixels[i + 3] = 255;
                }
            }

            var bmp = BitmapSource.Create(w, h, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, basePixels, stride);
            // Freezing makes the bitmap read-only and usable from any thread, as the WPF preview
            // binding may need.
            bmp.Freeze();
            PreviewImage = bmp;
        }

        /// <summary>
        /// Does nothing when there is nothing to clear, so no empty undo entries are created. One
        /// snapshot taken before clearing lets a single undo restore all three layers at once.
        /// </summary>
        private void ClearAll()
        {
            var hadChanges = _regionColors.Count > 0 || HasBrushEdits() || Overlays.Count > 0;
            if (!hadChanges) return;
            var snapshot = CaptureFullState();
            _regionColors.Clear();
            Overlays.Clear();
            InitBrushBuffer();
            RefreshPreview();
            PushUndoAction(() =>
            {
                RestoreFullState(snapshot);
                RefreshPreview();
            });
        }

        /// <summary>
        /// Uses the Windows Forms colour dialog and keeps only RGB. The entry's Color is replaced,
        /// so later paints use the new colour. Region colours already stored are struct copies and
        /// keep their old value.
        /// </summary>
        private void EditActiveColor()
        {
            if (_activePaletteEntry == null) return;
            using var dlg = new System.Windows.Forms.ColorDialog
            {
                Color = System.Drawing.Color.FromArgb(_activePaletteEntry.Color.R, _activePaletteEntry.Color.G, _activePaletteEntry.Color.B),
                FullOpen = true
            };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                _activePaletteEntry.Color = Color.FromRgb(dlg.Color.R, dlg.Color.G, dlg.Color.B);
        }

        private void SaveAsJpg(object obj)
        {
            if (PreviewImage == null)
                return;
            // Recorded before the dialog opens, so a save the user cancels is still counted.
            _telemetryService.RecordEvent("pattern", _saveImage, null, 0, false);
            var dlg = new SaveFileDialog
            {
                Title = _language.GetTranslation("EasyLineArt.Button.Save"),
                Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg",
                FileName = "EasyLineArt_Output"
            };
            if (dlg.ShowDialog() != true)
                return;
            // A name ending in .jpg or .jpeg selects JPEG at quality 95; any other name is written
            // as PNG, whatever filter was chosen.
            var isJpg = dlg.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
                        dlg.FileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase);
            var exportBitmap = BuildExportBitmap(IncludeLegendInExport);
            if (exportBitmap is null)
                return;
            BitmapEncoder encoder;
            if (!isJpg)
                encoder = new PngBitmapEncoder();
            else
            {
                var jpgEncoder = new JpegBitmapEncoder();
                jpgEncoder.QualityLevel = 95;
                encoder = jpgEncoder;
            }
            encoder.Frames.Add(BitmapFrame.Create(exportBitmap));
            try
            {
                // The using block closes the file once Save returns, including on the error path
                // below.
                using var fs = File.Create(dlg.FileName);
                encoder.Save(fs);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                StatusText = _language.GetTranslation("EasyLineArt.PatternView.Error") + ": " + ex.Message;
                _log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Scales the export bitmap uniformly to fit the printable area. Example: an area of
        /// 816x1056 and a 600x700 bitmap give scales 1.36 and about 1.51, so the smaller is used
        /// and the image prints at 816x952.
        /// </summary>
        private void Print(object obj)
        {
            if (PreviewImage == null)
                return;
            _telemetryService.RecordEvent("pattern", _printImage, null, 0, false);
            var pd = new System.Windows.Controls.PrintDialog();
            if (pd.ShowDialog() != true)
                return;
            var exportBitmap = BuildExportBitmap(IncludeLegendInExport);
            if (exportBitmap is null)
                return;
            var printW = pd.PrintableAreaWidth;
            var printH = pd.PrintableAreaHeight;
            var scaleX = printW / exportBitmap.PixelWidth;
            var scaleY = printH / exportBitmap.PixelHeight;
            var scale = Math.Min(scaleX, scaleY);
            var img = new System.Windows.Controls.Image
            {
                Source = exportBitmap,
                Width = exportBitmap.PixelWidth * scale,
                Height = exportBitmap.PixelHeight * scale,
                Stretch = System.Windows.Media.Stretch.Uniform
            };
            // The Image is not part of any visual tree, so measuring and arranging it here gives
            // it a laid-out size before PrintVisual renders it.
            img.Measure(new Size((int)img.Width, (int)img.Height));
            img.Arrange(new System.Windows.Rect(0, 0, img.Width, img.Height));
            pd.PrintVisual(img, "EasyLineArt Print");
        }

        private void StartOver()
        {
            // The brush buffer and the raw output image are left as they are; RegenerateAsync
            // resets both separately after calling this.
            _currentTemplate = null;
            _regionColors.Clear();
            PreviewImage = null;
            Overlays.Clear();
            _undoActions.Clear();
            NotifyUndoStateChanged();
            // The legend is cleared on the dispatcher thread, since StartOver can also run after
            // an await inside RegenerateAsync.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                LegendEntries.Clear();
                InvokePropertyChanged(nameof(HasLegend));
            });
        }

        /// <summary>
        /// Builds the final export bitmap: a copy of the preview image with the text overlays drawn in
        /// and optional legend box appended below; the preview and the overlays stay as they are.
        /// </summary>
        private BitmapSource BuildExportBitmap(bool includeLegend)
        {
            if (PreviewImage == null)
                return null;

            // The service returns the preview with overlays drawn in; it is converted to a GDI
            // bitmap so the legend can be drawn with System.Drawing.
            var baseBitmap = BitmapSourceToGdiBitmap(_processingService.AddTextOverlay(PreviewImage, Overlays));

            // Without a legend, the overlaid image is only converted back; the GDI copy is
            // disposed once converted.
            if (!includeLegend || !HasLegend)
            {
                var result = GdiBitmapToBitmapSource(baseBitmap);
                baseBitmap.Dispose();
                return result;
            }

            // Draw legend at the bottom, single row with fixed margins and spacing.
            var entries = LegendEntries;
            // Swatches are width/28 pixels, but never smaller than 36. A 600-pixel image gets 36,
            // inner padding 12 and outer padding 18, so the strip is 36 + 18 + 24 = 78 pixels
            // tall.
            var swatchSize = Math.Max(36, baseBitmap.Width / 28); // larger number pills
            var legendInnerPadding = swatchSize / 3;
            var pill = swatchSize;
            var legendOuterPadding = swatchSize / 2;
            var legendTotalHeight = pill + legendOuterPadding + legendInnerPadding * 2;
            // The new canvas is as wide as the image and taller by the legend strip; the image
            // goes on top and the strip below it.
            var invertedBitmap = new System.Drawing.Bitmap(baseBitmap.Width, baseBitmap.Height + legendTotalHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var g = System.Drawing.Graphics.FromImage(invertedBitmap))
            {
                g.Clear(System.Drawing.Color.White);
                g.DrawImage(baseBitmap, 0, 0, baseBitmap.Width, baseBitmap.Height);
                g.FillRectangle(System.Drawing.Brushes.WhiteSmoke, 0, baseBitmap.Height, baseBitmap.Width, legendTotalHeight);

                // The number font is 15% of the swatch size, but never below 6; for 36-pixel
                // swatches 5.4 is raised to 6.
                var fontPx = Math.Max(6f, swatchSize * 0.15f);
                using var numberFont = new System.Drawing.Font("Arial", fontPx, System.Drawing.FontStyle.Regular);
                using var whiteBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
                using var outlineBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(40, 40, 40));

                int startY = baseBitmap.Height + legendInnerPadding;
                int lineSpacing = swatchSize + legendInnerPadding / 2;
                for (int i = 0; i < entries.Count; i++)
                {
                    // Each swatch advances by swatchSize plus the inner padding. With 36 and 12
                    // the swatches start at 12, 60, 108 and so on. At width 600, entry 12 would
                    // end at 624, past 588, so it and all later entries are left out.
                    int swatchX = legendInnerPadding + i * (lineSpacing + (legendInnerPadding / 2));
                    if (swatchX + swatchSize > baseBitmap.Width - legendInnerPadding)
                        break;
                    var entry = entries[i];
                    using var swatchBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(entry.Color.R, entry.Color.G, entry.Color.B));
                    using var borderPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(80, 80, 80), 1);
                    g.FillRectangle(swatchBrush, (int)swatchX, startY, swatchSize, swatchSize);
                    g.DrawRectangle(borderPen, (int)swatchX, startY, swatchSize, swatchSize);

                    var numberStr = entry.Number.ToString();
                    var textSize = g.MeasureString(numberStr, numberFont);
                    var textX = swatchX + (swatchSize - textSize.Width) / 2;
                    var textY = startY + (swatchSize - textSize.Height) / 2;
                    // Outline (8 directions) then fill: high contrast over any pill color.
                    for (int dy2 = -1; dy2 <= 1; dy2++)
                        for (int dx2 = -1; dx2 <= 1; dx2++)
                            if (dx2 != 0 || dy2 != 0)
                                g.DrawString(numberStr, numberFont, whiteBrush, textX + dx2, textY + dy2);
                    g.DrawString(numberStr, numberFont, outlineBrush, textX, textY);
                }
            }

            // Both GDI bitmaps are disposed once the final BitmapSource is made from the combined
            // one.
            baseBitmap.Dispose();
            var combined = GdiBitmapToBitmapSource(invertedBitmap);
            invertedBitmap.Dispose();
            return combined;
        }

        /// <summary>
        /// Bgra32 has the same in-memory byte order as GDI's Format32bppArgb, and a 32-bit stride
        /// is always width * 4. The array can therefore be copied straight into the locked bits.
        /// </summary>
        private static System.Drawing.Bitmap BitmapSourceToGdiBitmap(BitmapSource src)
        {
            var converted = new FormatConvertedBitmap(src, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            int width = converted.PixelWidth;
            int height = converted.PixelHeight;
            int stride = width * 4;
            var pixels = new byte[stride * height];
            converted.CopyPixels(pixels, stride, 0);

            var bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// Reads the locked bits using GDI's own stride and freezes the result so it can be bound
        /// and encoded anywhere.
        /// </summary>
        private static BitmapSource GdiBitmapToBitmapSource(System.Drawing.Bitmap bmp)
        {
            var data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var src = BitmapSource.Create(bmp.Width, bmp.Height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null,
                data.Scan0, data.Stride * bmp.Height, data.Stride);
            bmp.UnlockBits(data);
            src.Freeze();
            return src;
        }

        public ICommand GenerateNewCommand { get; }
        public ICommand EditColorCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand PickColorCommand { get; }
        public ICommand SaveAsJpgCommand { get; }
        public ICommand PrintCommand { get; }
        public ICommand StartOverCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand UndoCommand { get; }

        private readonly AppSettings _appSettings;
        private readonly ICytaLin _log;
        private readonly IMessageHub _messageHub;
        private readonly ILanguage _language;
        private readonly ITemplateGeneratorService _templateGenerator;
        private readonly IImageProcessingService _processingService;
        private readonly ITelemetryService _telemetryService;
        private TemplateType _selectedTemplate;
        private System.Windows.Media.Imaging.BitmapSource _previewImage;
        private GeneratedTemplate _currentTemplate;
        /// <summary>
        /// Raised on each RegenerateAsync call; a call only applies its template if it still holds
        /// the latest value.
        /// </summary>
        private int _templateGeneration;
        /// <summary>
        /// The processed image before any recolouring, shown when there are no edits and no legend;
        /// RegenerateAsync clears it.
        /// </summary>
        private BitmapSource _originalOutputImage;
        private bool _isBusy;
        private NumberColorEntry _activePaletteEntry;
        private ToolMode _activeToolMode;
        /// <summary>
        /// Has the same size as the current template, with four bytes per pixel; alpha 0 marks
        /// unpainted pixels.
        /// </summary>
        private byte[] _brushPixels;
        /// <summary>
        /// Replaced on each BeginProcessing call and signalled by CancelProcessing.
        /// </summary>
        private CancellationTokenSource _cts;
        private int _progressValue;
        private bool _isProcessing;
        private bool _isPremiumFeature;

        /// <summary>
        /// Installed GDI font names, read once per process, with blank names removed and sorted
        /// without regard to case.
        /// </summary>
        private static readonly IReadOnlyList<string> _allFontFamilyNames =
            System.Drawing.FontFamily.Families
                .Select(f => f.Name)
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToList();

        public TemplateType SelectedTemplate
        {
            get => _selectedTemplate;
            set
            {
                // Regeneration starts on every assignment, even when the value is unchanged.
                SetProperty(ref _selectedTemplate, value);
                _ = RegenerateAsync();
            }
        }

        public System.Windows.Media.Imaging.BitmapSource PreviewImage
        {
            get => _previewImage;
            private set
            {
                // HasImage is announced only when SetPropertyAndUpdateCommands returns true.
                if (CommandHelper.SetPropertyAndUpdateCommands(() => SetProperty(ref _previewImage, value)))
                {
                    InvokePropertyChanged(nameof(HasImage));
                }
            }
        }
        public bool IsBusy { get => _isBusy; private set => SetProperty(ref _isBusy, value); }
        public NumberColorEntry ActivePaletteEntry { get => _activePaletteEntry; set => SetProperty(ref _activePaletteEntry, value); }
        public ToolMode ActiveToolMode { get => _activeToolMode; set => SetProperty(ref _activeToolMode, value); }
        public int BrushSize { get => _brushSize; set => SetProperty(ref _brushSize, value); }
        public bool IncludeLegendInExport { get => _includeLegendInExport; set => SetProperty(ref _includeLegendInExport, value); }
        public GeneratedTemplate CurrentTemplate => _currentTemplate;
        public bool HasLegend => LegendEntries.Count > 0;
        public int ProgressValue { get => _progressValue; private set => SetProperty(ref _progressValue, value); }
        public string StatusText { get => _statusText; private set => SetProperty(ref _statusText, value); }
        public bool IsProcessing { get => _isProcessing; private set => SetProperty(ref _isProcessing, value); }
        public TextOverlayItem TextOverlayItem { get => _textOverlayItem; set => SetProperty(ref _textOverlayItem, value); }
        public IReadOnlyList<string> FontFamilyNames => _allFontFamilyNames;
        public bool HasImage => PreviewImage != null;
        public bool IsPremiumFeature
        {
            get
            {
                // Recomputed from the current generation count on each read; the field is
                // overwritten without raising a change notification.
                return _isPremiumFeature = RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(_appSettings.CurrentGenerationCount);
            }
            set
            {
                SetProperty(ref _isPremiumFeature, value);
            }
        }

        private void UpdateProBadge()
        {
            // Runs on each UpdateProBadgeVisibility message and goes through the setter, so
            // bindings can hear about the change.
            IsPremiumFeature = RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(_appSettings.CurrentGenerationCount);
        }

        #region Undo (Pattern Stack)

        private void PushUndoAction(Action undoAction)
        {
            // A null action is ignored, so the stack never holds null entries.
            if (undoAction == null) return;
            _undoActions.Push(undoAction);
            NotifyUndoStateChanged();
        }

        private void NotifyUndoStateChanged()
        {
            // Prompts WPF to run every command's CanExecute again, which is how UndoCommand
            // becomes enabled or disabled.
            CommandManager.InvalidateRequerySuggested();
        }

        private bool HasBrushEdits()
        {
            // Only alpha bytes are checked, since brush writes always set alpha to 255 and erasing
            // zeroes all four bytes.
            if (_brushPixels == null) return false;
            for (int i = 3; i < _brushPixels.Length; i += 4)
                if (_brushPixels[i] != 0)
                    return true;
            return false;
        }

        private FullEditState CaptureFullState()
        {
            // The dictionary and buffer are copied. Overlays are kept by reference, along with the
            // values of their editable fields, so a restore puts back the same objects.
            return new FullEditState
            {
                RegionColors = new Dictionary<int, Color>(_regionColors),
                BrushPixels = _brushPixels != null ? (byte[])_brushPixels.Clone() : null,
                Overlays = Overlays.Select(o => new TextOverlaySnapshot { Overlay = o, Text = o.Text, X = o.X, Y = o.Y, FontSize = o.FontSize, FontFamilyName = o.FontFamilyName }).ToList()
            };
        }

        private void RestoreFullState(FullEditState state)
        {
            _regionColors.Clear();
            foreach (var kv in state.RegionColors)
                _regionColors[kv.Key] = kv.Value;
            _brushPixels = state.BrushPixels != null ? (byte[])state.BrushPixels.Clone() : null;
            Overlays.Clear();
            // The overlay itself comes back, so an earlier "add text" undo still finds it by its Id.
            foreach (var s in state.Overlays)
            {
                s.Overlay.Text = s.Text; s.Overlay.X = s.X; s.Overlay.Y = s.Y; s.Overlay.FontSize = s.FontSize; s.Overlay.FontFamilyName = s.FontFamilyName;
                Overlays.Add(s.Overlay);
            }
        }

        /// <summary>
        /// Stores a pixel's old BGRA values before overwriting it, and only when it differs from
        /// the new opaque colour. The undo list therefore holds only real changes; each pixel
        /// appears at most once per call.
        /// </summary>
        private List<PixelChange> PaintBrushAtWithChanges(int cx, int cy, Color color)
        {
            var changes = new List<PixelChange>();
            int w = _currentTemplate.Width, h = _currentTemplate.Height;
            int r = Math.Max(1, BrushSize / 2);
            int minX = Math.Max(0, cx - r), maxX = Math.Min(w - 1, cx + r);
            int minY = Math.Max(0, cy - r), maxY = Math.Min(h - 1, cy + r);
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    int dx = x - cx, dy = y - cy;
                    if (dx * dx + dy * dy <= r * r)
                    {
                        int i = (y * w + x) * 4;
                        byte oldB = _brushPixels[i], oldG = _brushPixels[i + 1], oldR = _brushPixels[i + 2], oldA = _brushPixels[i + 3];
                        if (oldB != color.B || oldG != color.G || oldR != color.R || oldA != 255)
                        {
                            changes.Add(new PixelChange { Index = i, B = oldB, G = oldG, R = oldR, A = oldA });
                            _brushPixels[i] = color.B;
                            _brushPixels[i + 1] = color.G;
                            _brushPixels[i + 2] = color.R;
                            _brushPixels[i + 3] = 255;
                        }
                    }
                }
            }
            return changes;
        }

        /// <summary>
        /// Records and zeroes only pixels that are not already fully zero, so erasing empty canvas
        /// gives an empty list.
        /// </summary>
        private List<PixelChange> EraseBrushAtWithChanges(int cx, int cy)
        {
            var changes = new List<PixelChange>();
            int w = _currentTemplate.Width, h = _currentTemplate.Height;
            int r = Math.Max(1, BrushSize / 2);
            int minX = Math.Max(0, cx - r), maxX = Math.Min(w - 1, cx + r);
            int minY = Math.Max(0, cy - r), maxY = Math.Min(h - 1, cy + r);
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    int dx = x - cx, dy = y - cy;
                    if (dx * dx + dy * dy <= r * r)
                    {
                        int i = (y * w + x) * 4;
                        byte oldB = _brushPixels[i], oldG = _brushPixels[i + 1], oldR = _brushPixels[i + 2], oldA = _brushPixels[i + 3];
                        if (oldA != 0 || oldB != 0 || oldG != 0 || oldR != 0)
                        {
                            changes.Add(new PixelChange { Index = i, B = oldB, G = oldG, R = oldR, A = oldA });
                            _brushPixels[i] = 0;
                            _brushPixels[i + 1] = 0;
                            _brushPixels[i + 2] = 0;
                            _brushPixels[i + 3] = 0;
                        }
                    }
                }
            }
            return changes;
        }

        private void RestorePixelChanges(List<PixelChange> changes)
        {
            // Writes back the recorded bytes. A null buffer, such as after StartOver, makes the
            // undo do nothing.
            if (_brushPixels == null || changes == null) return;
            for (int i = 0; i < changes.Count; i++)
            {
                var c = changes[i];
                _brushPixels[c.Index] = c.B;
                _brushPixels[c.Index + 1] = c.G;
                _brushPixels[c.Index + 2] = c.R;
                _brushPixels[c.Index + 3] = c.A;
            }
        }

        private bool CanUndo()
        {
            return _undoActions.Count > 0;
        }

        private void Undo()
        {
            // Pop throws on an empty stack, so this depends on UndoCommand's CanUndo check.
            _undoActions.Pop()?.Invoke();
            NotifyUndoStateChanged();
        }

        #endregion

        /// <summary>
        /// Because this is async void, every failure has to be handled inside the method. On
        /// success or a failed result, the completion handler clears IsBusy. On an exception
        /// nothing is published, so the catch clears IsBusy here.
        /// </summary>
        private async void BeginProcessing(ProcessingOptions options, bool navigateToGenerateView)
        {
            _cts = new CancellationTokenSource();
            IsProcessing = true;
            IsBusy = true;
            ProgressValue = 0;
            StatusText = _language.GetTranslation("EasyLineArt.PatternView.Processing");
            // Progress reports update the bar and the status text; for example, 42 shows the
            // processing text followed by "42%". A report of 100 or more switches to the done
            // text.
            var progress = new Progress<int>(p =>
            {
                ProgressValue = p;
                StatusText = p < 100 ? _language.GetTranslation("EasyLineArt.PatternView.Processing") + $" {p}%" : _language.GetTranslation("EasyLineArt.PatternView.ProcessingDone");
            });
            try
            {
                var result = await _processingService.ProcessAsync(options, progress, _cts.Token);
                if (result.Success)
                {
                    _messageHub.Publish(new ProcessingCompleteMessage(result));
                    if (navigateToGenerateView)
                        _messageHub.Publish(new SelectMainWindowView(MainWindowView.Pattern));
                    IsProcessing = false;
                }
                else
                {
                    // The temp path is cleared before the failed result is published, so
                    // subscribers do not get a path for a failed run.
                    result.TempFilePath = null;
                    _messageHub.Publish(new ProcessingCompleteMessage(result));
                    StatusText = _language.GetTranslation("EasyLineArt.PatternView.Error") + $"{result.ErrorMessage}";
                    _log.Error("Processing failed: " + result.ErrorMessage);
                    IsProcessing = false;
                }
            }
            catch (Exception ex)
            {
                StatusText = _language.GetTranslation("EasyLineArt.PatternView.Error") + " : " + ex.Message;
                _log.Error(ex.Message, ex);
                IsProcessing = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// IsProcessing drops at once, but IsBusy stays set until BeginProcessing's await ends and
        /// a completion message or exception clears it.
        /// </summary>
        private void CancelProcessing()
        {
            _cts?.Cancel();
            StatusText = _language.GetTranslation("EasyLineArt.PatternView.Cancelled");
            IsProcessing = false;
        }
    }
}
