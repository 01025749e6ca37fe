using System;
using System.Linq.Expressions;
using System.Windows;
using AlbeLix.Helpers;
using TordeLio.Abstractions.Interfaces;
using TordeLio.Abstractions.Model;
using TordeLio.Abstractions.Model.Enums;
using TordeLio.Abstractions.Services;

namespace TordeLio.Abstractions.Extensions
{
	#region DialogResult Helper Types
	/// <summary>
	/// Represents the result of a dialog that contains a user-provided result
	/// along with the <see cref="MessageBoxResult"/>.
	/// </summary>
	/// <typeparam name="T">The type of the user-provided result.</typeparam>
	public readonly struct DialogResult<T>
	{
		/// <summary>
		/// The result provided by the user through the dialog.
		/// </summary>
		public T Result { get; }

		/// <summary>
		/// The <see cref="MessageBoxResult"/> describing how the dialog was closed.
		/// </summary>
		public MessageBoxResult MessageBoxResult { get; }

		/// <summary>
		/// Bundles the value read from the content with the way the dialog was closed; the result
		/// is read even when the dialog was cancelled.
		/// </summary>
		public DialogResult(T result, MessageBoxResult messageBoxResult)
		{
			Result = result;
			MessageBoxResult = messageBoxResult;
		}
	}
	#endregion

	/// <summary>
	/// Extension members for the <see cref="IDialogService"/>.
	/// </summary>
	public static class DialogBuilderExtensions
	{
		#region Methods

		/// <summary>
		/// Builds an alert dialog with the specified <see cref="DialogType"/>. An alert dialog displays informational,
		/// warning, or error messages to the user and returns a boolean indicating whether an "OK" result was produced.
		/// </summary>
		/// <param name="dialogService">The <see cref="IDialogService"/> instance to use for building the alert dialog.</param>
		/// <param name="type">The <see cref="DialogType"/> of the alert dialog. Defaults to <see cref="DialogType.Neutral"/>.</param>
		/// <returns>An alert dialog builder stage.</returns>
		public static IAlertDialogBuilderTextSourceStage BuildAlert(this IDialogService dialogService, DialogType type = DialogType.Neutral)
		{
			// Alert dialogs always use bool as the builder's setting type.
			return DialogBuilder<bool>.CreateAlert(dialogService, type);
		}

		/// <summary>
		/// Builds a confirmation dialog which returns a boolean indicating whether a "Yes" result was produced.
		/// A confirmation dialog allows the user to confirm or deny an action by selecting "Yes" or "No." The result is
		/// a boolean value but may include values that represent settings as well.
		/// </summary>
		/// <param name="dialogService">The <see cref="IDialogService"/> instance to use for building the confirmation dialog.</param>
		/// <param name="type">The <see cref="DialogType"/> of the confirmation dialog. Defaults to <see cref="DialogType.Confirmation"/>.</param>
		/// <returns>A confirmation dialog builder stage for a boolean result.</returns>
		public static IConfirmationDialogBuilderTextSourceStage<bool> BuildConfirmation(this IDialogService dialogService,
			DialogType type = DialogType.Confirmation)
		{
			return DialogBuilder<bool>.CreateConfirmation(dialogService, type);
		}

		/// <summary>
		/// Builds a confirmation dialog for a custom value settings type which returns a system struct
		/// that indicates whether a "Yes" result was produced.
		/// </summary>
		/// <param name="dialogService">The <see cref="IDialogService"/> instance to use for building the confirmation dialog.</param>
		/// <param name="type">The <see cref="DialogType"/> of the confirmation dialog.
		/// Defaults to <see cref="DialogType.Confirmation"/>.</param>
		/// <typeparam name="TSetting">The type of the setting value. Must be a system struct.</typeparam>
		/// <returns>A confirmation dialog builder stage for the specified setting type.</returns>
		public static IConfirmationDialogBuilderTextSourceStage<TSetting> BuildConfirmation<TSetting>(this IDialogService dialogService,
			DialogType type = DialogType.Confirmation) where TSetting : struct
		{
			// Uses the generic factory so that TSetting, not bool, becomes the builder's result
			// type.
			return DialogBuilder<TSetting>.CreateConfirmation<TSetting>(dialogService, type);
		}

