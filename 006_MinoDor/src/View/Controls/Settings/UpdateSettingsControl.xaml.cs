/*
 * A settings panel whose constructor only loads its XAML layout; it has no logic, and data reaches
 * it through an externally assigned data context.
 */
using MinoDor.Model;
using MinoDor.ViewModel.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for UpdateSettingsControl.xaml
    /// </summary>
    public partial class UpdateSettingsControl : UserControl
    {
        public UpdateSettingsControl()
        {
            InitializeComponent();
        }
    }
}
