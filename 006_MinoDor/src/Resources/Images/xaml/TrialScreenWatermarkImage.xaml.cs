/*
 * Fixed image control with no dependency properties. Its constructor only loads the XAML, and the
 * class is marked to be left out of code coverage.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for TrialScreenWatermarkImage.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TrialScreenWatermarkImage : UserControl
    {
        public TrialScreenWatermarkImage()
        {
            InitializeComponent();
        }
    }
}
