/*
 * A settings panel with no logic of its own: the constructor only builds the XAML layout, so its
 * data context comes from outside.
 */
using MinoDor.Model;
using MinoDor.ViewModel.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for SupportSettingsControl.xaml
    /// </summary>
    public partial class SupportSettingsControl : UserControl
    {
        public SupportSettingsControl()
        {
            InitializeComponent();
        }
    }
}
