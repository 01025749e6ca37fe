/*
 * Drives the image conversion screen, which holds the source image path, output mode, colour
 * count, inversion flag and line-art style. It re-runs the conversion through the processing
 * service whenever one of these changes. Images come from the browse dialog or from an
 * ImageSelectedMessage on the message hub, which is also the route for dropped files. In
 * restricted builds each run first passes a weekly quota check: a new source path costs one unit,
 * the count is persisted in AppSettings, and exceeding the limit publishes ShowBuyScreen. A
 * CancellationTokenSource field marks the newest run, so an older run's result is discarded. The
 * finished preview can be saved, printed or handed to the pattern view.
 */
using AlbeLix.Commands;
using AlbeLix.Helpers;
using AlbeLix.ViewModels;
using MinoDor.Helpers;
using TordeLio.Abstractions.Interfaces;
using AbLanguage.Interface;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using Easy.MessageHub;
using EasyLineArt.Helpers;
using EasyLineArt.Interfaces;
using EasyLineArt.Model;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.ImageProcessing;
using EasyLineArt.Model.Messages;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using EasyLineArt.View.Controls;
using MessageBoxResult = System.Windows.MessageBoxResult;
using PrintDialog = System.Windows.Controls.PrintDialog;

namespace EasyLineArt.ViewModel.ViewModels
{
    public class ImageViewModel : BaseViewModel
    {
        /// <summary>
        /// Telemetry labels recorded under the imageGeneration category; the model label is sent
        /// together with the chosen style's name.
        /// </summary>
        private const string _usedModel = "usedModel:";
        private const string _printImage = "printImage";
        private const string _saveImage = "saveImage";

        private readonly Dispatcher _dispatcher;
        private readonly AppSettings _appSettings;
        private readonly ICytaLin _log;
        private readonly IMessageHub _messageHub;
        private readonly ILanguage _language;
        private readonly IImageProcessingService _processingService;
        private readonly IMessageBoxPresenter _messageBoxPresenter;
        private readonly ITelemetryService _telemetryService;
        /// <summary>
        /// Colour count used by every conversion request until the user changes it.
        /// </summary>
        private int _colorCount = 6;

        private bool _isBusy;
        private OutputMode _selectedMode;
        private bool _invertOutput;
        private string? _sourceImagePath;
        private BitmapSource? _previewImage;
        private LineArtModelStyleOption? _selectedLineArtModelStyleOption;
        /// <summary>
        /// Token source of the newest run, or null when idle. Processing compares its own local
        /// source with this field to learn whether a newer run has replaced it.
        /// </summary>
        private CancellationTokenSource? _cts;
        /// <summary>
        /// Cached result of the limit check. It is refreshed by the IsPremiumFeature getter and
        /// after each counted conversion, and IsPremiumFeatureForBrowseButton returns it directly.
        /// </summary>
        private bool _isPremiumFeature;
        private bool _isProcessing;
        /// <summary>
        /// Working copies of the weekly window start and count, loaded from AppSettings and written
        /// back there whenever they change.
        /// </summary>
        private DateTime _lastResetDate;
        private int _generationCountThisWeek;

        private string? _statusText;
        private int _progressValue;
        private string? _userLimitReachedText;
        /// <summary>
        /// Path already counted against the quota. It is set before the run in
        /// CanAttemptGenerateAndPrint and again on success. Re-running on this path costs nothing
        /// and enables ColorInPatternCommand.
        /// </summary>
        private string? _lastProcessedImagePath;
        /// <summary>
        /// True only while OnLanguageChanged reselects the style, so that the style setter does not
        /// open the buy screen for a change the user did not make.
        /// </summary>
        private bool _isLanguageChanged;
        private LineArtModelStyleOption[] _lineArtModelStyleOptions = Array.Empty<LineArtModelStyleOption>();

        public string? SourceImagePath
        {
            get => _sourceImagePath;
            private set
            {
                // HasImage is derived from this path, so bindings need their own notification.
                if (SetProperty(ref _sourceImagePath, value))
                {
                    InvokePropertyChanged(nameof(HasImage));
                }
            }
        }

        public BitmapSource? PreviewImage
        {
            get => _previewImage;
            // SaveAsJpgCommand and PrintCommand are enabled only while this image is non-null.
            private set => CommandHelper.SetPropertyAndUpdateCommands(() => SetProperty(ref _previewImage, value));
        }

