/*
 * User control for the free-edition screen; its layout and bindings live in its XAML.
 */
using System.Windows.Controls;

namespace MinoDor.View.Controls.FreeScreen
{
    /// <summary>
    /// Interaction logic for FreeScreen.xaml
    /// </summary>
    public partial class FreeScreen : UserControl
    {
        public FreeScreen()
        {
            InitializeComponent();
        }
    }
}