		/// <summary>
		/// Sets the "Don't show again" option with a nullable boolean property represented by an expression. The result type remains unchanged.
		/// The terminal methods of the builder (e.g. "ShowAsync()") will then use the specified value to determine whether the dialog should be displayed.
		/// If the associated value is not <c>null</c>, the builder will use it as the result of the ShowAsync method, effectively abandoning the custom result type.
		/// </summary>
		/// <param name="stage">The builder stage to extend.</param>
		/// <param name="dontShowAgainExpression">Expression referencing a nullable boolean property which determines whether the dialog should be shown again.
		/// Use a valid expression like <c>() => this.MySettings.ShowDialog</c>, an arbitrary object property chain that evaluates to a boolean value, or any individual <see cref="Accessor{T}"/> instance.
		/// A null value indicates that the value is not yet know and the dialog will be shown. After all, a boolean will be returned (true when the dialog was shown).
		/// If the property evaluates to <c>false</c>, the dialog will not be shown and the result of the "ShowAsync()" method will be the set value (true when "Yes" should be the returned).</param>
		/// <param name="caption">Optional caption text to display near the checkbox. If no caption is given, the checkbox will have a default text for the caption.</param>
		/// <param name="toolTip">Optional tooltip text to display near the checkbox. If no tooltip is given, the checkbox will have no tooltip.</param>
		/// <typeparam name="TNextStage">The type of the next builder stage.</typeparam>
		/// <typeparam name="TSetting">A custom dons value settings type. May be <see cref="System.Boolean"/> for simple yes/no dialogs.</typeparam>
		/// <returns>The next builder stage with the "Don't show again" option set.</returns>
		public static TNextStage WithDontShowAgainOption<TNextStage, TSetting>(this IDialogBuilderOptionStage<TNextStage, TSetting> stage,
			Expression<Func<bool>> dontShowAgainExpression, string caption = null, string toolTip = null)
			where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
			where TSetting : struct
		{
			// Turns the property expression into a get/set accessor and passes it to the accessor
			// overload on the stage.
			return stage.WithDontShowAgainOption<TNextStage, TSetting>(Accessor<bool>.FromExpression(dontShowAgainExpression), caption, toolTip);
		}

		/// <summary>
		/// Sets the "Don't show again" option with a nullable boolean property represented by an expression and a resource-based caption and tooltip.
		/// The result type remains unchanged. The terminal methods of the builder (e.g. "ShowAsync()") will then use the specified value to determine
		/// whether the dialog should be displayed. If the associated value is not <c>null</c>, the builder will use it as the result of the ShowAsync
		/// method, effectively abandoning the custom result type.
		/// </summary>
		/// <param name="stage">The builder stage to extend.</param>
		/// <param name="dontShowAgainExpression">Expression referencing a nullable boolean property which determines whether the dialog should be shown again.
		/// Use a valid expression like <c>() => this.MySettings.ShowDialog</c>, an arbitrary object property chain that evaluates to a boolean value, or any individual <see cref="Accessor{T}"/> instance.
		/// A null value indicates that the value is not yet know and the dialog will be shown. After all, a boolean will be returned (true when the dialog was shown).
		/// If the property evaluates to <c>false</c>, the dialog will not be shown and the result of the "ShowAsync()" method will be the set value (true when "Yes" should be the returned).</param>
		/// <param name="captionResKey"></param>
		/// <param name="toolTipResKey"></param>
		/// <param name="args"></param>
		/// <typeparam name="TNextStage">The type of the next builder stage.</typeparam>
		/// <typeparam name="TSetting">A custom dons value settings type. May be <see cref="System.Boolean"/> for simple yes/no dialogs.</typeparam>
		/// <returns>The next builder stage with the "Don't show again" option set.</returns>
		public static TNextStage WithDontShowAgainOptionFromResources<TNextStage, TSetting>(this IDialogBuilderOptionStage<TNextStage, TSetting> stage,
			Expression<Func<bool>> dontShowAgainExpression, string captionResKey = null, string toolTipResKey = null, params object[] args)
			where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
			where TSetting : struct
		{
			// The args array is passed on unchanged, presumably to format the resource texts; null
			// keys are passed on as null.
			return stage.WithDontShowAgainOptionFromResources<TNextStage, TSetting>(Accessor<bool>.FromExpression(dontShowAgainExpression),
				captionResKey, toolTipResKey, args);
		}