        public bool HasImage => !string.IsNullOrEmpty(_sourceImagePath);


        public int ColorCount
        {
            get => _colorCount;
            set
            {
                // Every real change re-runs the conversion at once; StartProcessing returns early
                // when there is no image or no style.
                if (SetProperty(ref _colorCount, value))
                {
                    StartProcessing(null);
                }
            }
        }

        public bool InvertOutput
        {
            get => _invertOutput;
            set
            {
                if (SetProperty(ref _invertOutput, value))
                {
                    StartProcessing(null);
                }
            }
        }

        public bool IsColoringPageMode => SelectedMode == OutputMode.ColoringPage;

        public bool IsPaintByNumbersMode => SelectedMode == OutputMode.PaintByNumbers;

        public LineArtModelStyleOption[] LineArtModelStyleOptions
        {
            get => _lineArtModelStyleOptions;
            private set => SetProperty(ref _lineArtModelStyleOptions, value);
        }

        public bool IsPremiumFeature
        {
            get
            {
                // The getter recomputes from the persisted count on every read and overwrites the
                // cache without raising a notification, so it can differ from
                // IsPremiumFeatureForBrowseButton until the setter runs.
                _isPremiumFeature = RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(_appSettings.CurrentGenerationCount);
                return _isPremiumFeature;
            }
            set
            {
                if (SetProperty(ref _isPremiumFeature, value))
                {
                    InvokePropertyChanged(nameof(IsPremiumFeatureForBrowseButton));
                }
            }
        }

        public bool IsPremiumFeatureForBrowseButton
        {
            get => _isPremiumFeature;
        }

