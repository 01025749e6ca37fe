using System.Windows.Controls;

namespace EasyLineArt.View.Views
{
    /// <summary>
    /// Developer panel (shown only when MainWindowViewModel.IsDebug); driven by its bindings.
    /// </summary>
    public partial class DevView : UserControl
    {
        public DevView()
        {
            InitializeComponent();
        }
    }
}
