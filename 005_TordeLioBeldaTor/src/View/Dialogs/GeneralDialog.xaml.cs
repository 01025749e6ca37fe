/*
 * When the dialog becomes visible, moves keyboard focus to the button in its PART_ButtonPanel that
 * is marked IsDefault.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace TordeLio.BeldaTor.View.Dialogs
{
    public partial class GeneralDialog : UserControl
    {
        public GeneralDialog()
        {
            InitializeComponent();
            
            IsVisibleChanged += async (s, e) => await OnVisibleChanged((bool)e.NewValue);
        }

        private async Task OnVisibleChanged(bool isVisible)
        {
            if (!isVisible)
                return;
            // The short delay lets the visibility change finish before the button panel is looked
            // up.
            await Task.Delay(1);
            
            if (GetTemplateChild("PART_ButtonPanel") is not Panel panel)
                return;

            var defaultBtn = panel.Children.OfType<Button>().FirstOrDefault(b => b.IsDefault);
            defaultBtn?.Focus();
        }

    }
}
