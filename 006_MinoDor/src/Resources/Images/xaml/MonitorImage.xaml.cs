/*
 * Image control painted by two brush dependency properties, FullImageBrush (white by default) and
 * TransparentImageBrush, each settable or bindable per instance.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for MonitorImage.xaml.
    /// </summary>
    public partial class MonitorImage : UserControl
    {
        public static readonly DependencyProperty FullImageBrushProperty =
            DependencyProperty.Register("FullImageBrush", typeof(Brush), typeof(MonitorImage), new UIPropertyMetadata(Brushes.White));

        /// <summary>
        /// The default is parsed from a hex string by BrushConverter when the type initializes, and
        /// that one instance is shared by every MonitorImage that leaves the property unset. The as
        /// cast yields null for any result that is not a SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty TransparentImageBrushProperty =
            DependencyProperty.Register("TransparentImageBrush", typeof(Brush), typeof(MonitorImage), new UIPropertyMetadata(new BrushConverter().ConvertFrom("#67FFFFFF") as SolidColorBrush));

        public Brush FullImageBrush
        {
            get { return (Brush)GetValue(FullImageBrushProperty); }
            set { SetValue(FullImageBrushProperty, value); }
        }
        public Brush TransparentImageBrush
        {
            get { return (Brush)GetValue(TransparentImageBrushProperty); }
            set { SetValue(TransparentImageBrushProperty, value); }
        }
        /// <summary>
        /// Only loads the XAML; no DataContext is assigned here.
        /// </summary>
        public MonitorImage()
        {
            InitializeComponent();
        }
    }
}
