/*
 * Fixed image control with no settable properties. Its constructor only loads the XAML, and the
 * class is excluded from coverage measurement.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for SettingsImage.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SettingsImage : UserControl
    {
        public SettingsImage()
        {
            InitializeComponent();
        }
    }
}
