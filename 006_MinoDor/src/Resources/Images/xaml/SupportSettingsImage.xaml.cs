/*
 * Fixed image control without properties of its own. Creating it only loads its XAML, and coverage
 * tools are told to skip the class.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for SupportSettingsImage.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SupportSettingsImage : UserControl
    {
        public SupportSettingsImage()
        {
            InitializeComponent();
        }
    }
}
