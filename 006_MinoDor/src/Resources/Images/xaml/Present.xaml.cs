/*
 * Fixed image control with no properties of its own. Constructing it only loads its XAML, and it
 * is excluded from code coverage.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for present.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class Present : UserControl
    {
        public Present()
        {
            InitializeComponent();
        }
    }
}
