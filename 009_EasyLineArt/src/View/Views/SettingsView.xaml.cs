/*
 * Code-behind for the settings view that only loads the content defined in its XAML.
 */
using System.Windows.Controls;

namespace EasyLineArt.View.Views
{
    public partial class SettingsView
        : UserControl
    {
        #region Construction
        public SettingsView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
