/*
 * Image control whose XAML is painted by three brush dependency properties, each with its own
 * default, which callers can set or bind per instance.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for ComputerImage.xaml.
    /// </summary>
    public partial class ComputerImage : UserControl
    {
        /// <summary>
        /// Defaults to black. As with every default in this class, the single value held in the
        /// property metadata is shared by all instances that don't set their own.
        /// </summary>
        public static readonly DependencyProperty ImageBorderBrushProperty =
            DependencyProperty.Register("ImageBorderBrush", typeof(Brush), typeof(ComputerImage), new UIPropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty ImageFullFillBrushProperty =
            DependencyProperty.Register("ImageFullFillBrush", typeof(Brush), typeof(ComputerImage), new UIPropertyMetadata(Brushes.White));

        /// <summary>
        /// The default is parsed once from a hex colour string by BrushConverter, when the type is
        /// initialized. The as cast yields null if the converter returns anything but a
        /// SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty TransparentImageBrushProperty =
            DependencyProperty.Register("TransparentImageBrush", typeof(Brush), typeof(ComputerImage), new UIPropertyMetadata(new BrushConverter().ConvertFrom("#67FFFFFF") as SolidColorBrush));
        /// <summary>
        /// Unlike CheckMark, no DataContext is assigned here, and only InitializeComponent runs.
        /// </summary>
        public ComputerImage()
        {
            InitializeComponent();
        }

        public Brush ImageBorderBrush
        {
            get { return (Brush)GetValue(ImageBorderBrushProperty); }
            set { SetValue(ImageBorderBrushProperty, value); }
        }
        public Brush ImageFullFillBrush
        {
            get { return (Brush)GetValue(ImageFullFillBrushProperty); }
            set { SetValue(ImageFullFillBrushProperty, value); }
        }
        public Brush TransparentImageBrush
        {
            get { return (Brush)GetValue(TransparentImageBrushProperty); }
            set { SetValue(TransparentImageBrushProperty, value); }
        }
    }
}
