/*
 * A user control with no logic of its own: the constructor only builds the layout declared in its
 * XAML, so its data context must be supplied by whatever hosts it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.TrialScreen;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helpers;
using DrabeRex;

namespace MinoDor.View.Controls.TrialScreen
{
    /// <summary>
    /// Interaction logic for TrialScreen.xaml
    /// </summary>
    public partial class TrialScreen : UserControl
    {
        public TrialScreen()
        {
            InitializeComponent();
        }
    }
}