		/// <summary>
		/// Enables the "Don't show again" dialog option and specifies an answer value which triggers the callback to reset
		/// that suppression value (applying the dialog again on next show).
		/// </summary>
		/// <param name="stage">The builder stage to extend.</param>
		/// <param name="dontShowAgainExpression">Expression referencing a nullable boolean property which determines whether the dialog should be shown again.
		/// Use a valid expression like <c>() => this.MySettings.ShowDialog</c>, an arbitrary object property chain that evaluates to a boolean value, or any individual <see cref="Accessor{T}"/> instance.
		/// A null value indicates that the value is not yet know and the dialog will be shown. After all, a boolean will be returned (true when the dialog was shown).
		/// If the property evaluates to <c>false</c>, the dialog will not be shown and the result of the "ShowAsync()" method will be the set value (true when "Yes" should be the returned).</param>
		/// <param name="answerValue"></param>
		/// <param name="caption">Optional caption text to display near the checkbox. If no caption is given, the checkbox will have a default text for the caption.</param>
		/// <param name="toolTip">Optional tooltip text to display near the checkbox. If no tooltip is given, the checkbox will have no tooltip.</param>
		/// <typeparam name="TNextStage">The type of the next builder stage.</typeparam>
		/// <typeparam name="TSetting">A custom dons value settings type. May be <see cref="System.Boolean"/> for simple yes/no dialogs.</typeparam>
		/// <returns>The next builder stage with the resettable "Don't show again" option set.</returns>
		public static TNextStage WithDontShowAgainUnlessAnswerOption<TNextStage, TSetting>(this IDialogBuilderOptionStage<TNextStage, TSetting> stage,
			System.Linq.Expressions.Expression<Func<bool>> dontShowAgainExpression, TSetting answerValue, string caption = null,
			string toolTip = null)
			where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
			where TSetting : struct
		{
			// The dialog is suppressed only while the answer is not answerValue; giving that
			// answer clears suppression for the next show.
			return stage.WithDontShowAgainUnlessAnswerOption<TNextStage, TSetting>(Accessor<bool>.FromExpression(dontShowAgainExpression),
				answerValue, caption, toolTip);
		}

		/// <summary>
		/// Enables the "Don't show again" dialog option and specifies an answer value which triggers the callback to reset
		/// that suppression value (applying the dialog again on next show), while using resource keys for the caption and tooltip.
		/// </summary>
		/// <param name="stage">The builder stage to extend.</param>
		/// <param name="dontShowAgainExpression">Expression referencing a nullable boolean property which determines whether the dialog should be shown again.
		/// Use a valid expression like <c>() => this.MySettings.ShowDialog</c>, an arbitrary object property chain that evaluates to a boolean value, or any individual <see cref="Accessor{T}"/> instance.
		/// A null value indicates that the value is not yet know and the dialog will be shown. After all, a boolean will be returned (true when the dialog was shown).
		/// If the property evaluates to <c>false</c>, the dialog will not be shown and the result of the "ShowAsync()" method will be the set value (true when "Yes" should be the returned).</param>
		/// <param name="answerValue"></param>
		/// <param name="captionResKey"></param>
		/// <param name="toolTipResKey"></param>
		/// <param name="args"></param>
		/// <typeparam name="TNextStage">The type of the next builder stage.</typeparam>
		/// <typeparam name="TSetting">A custom dons value settings type. May be <see cref="System.Boolean"/> for simple yes/no dialogs.</typeparam>
		/// <returns>The next builder stage with the resettable "Don't show again" option set.</returns>
		public static TNextStage WithDontShowAgainUnlessAnswerOptionFromResources<TNextStage, TSetting>(
			this IDialogBuilderOptionStage<TNextStage, TSetting> stage, System.Linq.Expressions.Expression<Func<bool>> dontShowAgainExpression,
			TSetting answerValue, string captionResKey = null, string toolTipResKey = null, params object[] args)
			where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
			where TSetting : struct
		{
			// Same as the overload above, but the caption and tooltip come from resource keys with
			// formatting arguments.
			return stage.WithDontShowAgainUnlessAnswerOptionFromResources<TNextStage, TSetting>(Accessor<bool>.FromExpression(dontShowAgainExpression),
				answerValue, captionResKey, toolTipResKey, args);
		}

		/// <summary>
		/// Connects the confirmation dialog to an underlying value that shall be referenced by the checkbox.
		/// </summary>
		/// <typeparam name="TSetting"></typeparam>
		/// <param name="stage"></param>
		/// <param name="settingExpression"></param>
		/// <param name="confirmValue"></param>
		/// <param name="denyValue"></param>
		/// <returns></returns>
		public static IConfirmationDialogBuilderOptionStage<TSetting> WithReferenceSetting<TSetting>(
			this IConfirmationDialogBuilderOptionStage<TSetting> stage, Expression<Func<TSetting>> settingExpression,
			TSetting? confirmValue = null, TSetting? denyValue = null) where TSetting : struct
		{
			// Null confirm or deny values are passed through so the stage can keep its current
			// values.
			return stage.WithReferenceSetting<TSetting>(Accessor<TSetting>.FromExpression(settingExpression), confirmValue, denyValue);
		}
		#endregion
	}
}
