/*
 * Code-behind for a user control whose content comes entirely from its XAML; the constructor only
 * loads that markup.
 */
using System.Windows.Controls;

namespace EasyLineArt.View.Controls
{
    /// <summary>
    /// Interaction logic for WeeklyLimitationDialog.xaml
    /// </summary>
    public partial class WeeklyLimitationDialog : UserControl
    {
        public WeeklyLimitationDialog()
        {
            InitializeComponent();
        }
    }
}
