/*
 * Shows alert and confirmation dialogs as custom message boxes. The two overrides read optional
 * capabilities from the args: suppression, cancel options, a bound setting and a custom icon. From
 * these they pick the button set and the default button, then hand off to ShowMessageBoxAsync.
 * That helper builds a GeneralDialogViewModel, turns it into view content through the injected
 * CreateDialogDelegate and awaits the presenter, which returns the pressed button plus a bool used
 * as the don't-show-again choice. Afterwards the overrides write that choice and, for
 * confirmations, the chosen value back through the accessors, unless the dialog was cancelled or
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using TordeLio.Abstractions.Extensions;
using TordeLio.Abstractions.Interfaces;
using TordeLio.Abstractions.Model;
using TordeLio.Abstractions.Model.Enums;
using TordeLio.Abstractions.Services;
using TordeLio.BeldaTor.ViewModel.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TordeLio.BeldaTor.Services
{
    public class BeldaTorDialogService : BaseDialogService, IDialogBuilderDependencyProvider
    {
        private readonly IMessageBoxPresenter             _presenter;
        private readonly IAppResourceProvider             _resourceProvider;
        private readonly ICytaLin?                          _log;
        private readonly TordeLioConfiguration            _config;
        private readonly DialogTextsFactory               _textFactory;
        private readonly CreateDialogDelegate             _dialogFactory;


        /// <summary>
        /// These explicit implementations expose the injected log and text factory only to callers
        /// holding the object as IDialogBuilderDependencyProvider.
        /// </summary>
        ICytaLin? IDialogBuilderDependencyProvider.Log => _log;
        DialogTextsFactory? IDialogBuilderDependencyProvider.TextFactory => _textFactory;
        
        public BeldaTorDialogService(
            IMessageBoxPresenter presenter,
            IAppResourceProvider resourceProvider,
            ICytaLin? log,
            DialogTextsFactory textFactory,
            CreateDialogDelegate dialogFactory,
            TordeLioConfiguration? config = null)
        {
            _presenter = presenter;
            _dialogFactory = dialogFactory;
            _resourceProvider = resourceProvider;
            _log = log;
            _textFactory = textFactory;
            // A missing configuration falls back to a default instance, so the icon key lookup in
            // GetIconTemplateFromArgs can always use _config.
            _config = config ?? new TordeLioConfiguration();
        }

        protected override async Task<bool?> InternalShowAlertAsync(DialogTexts texts, DialogArgs args)
        {
            /* ----- Dialog konfiguration ----- */
            Accessor<bool>? dontShowAgainAccessor = null;
            if (args is ISuppressibleDialogArgs suppressible)
            {
                dontShowAgainAccessor = suppressible.DontShowAgainAccessor;
                // A stored don't-show-again of true skips the dialog entirely and reports true, as
                // if OK had been pressed; a null accessor still shows the dialog.
                if (dontShowAgainAccessor?.Get() ?? false)
                    return true;
            }
            // Args without cancel options get an OK button only; the Cancel flag adds a Cancel
            // button, while the Close flag is handled in ShowMessageBoxAsync.
            var cancelOptions = args is ICancellableDialogArgs cancellable
                ? cancellable.CancelOptions
                : DialogCancelOptions.None;
            var buttons = cancelOptions.HasFlag(DialogCancelOptions.Cancel)
                ? MessageBoxButton.OKCancel
                : MessageBoxButton.OK;
            
            /* ----- Dialog ausführung ----- */
            var (result, dontShowAgain) = await ShowMessageBoxAsync(texts, buttons, null, args);
            
            // A Cancel result leaves the stored don't-show-again choice untouched, so the dialog
            // will appear again next time.
            if (result != MessageBoxResult.Cancel)
                dontShowAgainAccessor?.Set(dontShowAgain);

            // OK or Yes maps to true, No to false, and anything else, such as Cancel or None, to
            // null.
            return result switch
            {
                MessageBoxResult.OK or
                    MessageBoxResult.Yes => true,
                MessageBoxResult.No => false,
                _ => null,
            };
        }


        /// <summary>
        /// Returns ConfirmValue, DenyValue, or null on cancel; with a bound setting, the stored
        /// value preselects the default button and the chosen value is written back.
        /// </summary>
        protected override async Task<T?> InternalShowConfirmationAsync<T>(
            DialogTexts texts,
            ConfirmationDialogArgs<T> confirmationArgs)
        {
            MessageBoxResult? defaultResult = null;
            Accessor<bool>? dontShowAgainAccessor = null;
            Accessor<T>? settingAccessor = null;
            
            /* ----- Dialog konfiguration ----- */
            if (confirmationArgs is ISettingBasedDialogArgs<T> settingArgs)
            {
                settingAccessor = settingArgs.SettingAccessor;
                // The default button is derived from the current setting before the suppression
                // check; GetDefaultResult shows the mapping.
                if (settingAccessor != null)
                    defaultResult = GetDefaultResult(confirmationArgs, settingAccessor);
            }
                        
            if (confirmationArgs is ISuppressibleDialogArgs suppressibleArgs)
            {
                dontShowAgainAccessor = suppressibleArgs.DontShowAgainAccessor;
                // When suppressed, the last stored setting value is returned without showing
                // anything; without a setting accessor the result is null.
                if (dontShowAgainAccessor?.Get() ?? false)  
                    return settingAccessor?.Get();
            }
            
            // Confirmations always offer Yes and No; the Cancel flag adds a third button.
            var buttons = confirmationArgs.CancelOptions.HasFlag(DialogCancelOptions.Cancel)
                ? MessageBoxButton.YesNoCancel
                : MessageBoxButton.YesNo;
            
            /* ----- Dialog ausführung ----- */
            var (result, dontShowAgain) = await ShowMessageBoxAsync(texts, buttons, defaultResult, confirmationArgs);

            T finalValue;
            switch (result)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    _log?.Info("User confirmed with Yes/OK.");
                    finalValue = confirmationArgs.ConfirmValue;
                    break;
                case MessageBoxResult.No:
                    _log?.Info("User denied with No.");
                    finalValue = confirmationArgs.DenyValue;
                    break;
                // Cancel, None or any other result returns before the accessors are touched, so
                // neither the setting nor the don't-show-again flag changes.
                default:
                    _log?.Info("User cancelled/closed the dialog.");
                    return null;
            }
            
            // Both accessors are written only after a Yes/OK or No answer, and the setting
            // receives the value actually chosen.
            settingAccessor?.Set(finalValue);
            dontShowAgainAccessor?.Set(dontShowAgain);
            return finalValue;
        }
        
        
        /// <summary>
        /// Example: if the setting holds ConfirmValue, Yes becomes the default; if it holds
        /// DenyValue, No; if it matches neither, Cancel when the Cancel flag is set, otherwise
        /// None, which leaves no button marked as default in GeneralDialogViewModel.
        /// </summary>
        private static MessageBoxResult? GetDefaultResult<T>(ConfirmationDialogArgs<T> confirmationArgs,
            Accessor<T> settingAccessor) where T : struct
        {
            var comparer = EqualityComparer<T>.Default;
            var x = settingAccessor.Get();
            if (comparer.Equals(x,confirmationArgs.ConfirmValue))
                return MessageBoxResult.Yes;
            if (comparer.Equals(x,confirmationArgs.DenyValue))
                return MessageBoxResult.No;
            return confirmationArgs.CancelOptions.HasFlag(DialogCancelOptions.Cancel) 
                ? MessageBoxResult.Cancel 
                : MessageBoxResult.None;
        }

        
        private async Task<(MessageBoxResult MessageBoxResult, bool Result)> ShowMessageBoxAsync(DialogTexts texts,
            MessageBoxButton buttons,
            MessageBoxResult? defaultResult 
            , DialogArgs dialogArgs
            )
        {
            var iconTemplate = GetIconTemplateFromArgs(dialogArgs);
            // The checkbox appears only when the args carry a non-null DontShowAgainAccessor, the
            // same accessor the callers later write back to.
            var displayDontShowAgain = dialogArgs is ISuppressibleDialogArgs { DontShowAgainAccessor: not null };
            // The Close flag makes the view model show a Close button in place of Cancel.
            var displayCloseButton = dialogArgs is ICancellableDialogArgs cancellableArgs
                && cancellableArgs.CancelOptions.HasFlag(DialogCancelOptions.Close); 
            var viewModel = new GeneralDialogViewModel(
                texts,
                buttons,
                defaultResult,
                iconTemplate,
                displayDontShowAgain,
                displayCloseButton
                );
            // The delegate turns the view model into view content; the awaited result pairs the
            // pressed button with a bool, which callers read as the don't-show-again choice.
            var content = _dialogFactory(viewModel);
            var dialogResult = await _presenter
                .ShowCustomMessageBoxWithResultAsync<bool>(content);
            return (dialogResult.MessageBoxResult, dialogResult.Result);
        }
        
        private DataTemplate? GetIconTemplateFromArgs(DialogArgs args)
        {                                                               
            // A custom icon key on the args takes priority; otherwise the configuration maps the
            // dialog type to a key, using Neutral when args is null.
            string? iconKey = (args as ICustomIconDialogArgs)?.CustomIconKey ?? _config.GetIconKey(args?.Type ?? DialogType.Neutral);
            // No key, or a resource that is not a DataTemplate, yields null, meaning no icon is
            // shown.
            if (iconKey == null)                                             
                return null;                                                
            return _resourceProvider.FindResource(iconKey) as DataTemplate;
        }
        
        public delegate object CreateDialogDelegate(object dataContext);
    }
}
