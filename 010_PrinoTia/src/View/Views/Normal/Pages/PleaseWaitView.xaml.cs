namespace PrinoTia.View.Views.Normal.Pages
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;


    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for PleaseWaitView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class PleaseWaitView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="PleaseWaitView" /> class.
        /// </summary>
        public PleaseWaitView()
        {
            // This page is static: it takes no view model and registers for no changes, so it
            // inherits the container's DataContext.
            this.InitializeComponent();
        }
    }
}
