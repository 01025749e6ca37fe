/*
 * A user control that only builds its XAML layout in the constructor; it has no logic of its own
 * and expects its data context from the window hosting it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.SubscriptionScreen;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helpers;

namespace MinoDor.View.Controls.SubscriptionScreen
{
    /// <summary>
    /// Interaction logic for SubscriptionScreen.xaml
    /// </summary>
    public partial class SubscriptionScreen : UserControl
    {
        public SubscriptionScreen()
        {
            InitializeComponent();
        }
    }
}
