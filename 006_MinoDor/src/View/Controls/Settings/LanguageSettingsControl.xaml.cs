/*
 * A settings panel whose constructor only builds its XAML layout; it holds no logic, and its data
 * context must be set from outside.
 */
using MinoDor.Model;
using MinoDor.ViewModel.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for LanguageSettingsControl.xaml
    /// </summary>
    public partial class LanguageSettingsControl : UserControl
    {
        public LanguageSettingsControl()
        {
            InitializeComponent();
        }
    }
}
