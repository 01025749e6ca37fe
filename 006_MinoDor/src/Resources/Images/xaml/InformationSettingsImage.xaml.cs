/*
 * Fixed image control with no dependency properties. Its constructor does nothing but load the
 * XAML, and the class is excluded from code coverage.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for InformationSettingsImage.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class InformationSettingsImage : UserControl
    {
        public InformationSettingsImage()
        {
            InitializeComponent();
        }
    }
}
