using AlbeLix.ViewModels;

namespace AbNotification.ViewModel.ViewModels
{
    /// <summary>
    /// Base view model of a notification: its title and whether it offers a close button.
    /// </summary>
    public class NotificationViewModel : BaseViewModel
    {
        private string _title;
        private bool _isCloseButtonVisible;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsCloseButtonVisible
        {
            get => _isCloseButtonVisible;
            set => SetProperty(ref _isCloseButtonVisible, value);
        }
    }
}
