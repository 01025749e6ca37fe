using System.Windows;

namespace EasyLineArt
{
    /// <summary>
    /// The main window: sidebar and the selected view; its DataContext is the MainWindowViewModel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
