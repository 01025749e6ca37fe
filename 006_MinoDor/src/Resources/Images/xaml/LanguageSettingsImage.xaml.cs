/*
 * Fixed image control with no properties of its own. Constructing it only loads its XAML, and the
 * class is excluded from coverage measurement.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for LanguageSettingsImage.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class LanguageSettingsImage : UserControl
    {
        public LanguageSettingsImage()
        {
            InitializeComponent();
        }
    }
}
