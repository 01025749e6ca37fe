/*
 * Holds the state of a generic message box. It converts a MessageBoxButton set, an optional
 * default result and display flags into per-button visibilities, default-button flags and
 * commands. Every command raises ButtonClicked with a MessageBoxResult, and the DontShowAgain
 * checkbox state is exposed as the bool Result.
 */
using System.Windows;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using TordeLio.Abstractions.Extensions;
using TordeLio.Abstractions.Model;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;

namespace TordeLio.BeldaTor.ViewModel.ViewModels
{
    public sealed class GeneralDialogViewModel : BaseViewModel, IAbMessageBoxResultCommand, IDialogResultProvider<bool>
    {                                                               

        public DialogTexts Texts { get; }
        public DataTemplate? IconTemplate { get; }
     
        public MessageBoxButton Buttons { get; }

        public Visibility OkVisibility { get; }
        public Visibility YesVisibility { get; }
        public Visibility NoVisibility { get; }
        public Visibility CancelVisibility { get; }
        public Visibility CloseVisibility { get; }
        public Visibility DontShowAgainVisibility { get; }

        public bool IsOkDefault { get; }
        public bool IsYesDefault { get; }
        public bool IsNoDefault { get; }
        public bool IsCancelDefault { get; }

        public bool DontShowAgain { get; set; }
        public ICommand OkCommand { get; }
        public ICommand? YesCommand { get; }
        public ICommand? NoCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Result mirrors the checkbox, so it reflects the checkbox state at the moment it is read.
        /// </summary>
        public bool Result => DontShowAgain;
        
        public event ButtonClicked ButtonClicked;

        public GeneralDialogViewModel(

            DialogTexts texts,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxResult? defaultResult = null,
            DataTemplate? iconTemplate = null,
            bool displayDontShowAgain = false,
            bool displayCloseButton = false)
        {
  
            Texts = texts;
            
            Buttons = buttons;
            IconTemplate = iconTemplate;

            
            OkVisibility = BoolToVisibility(
                buttons == MessageBoxButton.OK ||
                buttons == MessageBoxButton.OKCancel);
            YesVisibility = BoolToVisibility(
                buttons == MessageBoxButton.YesNo ||
                buttons == MessageBoxButton.YesNoCancel);
            NoVisibility = YesVisibility;
            // Cancel is hidden whenever a Close button is shown, so Close stands in for it.
            CancelVisibility = BoolToVisibility((!displayCloseButton) && (
                buttons == MessageBoxButton.OKCancel ||
                buttons == MessageBoxButton.YesNoCancel
            ));
            CloseVisibility = BoolToVisibility(displayCloseButton);
            DontShowAgainVisibility = BoolToVisibility(displayDontShowAgain);


            // Without a default result, OK or Yes is the default when visible; with one, only the
            // matching button is. For example, YesNo with defaultResult No sets only IsNoDefault,
            // and a default of None sets no flag at all.
            IsOkDefault = defaultResult == null
                ? OkVisibility == Visibility.Visible
                : defaultResult.GetValueOrDefault() == MessageBoxResult.OK;
            IsYesDefault = defaultResult == null
                ? YesVisibility == Visibility.Visible
                : defaultResult.GetValueOrDefault() == MessageBoxResult.Yes;
            // No and Cancel are never default unless requested, because comparing a null
            // defaultResult with a value yields false.
            IsNoDefault = defaultResult == MessageBoxResult.No;
            IsCancelDefault = defaultResult == MessageBoxResult.Cancel;
            
            
            OkCommand = new RelayCommand(_ => SetMessageBoxResult(MessageBoxResult.OK));
            YesCommand = new RelayCommand(_ => SetMessageBoxResult(MessageBoxResult.Yes));
            NoCommand = new RelayCommand(_ => SetMessageBoxResult(MessageBoxResult.No));
            CancelCommand = new RelayCommand(_ => SetMessageBoxResult(MessageBoxResult.Cancel));
            

            // Close maps to a result per button set: OK with a Close button yields Cancel, plain
            // OK yields OK, OKCancel and YesNoCancel yield Cancel, and YesNo yields No.
            var closeResult = Buttons switch
            {
                MessageBoxButton.OK => displayCloseButton
                    ? MessageBoxResult.Cancel
                    : MessageBoxResult.OK,
                MessageBoxButton.OKCancel => MessageBoxResult.Cancel,
                MessageBoxButton.YesNo => MessageBoxResult.No,
                _ => MessageBoxResult.Cancel
            };

            CloseCommand = new RelayCommand(_ => SetMessageBoxResult(closeResult));
        }

        private static Visibility BoolToVisibility(bool value) =>
            value ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// With no subscriber the click is dropped; handlers receive this view model as the sender.
        /// </summary>
        private void SetMessageBoxResult(MessageBoxResult mbr) => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(mbr));
    }
}
