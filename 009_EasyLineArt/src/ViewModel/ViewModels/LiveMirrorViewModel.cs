/*
 * Keeps the brush, colour and symmetry settings for a radial mirror drawing surface and turns one
 * stroke segment into all of its symmetric copies. The drawing itself is done by whoever handles
 * the events. The clear, undo, save and print commands only raise events, and save and print first
 * record a telemetry event. GetMirroredPairs supplies the geometry: the caller passes a segment
 * and the canvas size, then draws each pair it returns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using EasyLineArt.Helpers;
using EasyLineArt.Interfaces;

namespace EasyLineArt.ViewModel.ViewModels
{
    public sealed class LiveMirrorViewModel : BaseViewModel
    {
        private readonly ITelemetryService _telemetryService;
        private const string _printImage = "printImage";
        private const string _saveImage = "saveImage";
        private int _axisCount = 8;
        private double _brushSize = 3;
        private Color _brushColor = Colors.Black;
        private bool _canUndo;

        /// <summary>
        /// These are the counts offered for selection; the AxisCount setter does not check against
        /// this list.
        /// </summary>
        public IReadOnlyList<int> AvailableAxisCounts { get; } = new[] { 4, 8, 12 };

        public IReadOnlyList<Color> SwatchColors { get; } = ColorPaletteService.GetSwatchColors();

        public int AxisCount
        {
            get => _axisCount;
            set => SetProperty(ref _axisCount, value);
        }

        public double BrushSize
        {
            get => _brushSize;
            set => SetProperty(ref _brushSize, value);
        }

        public Color BrushColor
        {
            get => _brushColor;
            set => SetProperty(ref _brushColor, value);
        }

        /// <summary>
        /// Nothing in this class sets CanUndo; it only stores the value and announces changes to
        /// it.
        /// </summary>
        public bool CanUndo
        {
            get => _canUndo;
            set => SetProperty(ref _canUndo, value);
        }

        public ICommand ClearCommand { get; }

        public ICommand UndoCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand PrintCommand { get; }

        public ICommand SelectSwatchColorCommand { get; }

        public event System.Action ClearRequested;
        public event System.Action UndoRequested;
        public event System.Action SaveRequested;
        public event System.Action PrintRequested;

        public LiveMirrorViewModel(ITelemetryService telemetryService)
        {
            _telemetryService = telemetryService;
            // Because of the ?. invocation, each of these commands does nothing when no handler is
            // attached.
            ClearCommand = new RelayCommand(_ => ClearRequested?.Invoke());
            UndoCommand = new RelayCommand(_ => UndoRequested?.Invoke());
            SaveCommand = new RelayCommand(_ =>
            {
                // The telemetry event is recorded even when SaveRequested has no subscriber; the
                // same holds for printing below.
                _telemetryService.RecordEvent("liveMirror", _saveImage, null, 0, false);
                SaveRequested?.Invoke();
            });
            PrintCommand = new RelayCommand(_ => 
            {
                _telemetryService.RecordEvent("liveMirror", _printImage, null, 0, false);
                PrintRequested?.Invoke();
            });
            SelectSwatchColorCommand = new RelayCommand(p =>
            {
                // A parameter that is not a Color is ignored, and the brush colour stays
                // unchanged.
                if (p is Color color)
                {
                    BrushColor = color;
                }
            });
        }

        public void SelectSwatchColor(Color color)
        {
            BrushColor = color;
        }

        public IEnumerable<(Point From, Point To)> GetMirroredPairs(Point from, Point to, double canvasWidth, double canvasHeight)
        {
            // This is an iterator, so the check runs only when the result is enumerated. Bad sizes
            // give an empty sequence instead of an exception, and a zero AxisCount never reaches
            // the division below.
            if (AxisCount <= 0 || canvasWidth <= 0 || canvasHeight <= 0)
            {
                yield break;
            }

            var centerX = canvasWidth / 2;
            var centerY = canvasHeight / 2;

            var dx = from.X - centerX;
            var dy = from.Y - centerY;
            var tx = to.X - centerX;
            var ty = to.Y - centerY;

            // Each step yields two segments, so an AxisCount of 8 gives 16 segments, with
            // rotations every 45 degrees. On a 200x100 canvas, from (150,50) has offset (50,0); at
            // index 2 the angle is 90 degrees and the rotated point is (100,100).
            var angleStep = System.Math.PI * 2 / AxisCount;

            for (var index = 0; index < AxisCount; index++)
            {
                // The second form reflects the offset across the line through the center at half
                // this angle. At index 0 it only flips the vertical offset, so (x, y) maps to (x,
                // 2*centerY - y).
                var angle = index * angleStep;
                var cos = System.Math.Cos(angle);
                var sin = System.Math.Sin(angle);

                // Copy rotated around the center
                yield return (new Point(centerX + dx * cos - dy * sin, centerY + dx * sin + dy * cos),
                             new Point(centerX + tx * cos - ty * sin, centerY + tx * sin + ty * cos));

                // Mirrored counterpart
                yield return (new Point(centerX + dx * cos + dy * sin, centerY + dx * sin - dy * cos),
                             new Point(centerX + tx * cos + ty * sin, centerY + tx * sin - ty * cos));
            }
        }
    }
}