        public LineArtModelStyleOption? SelectedLineArtModelStyleOption
        {
            get => _selectedLineArtModelStyleOption;
            set
            {
                // Re-selecting the current option does nothing, so it neither re-runs the
                // conversion nor opens the buy screen.
                if (value == _selectedLineArtModelStyleOption)
                {
                    return;
                }

                // A restricted style opens the buy screen and the choice is rejected. The field is
                // first cleared to null with a notification. The previous option is then restored
                // in a later background-priority dispatcher pass, so the selector shows the old
                // option again rather than the rejected one.
                if (value != null && RestrictedFeatureLimits.IsAnimeStyleRestricted(value.LineArtModelStyle))
                {
                    _messageHub.Publish(new ShowBuyScreen());

                    var previousValue = _selectedLineArtModelStyleOption;
                    _selectedLineArtModelStyleOption = null;
                    InvokePropertyChanged(nameof(SelectedLineArtModelStyleOption));

                    _dispatcher.InvokeAsync(() =>
                    {
                        _selectedLineArtModelStyleOption = previousValue;
                        InvokePropertyChanged(nameof(SelectedLineArtModelStyleOption));
                    }, DispatcherPriority.Background);
                    return;
                }

                // A real change with an image loaded re-runs the conversion in the new style.
                SetProperty(ref _selectedLineArtModelStyleOption, value);
                if (HasImage)
                {
                    StartProcessing(null);
                }
                else
                {
                    // With no image loaded, a style change while over the limit opens the buy
                    // screen, but not during a language switch.
                    if (_isPremiumFeature && !_isLanguageChanged)
                    {
                        _messageHub.Publish(new ShowBuyScreen());
                    }
                }
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        public string? StatusText
        {
            get => _statusText;
            private set => SetProperty(ref _statusText, value);
        }

        public int ProgressValue
        {
            get => _progressValue;
            private set => SetProperty(ref _progressValue, value);
        }

        public bool IsLimitationShouldBeShown => RestrictedFeatureLimits.IsRestrictedBuild;

        public OutputMode SelectedMode
        {
            get => _selectedMode;
            set
            {
                // Unlike the other setters, this re-runs the conversion and notifies both mode
                // flags even when the value did not change.
                SetProperty(ref _selectedMode, value);
                InvokePropertyChanged(nameof(IsColoringPageMode));
                InvokePropertyChanged(nameof(IsPaintByNumbersMode));
                StartProcessing(null);
            }
        }

        public bool IsProcessing
        {
            get => _isProcessing;
            private set => SetProperty(ref _isProcessing, value);
        }

        public string? UserLimitReachedText
        {
            get => _userLimitReachedText;
            private set => SetProperty(ref _userLimitReachedText, value);
        }

        public ICommand BrowseImageCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand SaveAsJpgCommand { get; }
        public ICommand PrintCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ColorInPatternCommand { get; }

        public ImageViewModel(Dispatcher dispatcher, AppSettings appSettings, ICytaLin log, IMessageHub messageHub, ILanguage language, IMessageBoxPresenter messageBoxPresenter, IImageProcessingService processingService, ITelemetryService telemetryService)
        {
            _dispatcher = dispatcher;
            _appSettings = appSettings;
            _log = log;
            _messageHub = messageHub;
            _telemetryService = telemetryService;
            _messageBoxPresenter = messageBoxPresenter;
            _language = language;
            _processingService = processingService;

            BrowseImageCommand = new RelayCommand(BrowseImage);
            BackCommand = new RelayCommand(_ => _messageHub.Publish(new SelectMainWindowView(MainWindowView.Home)));
            SaveAsJpgCommand = new RelayCommand(SaveAsJpg, _ => PreviewImage != null);
            PrintCommand = new RelayCommand(Print, _ => PreviewImage != null);
            // Cancel is only enabled while IsProcessing is true, a state that hub messages can
            // also set.
            CancelCommand = new RelayCommand(Cancel, _ => IsProcessing);
            // Only an image already converted (and counted) here is handed to the Pattern view for
            // colouring, so this never spends a conversion of its own.
            ColorInPatternCommand = new RelayCommand(_ => _messageHub.Publish(new StartProcessingMessage(new ProcessingOptions(_selectedLineArtModelStyleOption)
            {
                SourceImagePath = _sourceImagePath,
                Mode = OutputMode.PaintByNumbers,
                ColorCount = ColorCount,
                LineArtModelStyle = _selectedLineArtModelStyleOption.LineArtModelStyle
            })), _ => IsPaintByNumbersMode && !IsProcessing && HasImage && _sourceImagePath == _lastProcessedImagePath && _selectedLineArtModelStyleOption != null);
            // The counters start from the persisted values; the weekly reset check below may zero
            // them.
            _lastResetDate = _appSettings.LastLimitResetDate;
            _generationCountThisWeek = _appSettings.CurrentGenerationCount;

            _language.LanguageChanged += OnLanguageChanged;
            // Dropped files and other selections both arrive here, and each selection starts a
            // conversion.
            _messageHub.Subscribe<ImageSelectedMessage>(msg => ImageSelectedProceed(msg.ImagePath));
            // IsProcessing also follows hub messages, including the StartProcessingMessage that
            // ColorInPatternCommand publishes, until ProcessingCompleteMessage arrives.
            _messageHub.Subscribe<StartProcessingMessage>(_ => IsProcessing = true);
            _messageHub.Subscribe<ProcessingCompleteMessage>(_ => IsProcessing = false);

            LineArtModelStyleOptions = GetLineArtModelStyleOptions();
            // First throws if no Contour option exists. The assignment goes through the setter,
            // but no image is loaded yet, so no conversion starts.
            SelectedLineArtModelStyleOption = LineArtModelStyleOptions.First(o => o.LineArtModelStyle == LineArtModelStyle.Contour);

            // The reset check runs before the limit text and premium flag are built, so both see a
            // count that was zeroed for a new week.
            CheckAndResetWeeklyCounter(DateTimeProvider.UtcNow);

            if (IsLimitationShouldBeShown)
            {
                SetUserLimitationText();
            }

            // Assigned through the setter so that IsPremiumFeatureForBrowseButton is notified as
            // well.
            IsPremiumFeature = RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(_appSettings.CurrentGenerationCount);
        }

        /// <summary>
        /// Compares the lower-cased extension, with its leading dot, against
        /// AppConstants.SupportedImageExtensions. For example, "Photo.JPG" gives ".jpg". Null,
        /// blank or extension-less paths return false.
        /// </summary>
        public bool IsSupportedImagePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            var ext = Path.GetExtension(path);
            if (string.IsNullOrWhiteSpace(ext))
            {
                return false;
            }

            return Array.IndexOf(AppConstants.SupportedImageExtensions, ext.ToLowerInvariant()) >= 0;
        }

        /// <summary>
        /// Publishes on the hub instead of loading directly, so a dropped file follows the same
        /// path as any other selection; the extension is not checked here.
        /// </summary>
        public void LoadDroppedImage(string path)
        {
            _messageHub.Publish(new ImageSelectedMessage(path));
        }

        /// <summary>
        /// Rebuilds the options so their titles and descriptions use the new language, then
        /// reselects by style value. If that style is gone it falls back to the first option, and
        /// if no style was selected it uses Contour. With an image loaded, the reselection can
        /// start a new conversion.
        /// </summary>
        private void OnLanguageChanged(LanguageMeta newLanguage)
        {
            _isLanguageChanged = true;
            var selectedStyle = SelectedLineArtModelStyleOption?.LineArtModelStyle ?? LineArtModelStyle.Contour;
            LineArtModelStyleOptions = GetLineArtModelStyleOptions();
            SelectedLineArtModelStyleOption = LineArtModelStyleOptions.FirstOrDefault(o => o.LineArtModelStyle == selectedStyle) ?? LineArtModelStyleOptions.First();
            SetUserLimitationText();
            _isLanguageChanged = false;
        }

        private void ImageSelectedProceed(string imagePath)
        {
            // The path is set first because StartProcessing reads the field rather than taking a
            // parameter.
            SourceImagePath = imagePath;
            StartProcessing(null);
        }

        private void BrowseImage(object? obj)
        {
            // Over the limit, the buy screen opens instead of the file dialog, so no new image can
            // be picked.
            if (IsPremiumFeature)
            {
                _messageHub.Publish(new ShowBuyScreen());
                return;
            }

            var dlg = new OpenFileDialog
            {
                Title = _language.GetTranslation("EasyLineArt.HomeView.Button.Browse.Title"),
                Filter = _language.GetTranslation("EasyLineArt.HomeView.Button.Browse.Filter") + " (*.png;*.jpg;*.jpeg;*.bmp;*.tiff)|*.png;*.jpg;*.jpeg;*.bmp;*.tiff",
            };

            if (dlg.ShowDialog() == true)
            {
                SourceImagePath = dlg.FileName;
                StartProcessing(null);
            }
        }

        private void StartProcessing(object? obj)
        {
            // Without a path or a style there is nothing to convert; this is also what makes the
            // property setters harmless before an image is chosen.
            if (string.IsNullOrEmpty(_sourceImagePath) || _selectedLineArtModelStyleOption == null)
            {
                return;
            }

            try
            {
                var options = new ProcessingOptions(_selectedLineArtModelStyleOption)
                {
                    SourceImagePath = _sourceImagePath,
                    Mode = SelectedMode,
                    ColorCount = ColorCount,
                    InvertOutput = InvertOutput,
                    LineArtModelStyle = SelectedLineArtModelStyleOption?.LineArtModelStyle ?? LineArtModelStyle.Contour
                };
                // Processing is async void, so this call returns at its first await. The catch
                // below sees only exceptions thrown before that await, and the telemetry event is
                // recorded even when the quota check later refuses the run.
                Processing(options);

                _telemetryService.RecordEvent("imageGeneration", _usedModel,
                    options.LineArtModelStyle.ToString());
            }
            catch (Exception exception)
            {
                _log.Error("Error while processing", exception);
                IsProcessing = false;
            }
        }

        private async void Processing(ProcessingOptions options)
        {
            // A refused run leaves the preview, progress, status and busy flags unchanged.
            if (!await CanAttemptGenerateAndPrint())
            {
                return;
            }
            // A new source is made on each run; the earlier run is cancelled and disposes its
            // own source when it ends.
            _cts?.Cancel();
            var cts = new CancellationTokenSource();
            _cts = cts;
            // Flags and progress are reset only once the quota check has passed.
            IsProcessing = true;
            IsBusy = true;
            ProgressValue = 0;
            StatusText = _language.GetTranslation("EasyLineArt.PatternView.Processing");

            // Progress reports are posted back to the thread that created the Progress object,
            // here the UI thread, so properties are set directly. For example, 40 shows the
            // processing text followed by " 40%", and 100 switches to the done text.
            var progress = new Progress<int>(p =>
            {
                ProgressValue = p;
                StatusText = p < 100 ? $"{_language.GetTranslation("EasyLineArt.PatternView.Processing")} {p}%" : _language.GetTranslation("EasyLineArt.PatternView.ProcessingDone");
            });

            try
            {
                var result = await _processingService.ProcessAsync(options, progress, cts.Token);
                // A newer run has replaced _cts while this one was waiting, so its result is
                // dropped instead of overwriting the newer preview or status.
                if (!ReferenceEquals(cts, _cts))
                {
                    return;
                }

                if (result.Success)
                {
                    PreviewImage = result.OutputImage;
                    IsProcessing = false;
                    // Recording the path on success makes a later run on the same image free and
                    // enables ColorInPatternCommand.
                    _lastProcessedImagePath = _sourceImagePath;
                }
                else
                {
                    result.TempFilePath = null;
                    StatusText = _language.GetTranslation("EasyLineArt.PatternView.Error") + ": " + result.ErrorMessage;
                    _log.Error("Processing failed: " + result.ErrorMessage);
                    IsProcessing = false;
                }
            }
            catch (Exception ex)
            {
                // The same staleness rule applies to failures: only the newest run may write an
                // error status.
                if (!ReferenceEquals(cts, _cts))
                {
                    return;
                }

                StatusText = _language.GetTranslation("EasyLineArt.PatternView.Error") + ": " + ex.Message;
                _log.Error(ex.Message, ex);
                IsProcessing = false;
            }
            finally
            {
                // Only the newest run clears IsBusy and the field; an older or replaced run just
                // disposes its own source.
                if (ReferenceEquals(cts, _cts))
                {
                    IsBusy = false;
                    _cts = null;
                }

                cts.Dispose();
            }
        }

        /// <summary>
        /// Built fresh on each call so the texts use the current language. The array order decides
        /// the fallback option used after a language change.
        /// </summary>
        private LineArtModelStyleOption[] GetLineArtModelStyleOptions()
        {
            return new[]
                   {
                       new LineArtModelStyleOption(LineArtModelStyle.Contour, _language.GetTranslation("EasyLineArt.Enum.LineArtModelStyle.Contour.Title"), _language.GetTranslation("EasyLineArt.Enum.LineArtModelStyle.Contour.Description"), "/Resources/Images/SketchTemplates/pencil_sketch.jpg"),
                       new LineArtModelStyleOption(LineArtModelStyle.Opaque, _language.GetTranslation("EasyLineArt.Enum.LineArtModelStyle.Opaque.Title"), _language.GetTranslation("EasyLineArt.Enum.LineArtModelStyle.Opaque.Description"), "/Resources/Images/SketchTemplates/figure_sketch.jpg"),
                       new LineArtModelStyleOption(LineArtModelStyle.Anime, _language.GetTranslation("EasyLineArt.Enum.LineArtModelStyle.Anime.Title"), _language.GetTranslation("EasyLineArt.Enum.LineArtModelStyle.Anime.Description"), "/Resources/Images/SketchTemplates/digital_sketch.jpg"),
                   };
        }


        /// <summary>
        /// Decides whether a run may start, and if so spends one unit of the weekly quota.
        /// Unrestricted builds and re-runs on the counted path pass for free. Otherwise the counter
        /// is reset if a new week has begun, and exceeding the limit shows the buy screen and
        /// returns false. The first counted conversion of a week awaits the weekly limitation
        /// dialog before continuing. Any exception is logged and blocks the run.
        /// </summary>
        private async Task<bool> CanAttemptGenerateAndPrint()
        {
            try
            {
                if (!RestrictedFeatureLimits.IsRestrictedBuild)
                {
                    return true;
                }

                if (_sourceImagePath == _lastProcessedImagePath)
                {
                    return true;
                }

                CheckAndResetWeeklyCounter(DateTimeProvider.UtcNow);

                // The limit is checked before incrementing, so the run that reaches the limit is
                // still allowed; the next new path is then refused.
                if (RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(_generationCountThisWeek))
                {
                    _messageHub.Publish(new ShowBuyScreen());
                    _messageHub.Publish(new UpdateProBadgeVisibility());
                    return false;
                }

                if (_generationCountThisWeek == 0)
                {
                    await _messageBoxPresenter
                          .ShowCustomMessageBoxAsync(new WeeklyLimitationDialog());
                }

                _generationCountThisWeek++;
                // The path is recorded before the run finishes, so a failed or cancelled run on
                // this path is not counted a second time.
                _lastProcessedImagePath = _sourceImagePath;

                // The count is saved at once, so a restart keeps what was spent this week.
                _appSettings.CurrentGenerationCount = _generationCountThisWeek;
                _appSettings.Save();
                SetUserLimitationText();
                _messageHub.Publish(new UpdateProBadgeVisibility());
                // The cache is refreshed without the setter, so the browse button is notified by
                // hand on the next line.
                _isPremiumFeature = RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(_appSettings.CurrentGenerationCount);
                InvokePropertyChanged(nameof(IsPremiumFeatureForBrowseButton));
                return true;
            }
            catch (Exception exception)
            {
                _log.Error("Error while checking generation limit", exception);
                return false;
            }
        }

        /// <summary>
        /// Resets when the stored reset date lies before the start of the week that contains
        /// currentDate. The count is zeroed and the new week start is saved. Within the same week
        /// the method changes nothing and does not save.
        /// </summary>
        private void CheckAndResetWeeklyCounter(DateTime currentDate)
        {
            var currentWeekStart = RestrictedFeatureLimits.GetWeekStart(currentDate);

            if (_lastResetDate < currentWeekStart)
            {
                _generationCountThisWeek = 0;
                _lastResetDate = currentWeekStart;
                _appSettings.CurrentGenerationCount = _generationCountThisWeek;
                _appSettings.LastLimitResetDate = _lastResetDate;
                _appSettings.Save();
            }
        }

        /// <summary>
        /// The file format follows the chosen extension: .jpg or .jpeg, in any case, uses JPEG at
        /// quality 95, and every other name is saved as PNG.
        /// </summary>
        private void SaveAsJpg(object? _)
        {
            if (PreviewImage == null)
            {
                return;
            }

            // The telemetry event is recorded before the dialog opens, so it counts a save that is
            // then cancelled.
            _telemetryService.RecordEvent("imageGeneration", _saveImage);

            var dlg = new SaveFileDialog
            {
                Title = _language.GetTranslation("EasyLineArt.Button.Save"),
                Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg",
                FileName = "EasyLineArt_Output",
            };

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            BitmapEncoder encoder = dlg.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                || dlg.FileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)
                ? new JpegBitmapEncoder { QualityLevel = 95 }
                : new PngBitmapEncoder();

            encoder.Frames.Add(BitmapFrame.Create(PreviewImage));
            try
            {
                // Only file-system and permission errors are caught and shown in StatusText; any
                // other exception propagates to the command.
                using var stream = File.Create(dlg.FileName);
                encoder.Save(stream);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                StatusText = _language.GetTranslation("EasyLineArt.PatternView.Error") + ": " + ex.Message;
                _log.Error(ex.Message, ex);
            }
        }

