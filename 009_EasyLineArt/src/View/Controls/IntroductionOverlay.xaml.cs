/*
 * Code-behind for an introduction overlay that takes an IntroductionOverlayViewModel from its
 * DataContext when loaded and keeps the view in step with two of its properties. The visual state
 * name is applied to RootGrid through the VisualStateManager. The current step chooses a localized
 * button label, which is handed back to the view model through SetNextButtonContent. Loading also
 * plays a copy of the SlideInStoryboard resource on ContentPanel, and unloading detaches from the
 * view model cached at load.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EasyLineArt.ViewModel.ViewModels;

namespace EasyLineArt.View.Controls
{
    public partial class IntroductionOverlay
        : UserControl
    {
        private IntroductionOverlayViewModel _viewModel;

        #region Construction
        public IntroductionOverlay()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        #endregion

        #region Private Members
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The view model is read only once here, so a later DataContext change is not
            // followed; unload detaches from this cached instance.
            _viewModel = DataContext as IntroductionOverlayViewModel;

            if (_viewModel == null)
            {
                return;
            }

            _viewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Values set before the handler was attached raise no PropertyChanged, so both are
            // applied once by hand.
            UpdateNextButtonContent();
            ApplyVisualState();

            Storyboard slideIn = Resources["SlideInStoryboard"] as Storyboard;

            if (slideIn != null)
            {
                // A copy is started so the storyboard kept in Resources is not itself begun.
                Storyboard clone = slideIn.Clone();
                clone.Begin(ContentPanel);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.CurrentVisualState))
            {
                ApplyVisualState();
                return;
            }

            if (e.PropertyName == nameof(_viewModel.CurrentStep))
            {
                UpdateNextButtonContent();
            }
        }

        private void ApplyVisualState()
        {
            // Passing true plays any transitions defined between the states instead of jumping
            // straight to the new one.
            VisualStateManager.GoToElementState(
                RootGrid,
                _viewModel.CurrentVisualState,
                true);
        }

        private void UpdateNextButtonContent()
        {
            // Step 3 gets the "get started" label and every other step value gets "next".
            string key = _viewModel.CurrentStep == 3
                ? "EasyLineArt.Introduction.Button.GetStarted"
                : "EasyLineArt.Introduction.Button.Next";

            // FindResource throws if neither this control nor its ancestors or the application
            // define the key.
            object label = FindResource(key);

            _viewModel.SetNextButtonContent(label);
        }
        #endregion
    }
}
