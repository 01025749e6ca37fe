/*
 * A user control whose constructor only builds its XAML layout; it contains no other logic, so a
 * data context must be assigned by whoever hosts it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.SubscriptionScreen;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helpers;
using MinoDor.Model.TipScreen;
using DrabeRex;

namespace MinoDor.View.Controls.SubscriptionScreen
{
    /// <summary>
    /// Interaction logic for SubscriptionActivatedScreen.xaml
    /// </summary>
    public partial class SubscriptionActivatedScreen : UserControl
    {
        public SubscriptionActivatedScreen()
        {
            InitializeComponent();
        }
    }
}
