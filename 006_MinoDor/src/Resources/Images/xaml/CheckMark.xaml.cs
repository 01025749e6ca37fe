/*
 * Check mark image control whose colour comes from the Fill brush, which is green by default.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for CheckMark.xaml
    /// </summary>
    public partial class CheckMark : UserControl
    {
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(CheckMark), new UIPropertyMetadata(Brushes.Green));

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// The control makes itself the DataContext of its root content so the XAML can bind to
        /// Fill. This relies on the content being a FrameworkElement once InitializeComponent has
        /// run.
        /// </summary>
        public CheckMark()
        {
            InitializeComponent();
            ((FrameworkElement)Content).DataContext = this;
        }
    }
}
