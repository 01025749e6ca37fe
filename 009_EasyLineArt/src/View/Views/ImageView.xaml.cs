/*
 * Code-behind for the image view that loads a picture dropped onto the image canvas. It also turns
 * mouse-wheel turns over the style list into scrolling of the enclosing ScrollViewer. A drop loads
 * only the first dropped path, and only if the view model reports it as a supported image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using EasyLineArt.ViewModel.ViewModels;

namespace EasyLineArt.View.Views
{
    public partial class ImageView
        : UserControl
    {
        #region Construction
        public ImageView()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Event Handlers
        private void OnImageCanvasDragOver(object sender, DragEventArgs e)
        {
            // Copy is offered for any file drop; the file type is checked only on drop.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
                ? DragDropEffects.Copy
                : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnImageCanvasDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            var droppedData = e.Data.GetData(DataFormats.FileDrop);

            if (droppedData is not string[] filePaths || filePaths.Length == 0)
            {
                return;
            }

            if (DataContext is not ImageViewModel vm)
            {
                return;
            }

            // Only the first path is used and the rest are ignored.
            string firstFile = filePaths[0];

            if (!vm.IsSupportedImagePath(firstFile))
            {
                return;
            }

            vm.LoadDroppedImage(firstFile);
        }

        private void OnStyleListBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is not ListBox listBox)
            {
                return;
            }

            // The search starts above the list box, so the list box's own inner scroll viewer is
            // skipped and an outer one is found.
            var scrollViewer = FindParent<ScrollViewer>(listBox);

            if (scrollViewer != null)
            {
                // Delta is positive when the wheel turns away from the user, so subtracting it
                // scrolls up; a Delta of 120 moves the offset up by 120. Marking the event handled
                // keeps the list box from consuming the wheel itself.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Walks up the visual tree from the parent of child and returns the first ancestor of type
        /// T, or null if there is none.
        /// </summary>
        private static T FindParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);

            while (parent != null && parent is not T)
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }
        #endregion
    }
}
