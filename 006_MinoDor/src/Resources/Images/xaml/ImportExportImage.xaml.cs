/*
 * Fixed image control with no properties of its own. Constructing it only loads its XAML, and the
 * class is excluded from code coverage measurement.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for ImportExportImage.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ImportExportImage : UserControl
    {
        public ImportExportImage()
        {
            InitializeComponent();
        }
    }
}
