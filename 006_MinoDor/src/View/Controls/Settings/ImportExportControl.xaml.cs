/*
 * A settings panel with no code behind its layout: the constructor only builds the XAML, so any
 * bindings come from an assigned data context.
 */
using MinoDor.Model;
using MinoDor.ViewModel.ViewModels;
using AbLanguage;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ImportExportControl.xaml
    /// </summary>
    public partial class ImportExportControl : UserControl
    {
        public ImportExportControl()
        {
            InitializeComponent();
        }
    }
}