        private void Print(object? _)
        {
            if (PreviewImage == null)
            {
                return;
            }

            _telemetryService.RecordEvent("imageGeneration", _printImage);

            var dlg = new PrintDialog();
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            // Scales uniformly to fit the printable area, treating pixels as device-independent
            // units. For example, a 2000×1000 image on a 760×1000 area gives scaleX 0.38 and
            // scaleY 1, so the scale is 0.38 and the print is 760×380.
            var scaleX = dlg.PrintableAreaWidth / PreviewImage.PixelWidth;
            var scaleY = dlg.PrintableAreaHeight / PreviewImage.PixelHeight;
            var scale = Math.Min(scaleX, scaleY);

            var image = new System.Windows.Controls.Image
            {
                Source = PreviewImage,
                Width = PreviewImage.PixelWidth * scale,
                Height = PreviewImage.PixelHeight * scale,
                Stretch = Stretch.Uniform,
            };
            // The element never sits in a window, so it must be measured and arranged by hand to
            // get a size before PrintVisual renders it.
            image.Measure(new System.Windows.Size(image.Width, image.Height));
            image.Arrange(new System.Windows.Rect(0, 0, image.Width, image.Height));
            dlg.PrintVisual(image, "EasyLineArt Print");
        }

        private void Cancel(object? _)
        {
            // Processing is marked stopped at once. _cts stays set, and IsBusy stays true, until
            // the cancelled run reaches its finally block.
            _cts?.Cancel();
            StatusText = _language.GetTranslation("EasyLineArt.PatternView.Cancelled");
            IsProcessing = false;
        }

        private void SetUserLimitationText()
        {
            var nextWeek = RestrictedFeatureLimits.GetNextWeekStart(DateTimeProvider.UtcNow);
            // Fills the translated template with the current count, the literal 3 and the next
            // week's start formatted as dd.MM.yyyy.
            UserLimitReachedText = string.Format(_language.GetTranslation("EasyLineArt.ImageView.UserLimitReached.Text"), _generationCountThisWeek, 3, nextWeek.ToString(@"dd.MM.yyyy"));
        }
    }
}
