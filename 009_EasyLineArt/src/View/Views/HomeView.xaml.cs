/*
 * Code-behind for the home view that accepts files dragged onto it and leaves every decision about
 * them to HomeViewModel. During drag-over it offers a copy only when the view model accepts the
 * dropped paths. On drop it passes all the paths on.
 */
using System.Windows;
using System.Windows.Controls;
using EasyLineArt.ViewModel.ViewModels;

namespace EasyLineArt.View.Views
{
    public partial class HomeView
        : UserControl
    {
        #region Construction
        public HomeView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handlers
        private void OnDragOver(object sender, DragEventArgs e)
        {
            HomeViewModel homeViewModel = DataContext as HomeViewModel;

            string[] droppedFiles = GetDroppedFiles(e);

            // The path array is null when the drag carries no file list, and it is passed on as it
            // is.
            e.Effects = homeViewModel != null && homeViewModel.HasSupportedImageFile(droppedFiles)
                ? DragDropEffects.Copy
                : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // The event is marked handled even without a view model, so the drop goes no further
            // up the tree.
            if (DataContext is not HomeViewModel homeViewModel)
            {
                e.Handled = true;
                return;
            }

            string[] droppedFiles = GetDroppedFiles(e);

            homeViewModel.HandleDroppedFiles(droppedFiles);
            e.Handled = true;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Returns null when there is no FileDrop data or when that data is not a string array.
        /// </summary>
        private static string[] GetDroppedFiles(DragEventArgs e) =>
            !e.Data.GetDataPresent(DataFormats.FileDrop)
                ? null
                : e.Data.GetData(DataFormats.FileDrop) as string[];
        #endregion
    }
}
