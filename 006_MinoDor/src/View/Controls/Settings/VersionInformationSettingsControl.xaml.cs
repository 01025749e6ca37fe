/*
 * A settings panel with no behaviour of its own: the constructor only builds the XAML layout, so a
 * data context must be supplied by its host.
 */
using MinoDor.Model;
using MinoDor.ViewModel.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for VersionInformationSettingsControl.xaml
    /// </summary>
    public partial class VersionInformationSettingsControl : UserControl
    {
        public VersionInformationSettingsControl()
        {
            InitializeComponent();
        }
    }
}
