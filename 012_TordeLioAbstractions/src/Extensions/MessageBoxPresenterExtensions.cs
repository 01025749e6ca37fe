using System;
using System.Threading.Tasks;
using System.Windows;
using TordeLio.Abstractions.Interfaces;

namespace TordeLio.Abstractions.Extensions
{
	/// <summary>
	/// Extension class encapsulating additional TordeLio methods for the <see cref="IMessageBoxPresenter"/>
	/// that only involve custom content.
	/// </summary>
	public static class MessageBoxPresenterExtensions
	{
		#region Methods

		/// <summary>
		/// Asynchronously displays a modal dialog (message box) with a fully customized content.
		/// The DataContext of the content must implement <see cref="IDialogInputReceiver"/>.
		/// The input is then propagated to the custom content.
		/// </summary>
		/// <param name="presenter">The <see cref="IMessageBoxPresenter"/> instance.</param>
		/// <param name="customContent">The custom content that will be wrapped and presented as a modal dialog.</param>
		/// <param name="input">The input value to be passed to the custom content. This value is propagated via the implemented <see cref="IDialogInputReceiver"/> interface.</param>
		/// <typeparam name="TInput">The type of the input value.</typeparam>
		/// <returns>A task that completes when the modal dialog is closed, with a <see cref="MessageBoxResult"/> indicating the button clicked.</returns>
		public static Task<MessageBoxResult> ShowCustomMessageBoxWithInputAsync<TInput>(this IMessageBoxPresenter presenter,
			object customContent, TInput input)
		{
			// Checks the content itself first, then the DataContext of a FrameworkElement; any
			// other content that lacks the interface throws.
			var dialogInputReceiver = customContent as IDialogInputReceiver<TInput>
			           ?? (customContent as FrameworkElement)?.DataContext as IDialogInputReceiver<TInput>
			           ?? throw new ArgumentException($"{nameof(customContent)} or its DataContext must implement {nameof(IDialogInputReceiver<TInput>)}<{typeof(TInput)}>.", nameof(customContent));

			// Input is set before the dialog opens so the content can show it from the start.
			dialogInputReceiver.SetInput(input);

			return presenter.ShowCustomMessageBoxAsync(customContent);
		}

		/// <summary>
		/// Asynchronously displays a modal dialog (message box) with a fully customized content.
		/// The DataContext of the content must implement <see cref="IDialogResultProvider"/>.
		/// The result type is determined by the passed TResult type.
		/// </summary>
		/// <param name="presenter">The <see cref="IMessageBoxPresenter"/> instance.</param>
		/// <param name="customContent">The custom content that will be wrapped and presented as a modal dialog. This content must implement <see cref="IDialogResultProvider"/>.</param>
		/// <typeparam name="TResult">The expected type of the result from the dialog.</typeparam>
		/// <returns>A task that completes when the dialog is closed, with a <see cref="DialogResult{TResult}"/> containing the dialog's result and the <see cref="MessageBoxResult"/> indicating the button pressed to close the dialog.</returns>
		public static async Task<DialogResult<TResult>> ShowCustomMessageBoxWithResultAsync<TResult>(
			this IMessageBoxPresenter presenter, object customContent)
		{
			// The provider is resolved before showing, so a missing interface fails without
			// opening a dialog.
			var resultProvider = customContent as IDialogResultProvider<TResult>
			                     ?? (customContent as FrameworkElement)?.DataContext as IDialogResultProvider<TResult>
			                     ?? throw new ArgumentException($"{nameof(customContent)} or its DataContext must implement {nameof(IDialogResultProvider<TResult>)}<{typeof(TResult)}>.", nameof(customContent));

			// The result is read only after the dialog closes, so edits made in the dialog are
			// included.
			var messageBoxResult = await presenter.ShowCustomMessageBoxAsync(customContent);			

			return new DialogResult<TResult>(resultProvider.Result, messageBoxResult);
		}

		/// <summary>
		/// Asynchronously displays a modal dialog (message box) with a fully customized content.
		/// The DataContext of the content must implement <see cref="IDialogInputReceiver"/>.
		/// The input is then propagated to the custom content.
		/// </summary>
		/// <param name="presenter">The <see cref="IMessageBoxPresenter"/> instance.</param>
		/// <param name="customContent">The custom content that will be wrapped and presented as a modal dialog.</param>
		/// <param name="input">The input value to be passed to the custom content. This value is propagated via the implemented <see cref="IDialogInputReceiver"/> interface.</param>
		/// <typeparam name="TInput">The type of the input value.</typeparam>
		/// <typeparam name="TResult">The expected type of the result from the dialog.</typeparam>
		/// <returns>A task that completes when the modal dialog is closed, with a <see cref="DialogResult{TResult}"/> containing the dialog's result and the <see cref="MessageBoxResult"/> indicating the button pressed to close the dialog.</returns>
		public static Task<DialogResult<TResult>> ShowCustomMessageBoxAsync<TInput, TResult>(this IMessageBoxPresenter presenter, object customContent, TInput input)
		{
			// Only the input side is checked here; the result provider is checked in the called
			// method after the input has been set.
			var dialogInputReceiver = customContent as IDialogInputReceiver<TInput>
			                          ?? (customContent as FrameworkElement)?.DataContext as IDialogInputReceiver<TInput>
			                          ?? throw new ArgumentException(
				                          $"{nameof(customContent)} or its DataContext must implement {nameof(IDialogInputReceiver<TInput>)}<{typeof(TInput)}>.",
				                          nameof(customContent));

			dialogInputReceiver.SetInput(input);

			return presenter.ShowCustomMessageBoxWithResultAsync<TResult>(customContent);
		}

		/// <summary>
		/// Asynchronously displays a modal dialog (message box) with a fully customized content.
		/// The DataContext of the content must implement <see cref="IDialogInputReceiver"/>.
		/// The input is then propagated to the custom content. Since TInput and TResult are the same type,
		/// the method yields a dialog with a single value in and a single value out.
		/// </summary>
		/// <param name="presenter">The <see cref="IMessageBoxPresenter"/> instance.</param>
		/// <param name="customContent">The custom content that will be wrapped and presented as a modal dialog.</param>
		/// <param name="input">The input value to be passed to the custom content and the type of the to-be-expected result from the dialog.
		/// This value is propagated via the implemented <see cref="IDialogInputReceiver"/> interface.</param>
		/// <typeparam name="T">The type of the input value and the expected result value of the dialog.</typeparam>
		/// <returns>A task that completes when the dialog is closed, with a <see cref="DialogResult{TResult}"/> containing the dialog's result and the <see cref="MessageBoxResult"/> indicating the button pressed to close the dialog.</returns>
		public static Task<DialogResult<T>> ShowCustomMessageBoxAsync<T>(this IMessageBoxPresenter presenter, object customContent, T input)
		{
			// Uses a single type for both the input and the result.
			return presenter.ShowCustomMessageBoxAsync<T, T>(customContent, input);
		}

		#endregion
	}
}
