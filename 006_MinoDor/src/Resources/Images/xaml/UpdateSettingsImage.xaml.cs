/*
 * Code-behind for a XAML image control; its constructor only runs InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace MinoDor.Resources.Images.xaml
{
    [ExcludeFromCodeCoverage]
    public partial class UpdateSettingsImage : UserControl
    {
        public UpdateSettingsImage()
        {
            InitializeComponent();
        }
    }
}
