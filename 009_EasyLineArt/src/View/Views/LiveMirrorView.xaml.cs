/*
 * Code-behind for a mirror-drawing canvas. During a left-button drag, each mouse move asks
 * LiveMirrorViewModel.GetMirroredPairs which segments to draw from the last point to the current
 * one, and adds one Line per segment. All lines from one press form a stroke that is pushed on an
 * undo stack when the press ends. The view model asks for clear, undo, save and print through
 * events, and these are rewired on every DataContext change; in return the view sets CanUndo. Save
 * and print render the canvas to a bitmap, and resizing moves every line by half the size change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;
using EasyLineArt.ViewModel.ViewModels;

namespace EasyLineArt.View.Views
{
    public partial class LiveMirrorView
        : UserControl
    {
        #region Private State
        /// <summary>
        /// True from a left press on the canvas until CommitStroke runs on release or mouse leave.
        /// </summary>
        private bool _isDrawing;
        private Point _lastPoint;
        /// <summary>
        /// Lines of the stroke being drawn; null when no stroke is in progress.
        /// </summary>
        private List<UIElement> _currentStroke;
        /// <summary>
        /// Each entry holds one stroke's lines; the top entry is the latest and is the first one
        /// undo removes.
        /// </summary>
        private readonly Stack<List<UIElement>> _strokeHistory = new Stack<List<UIElement>>();
        /// <summary>
        /// A size of 0 by 0 means no size has been recorded yet.
        /// </summary>
        private Size _lastCanvasSize;
        #endregion

        #region Private Properties
        /// <summary>
        /// Null when DataContext is not a LiveMirrorViewModel, which is why the handlers check for
        /// it.
        /// </summary>
        private LiveMirrorViewModel ViewModel => DataContext as LiveMirrorViewModel;
        #endregion

        #region Construction
        public LiveMirrorView()
        {
            // Attached before InitializeComponent, so a DataContext that the XAML assigns while
            // loading also wires the events.
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
            KeyDown += OnKeyDown;
            // Focus is needed for Ctrl+Z to reach OnKeyDown; MouseDown calls Focus for this
            // reason.
            Focusable = true;
        }
        #endregion

        #region Event Handlers
        private void Swatch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            if (sender is not Border border)
            {
                return;
            }

            // The swatch's Tag must hold a Color value; any other tag, such as a brush or a
            // string, is ignored.
            if (border.Tag is not Color color)
            {
                return;
            }

            ViewModel.SelectSwatchColor(color);
        }

        private void OnDataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old view model stops it from clearing, saving or printing this
            // canvas.
            if (e.OldValue is LiveMirrorViewModel oldViewModel)
            {
                oldViewModel.ClearRequested -= ClearCanvas;
                oldViewModel.UndoRequested -= UndoLastStroke;
                oldViewModel.SaveRequested -= SaveCanvas;
                oldViewModel.PrintRequested -= PrintCanvas;
            }

            if (e.NewValue is LiveMirrorViewModel newViewModel)
            {
                newViewModel.ClearRequested += ClearCanvas;
                newViewModel.UndoRequested += UndoLastStroke;
                newViewModel.SaveRequested += SaveCanvas;
                newViewModel.PrintRequested += PrintCanvas;
            }
        }
        #endregion

        #region Undo / Clear
        private void ClearCanvas()
        {
            // Removes every child of the canvas, not just the strokes in the history.
            DrawingCanvas.Children.Clear();
            _strokeHistory.Clear();
            UpdateCanUndo();
        }

        private void UndoLastStroke()
        {
            if (_strokeHistory.Count == 0)
            {
                return;
            }

            // Only the lines recorded for that stroke are removed, so lines from other strokes
            // stay.
            var lastStroke = _strokeHistory.Pop();

            foreach (var element in lastStroke)
            {
                DrawingCanvas.Children.Remove(element);
            }

            UpdateCanUndo();
        }

        /// <summary>
        /// Only shows the empty state; it is hidden again by the next press on the canvas.
        /// </summary>
        private void UpdateCanUndo()
        {
            if (ViewModel != null)
            {
                ViewModel.CanUndo = _strokeHistory.Count > 0;
            }

            // The empty state follows the history itself, so it is shown even without a view model.
            if (_strokeHistory.Count == 0)
            {
                EmptyStateView.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region Save & Print
        private RenderTargetBitmap RenderCanvasToBitmap()
        {
            // Casting truncates, so an actual width of 300.7 gives a 300-pixel bitmap.
            int width = (int)DrawingCanvas.ActualWidth;
            int height = (int)DrawingCanvas.ActualHeight;

            // Arranging at the origin stops the canvas's offset inside its parent from shifting
            // the rendered picture.
            DrawingCanvas.Measure(new Size(width, height));
            DrawingCanvas.Arrange(new Rect(0, 0, width, height));
            RenderTargetBitmap rtb = new RenderTargetBitmap(
                width,
                height,
                96,
                96,
                PixelFormats.Pbgra32);
            rtb.Render(DrawingCanvas);
            // Freezing makes the bitmap read-only before it is encoded or shown.
            rtb.Freeze();
            return rtb;
        }

        private void SaveCanvas()
        {
            SaveFileDialog saveDialog = new SaveFileDialog
            {
                Title = "Save Mirror Drawing",
                Filter = "PNG Image (*.png)|*.png|JPEG Image (*.jpg)|*.jpg",
                FileName = "LiveMirror_Drawing"
            };

            if (saveDialog.ShowDialog() != true)
            {
                return;
            }

            RenderTargetBitmap rtb = RenderCanvasToBitmap();
            BitmapEncoder encoder;

            // Only the file extension picks the encoder: .jpg or .jpeg in any case gives JPEG, and
            // anything else gives PNG.
            if (saveDialog.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                || saveDialog.FileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
            {
                encoder = new JpegBitmapEncoder
                {
                    QualityLevel = 95
                };
            }
            else
            {
                encoder = new PngBitmapEncoder();
            }

            encoder.Frames.Add(BitmapFrame.Create(rtb));

            // File.Create overwrites any existing file at that path.
            using (FileStream fs = File.Create(saveDialog.FileName))
            {
                encoder.Save(fs);
            }
        }

        private void PrintCanvas()
        {
            PrintDialog printDialog = new PrintDialog();

            if (printDialog.ShowDialog() != true)
            {
                return;
            }

            RenderTargetBitmap rtb = RenderCanvasToBitmap();
            // The image fills the printable area, and Uniform stretch keeps the drawing's aspect
            // ratio.
            Image image = new Image
            {
                Source = rtb,
                Width = printDialog.PrintableAreaWidth,
                Height = printDialog.PrintableAreaHeight,
                Stretch = Stretch.Uniform
            };

            // The image is not in any visual tree, so it has to be measured and arranged by hand
            // to get a size before printing.
            image.Measure(new Size(
                printDialog.PrintableAreaWidth,
                printDialog.PrintableAreaHeight));
            image.Arrange(new Rect(new Size(
                printDialog.PrintableAreaWidth,
                printDialog.PrintableAreaHeight)));
            printDialog.PrintVisual(image, "LineArt Studio — Live Mirror");
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Control bit is tested, so Ctrl+Shift+Z also undoes.
            if (e.Key != Key.Z
                || (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                return;
            }

            UndoLastStroke();
            e.Handled = true;
        }
        #endregion

        #region Drawing Events
        private void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Hidden on the first press; UpdateCanUndo shows it again once the history is empty.
            if (EmptyStateView.Visibility == Visibility.Visible)
            {
                EmptyStateView.Visibility = Visibility.Collapsed;
            }

            Focus();

            // Capture sends mouse events to the canvas until CommitStroke releases it.
            DrawingCanvas.CaptureMouse();
            _isDrawing = true;
            _lastPoint = e.GetPosition(DrawingCanvas);
            _currentStroke = new List<UIElement>();
        }

        private void DrawingCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDrawing || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point currentPoint = e.GetPosition(DrawingCanvas);

            // Each move draws from the previous point, so a fast move gives one long straight
            // segment.
            DrawMirroredSegment(_lastPoint, currentPoint);
            _lastPoint = currentPoint;
        }

        private void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CommitStroke();
        }

        private void DrawingCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            CommitStroke();
        }

        private void CommitStroke()
        {
            // Both mouse-up and mouse-leave call this; the flag turns the second call into a
            // no-op.
            if (!_isDrawing)
            {
                return;
            }

            _isDrawing = false;
            DrawingCanvas.ReleaseMouseCapture();

            // A press without movement leaves the stroke empty; it is not pushed, so undo never
            // pops an empty stroke.
            if (_currentStroke != null
                && _currentStroke.Count > 0)
            {
                _strokeHistory.Push(_currentStroke);
                UpdateCanUndo();
            }

            _currentStroke = null;
        }

        private void DrawMirroredSegment(Point from, Point to)
        {
            LiveMirrorViewModel viewModel = ViewModel;

            if (viewModel == null)
            {
                return;
            }

            // Brush size and color are read for each segment, so a change during a stroke affects
            // only later segments.
            double thickness = viewModel.BrushSize;
            Brush brush = new SolidColorBrush(viewModel.BrushColor);

            brush.Freeze();

            // The canvas size is passed so the view model can place the mirrored copies relative
            // to it.
            var pairs = viewModel.GetMirroredPairs(
                from,
                to,
                DrawingCanvas.ActualWidth,
                DrawingCanvas.ActualHeight);

            foreach ((Point segFrom, Point segTo) in pairs)
            {
                Line line = new Line
                {
                    X1 = segFrom.X,
                    Y1 = segFrom.Y,
                    X2 = segTo.X,
                    Y2 = segTo.Y,
                    Stroke = brush,
                    StrokeThickness = thickness,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round
                };

                DrawingCanvas.Children.Add(line);
                _currentStroke?.Add(line);
            }
        }
        #endregion

        #region Canvas Resize
        private void DrawingCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first size is only recorded, and nothing is moved.
            if (_lastCanvasSize.Width == 0 && _lastCanvasSize.Height == 0)
            {
                _lastCanvasSize = e.NewSize;
                return;
            }

            // Half the change keeps the lines the same distance from the centre; for example,
            // growing the width from 800 to 1000 gives deltaX 100, so every line moves 100 to the
            // right.
            double deltaX = (e.NewSize.Width - _lastCanvasSize.Width) / 2.0;
            double deltaY = (e.NewSize.Height - _lastCanvasSize.Height) / 2.0;

            _lastCanvasSize = e.NewSize;

            // Only Line children are moved; any other element keeps its coordinates.
            foreach (object child in DrawingCanvas.Children)
            {
                if (child is not Line line)
                {
                    continue;
                }

                line.X1 += deltaX;
                line.Y1 += deltaY;
                line.X2 += deltaX;
                line.Y2 += deltaY;
            }
        }
        #endregion
    }
}
