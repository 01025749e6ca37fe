/*
 * Code-behind that turns the pattern view's mouse and drag-and-drop events into calls on its
 * PatternViewModel, converting each pointer position into PreviewImage's coordinates first. Clicks
 * and left-button drags paint. Text overlays are dragged by capturing the mouse and sending the
 * offset of each step. A dropped file is handed over only after the view model accepts its path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.ImageProcessing;
using EasyLineArt.ViewModel.ViewModels;

namespace EasyLineArt.View.Views
{
    /// <summary>
    /// Pattern view: colouring by click or brush, dropping an image, adding and moving text overlays.
    /// </summary>
    public partial class PatternView : UserControl
    {
        /// <summary>
        /// Last pointer position of an overlay drag, in PreviewImage coordinates. It is set on
        /// mouse down and moved forward on each move, so every move sends only the step since the
        /// previous one.
        /// </summary>
        private Point _overlayDragStart;

        public PatternView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null while the DataContext is something else, which is why every handler checks it for
        /// null and then does nothing.
        /// </summary>
        private PatternViewModel ViewModel => DataContext as PatternViewModel;

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Paint(e);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only brush and eraser paint while dragging; a fill happens once per click.
            if (e.LeftButton == MouseButtonState.Pressed && ViewModel?.ActiveToolMode != ToolMode.Fill)
            {
                Paint(e);
            }
        }

        private void Paint(MouseEventArgs e)
        {
            var position = e.GetPosition(PreviewImage);
            // The rendered width and height go with the point, because a position in
            // PreviewImage's coordinates alone doesn't tell how the displayed image is scaled.
            ViewModel?.PaintAtPreviewPoint(position.X, position.Y, PreviewImage.ActualWidth, PreviewImage.ActualHeight);
        }

        private void OnAddTextClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.AddTextOverlayAtCenter();
        }

        private void OnOverlayMouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = (FrameworkElement)sender;
            _overlayDragStart = e.GetPosition(PreviewImage);
            element.CaptureMouse();
            // Marking the event handled keeps the bubbling MouseDown from reaching the handlers of
            // enclosing elements.
            e.Handled = true;
        }

        private void OnOverlayMouseMove(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement)sender;
            if (!element.IsMouseCaptured)
            {
                return;
            }

            var position = e.GetPosition(PreviewImage);
            // Example: a drag starts at (10, 10) and the pointer moves to (13, 12). The overlay is
            // moved by (3, 2) and the start becomes (13, 12), so the next move is measured from
            // there.
            ViewModel?.MoveTextOverlay(element.DataContext as TextOverlayItem, position.X - _overlayDragStart.X, position.Y - _overlayDragStart.Y);
            _overlayDragStart = position;
        }

        private void OnOverlayMouseUp(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)sender).ReleaseMouseCapture();
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Signals copy for any file drop; the extension is checked only when the file is
            // dropped.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file counts; it is converted in the Image view.
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0 && ViewModel != null && ViewModel.IsSupportedImagePath(files[0]))
            {
                ViewModel.LoadDroppedImage(files[0]);
            }
        }
    }
}
