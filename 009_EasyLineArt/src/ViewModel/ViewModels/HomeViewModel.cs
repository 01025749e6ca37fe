/*
 * Holds the home screen's image choice and passes it on to the rest of the app through the message
 * hub. A path can arrive three ways: a drag and drop through HandleDroppedFiles, which keeps the
 * first file with a supported extension; the browse dialog; or an ImageSelectedMessage. The first
 * two go through the DroppedImagePath setter, whose call to Continue publishes the path and
 * switches the main window to the image view. Browsing is replaced by a buy-screen message when
 * RestrictedFeatureLimits reports the limit exceeded for the current generation count.
 */
using System.IO;
using System.Linq;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using Easy.MessageHub;
using AbLanguage.Interface;
using Microsoft.Win32;
using EasyLineArt.Model;
using EasyLineArt.Model.Messages;
using EasyLineArt.Model.Enums;

namespace EasyLineArt.ViewModel.ViewModels
{
    public sealed class HomeViewModel : BaseViewModel
    {
        private readonly AppSettings _appSettings;
        private readonly IMessageHub _messageHub;
       private readonly ILanguage _language;
        private string _droppedImagePath;
        private bool _showIntroduction;
        private bool _isPremiumFeature;

        /// <summary>
        /// Derived only from the path, so every change of DroppedImagePath must also raise a change
        /// for HasImage, as both the setter and ImageSelectedChanged do.
        /// </summary>
        public bool HasImage => !string.IsNullOrEmpty(DroppedImagePath);

        public bool ShowIntroduction
        {
            get => _showIntroduction;
            set => SetProperty(ref _showIntroduction, value);
        }

        public string DroppedImagePath
        {
            get => _droppedImagePath;
            set
            {
                // Only a real change continues, so setting the same path again publishes nothing;
                // clearing to null also reaches Continue, which then returns early on the empty
                // path.
                if (SetProperty(ref _droppedImagePath, value))
                {
                    InvokePropertyChanged(nameof(HasImage));
                    Continue(null);
                }
            }
        }

        public bool IsPremiumFeature
        {
            // Recomputed from the current generation count on each read, so the value holds even
            // if UpdateProBadge has not run; the field assignment here raises no notification.
            get => _isPremiumFeature = RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(_appSettings.CurrentGenerationCount);
            set => SetProperty(ref _isPremiumFeature, value);
        }

        public ICommand BrowseImageCommand { get; }

        public ICommand ContinueCommand { get; }

        public ICommand GenerateNewCommand { get; }

       public ICommand ClearImageCommand { get; }

        public HomeViewModel(AppSettings appSettings, IMessageHub messageHub, ILanguage language)
        {
            _messageHub = messageHub;
            _appSettings = appSettings;
           _language = language;
            // Starts shown only when the settings say the introduction has not been seen; later
            // ShowIntroductionMessage values override it.
            _showIntroduction = !_appSettings.HasSeenIntroduction;

            BrowseImageCommand = new RelayCommand(BrowseImage);
            // Continue and Clear are enabled only while a path is set; Browse and Generate New are
            // always enabled.
            ContinueCommand = new RelayCommand(Continue, _ => HasImage);
            GenerateNewCommand = new RelayCommand(_ => GenerateNew());
            ClearImageCommand = new RelayCommand(_ => ClearImage(), _ => HasImage);

            _messageHub.Subscribe<ShowIntroductionMessage>(msg => ShowIntroduction = msg.ForceShow);
            // Keeps the path in step with images chosen in other views, without continuing again.
            _messageHub.Subscribe<ImageSelectedMessage>(msg => ImageSelectedChanged(msg.ImagePath));
            _messageHub.Subscribe<UpdateProBadgeVisibility>(msg => UpdateProBadge());
        }

        public bool HasSupportedImageFile(string[] files)
        {
            if (files == null || files.Length == 0)
            {
                return false;
            }

            return files.Any(IsSupportedImagePath);
        }

        public string GetFirstSupportedImagePath(string[] files)
        {
            if (files == null || files.Length == 0)
            {
                return null;
            }

            return files.FirstOrDefault(IsSupportedImagePath);
        }

        public void HandleDroppedFiles(string[] files)
        {
            // A drop with no supported file leaves the current image unchanged; with several
            // files, for example notes.txt, a.PNG, b.jpg, a.PNG is taken.
            var firstImagePath = GetFirstSupportedImagePath(files);
            if (string.IsNullOrEmpty(firstImagePath))
            {
                return;
            }

            DroppedImagePath = firstImagePath;
        }

        private bool IsSupportedImagePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            var extension = Path.GetExtension(path);
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }

            // Path.GetExtension keeps the dot and the case, so photo.JPG gives .JPG, which is
            // lowercased to .jpg before the lookup; a name without an extension gives an empty
            // string and is rejected above.
            return AppConstants.SupportedImageExtensions.Contains(extension.ToLowerInvariant());
        }

        private void ClearImage()
        {
            DroppedImagePath = null;
        }

        private void GenerateNew()
        {
            _messageHub.Publish(new SelectMainWindowView(MainWindowView.Pattern));
        }

        private void BrowseImage(object obj)
        {
            // The limit check comes before the dialog, so a user over the limit sees the buy
            // screen instead of a file picker.
            if (IsPremiumFeature)
            {
                _messageHub.Publish(new ShowBuyScreen());
                return;
            }

            var dialog = new OpenFileDialog
            {
               Title = _language.GetTranslation("EasyLineArt.HomeView.Button.Browse.Title"),
               Filter = _language.GetTranslation("EasyLineArt.HomeView.Button.Browse.Filter") + " (*.png;*.jpg;*.jpeg;*.bmp;*.tiff)|*.png;*.jpg;*.jpeg;*.bmp;*.tiff"
            };

            // ShowDialog returns a nullable bool, and cancelling leaves the current path. The
            // chosen file is not passed through IsSupportedImagePath; only the dialog filter
            // restricts it.
            if (dialog.ShowDialog() == true)
            {
                DroppedImagePath = dialog.FileName;
            }
        }

        private void Continue(object obj)
        {
            // Shared by ContinueCommand and the DroppedImagePath setter, and the parameter is
            // ignored; this guard is what makes clearing the image publish nothing.
            if (string.IsNullOrEmpty(DroppedImagePath))
            {
                return;
            }

            _messageHub.Publish(new ImageSelectedMessage(DroppedImagePath));
            _messageHub.Publish(new SelectMainWindowView(MainWindowView.Image));
        }

        private void ImageSelectedChanged(string imagePath)
        {
            // Bypasses the setter: its Continue would publish the message a second time.
            if (SetProperty(ref _droppedImagePath, imagePath))
            {
                InvokePropertyChanged(nameof(HasImage));
            }
        }

        private void UpdateProBadge()
        {
            IsPremiumFeature = RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(_appSettings.CurrentGenerationCount);
        }
    }
}
