/*
 * Fixed image control that only loads its XAML. The @ prefix is needed because lock is a C#
 * keyword, and the class is excluded from coverage.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for lock.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class @lock : UserControl
    {
        public @lock()
        {
            InitializeComponent();
        }
    }
}
