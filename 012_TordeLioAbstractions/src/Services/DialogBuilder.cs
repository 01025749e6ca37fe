using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using TordeLio.Abstractions.Interfaces;
using TordeLio.Abstractions.Model;
using TordeLio.Abstractions.Model.Enums;
using CytaLin.Commons.Interfaces;

namespace TordeLio.Abstractions.Services
{
	/// <summary>
	/// Provides a fluent builder for constructing and showing dialogs.
	/// This builder handles both alert dialogs (with a bool? result)
	/// and confirmation dialogs (with a TSetting? result). By default,
	/// it creates alert dialogs returning bool? results. For confirmation dialogs,
	/// specify a custom setting type while builing the confirmation dialog returning TSetting.
	/// </summary>
	/// <typeparam name="TSetting">
	/// The type of the dialog result. When using <see cref="DialogBuilder"/> factory,
	/// this defaults to bool for alert dialogs, where bool represents null (maybe),
	/// true (affirmation), and false (denial). For confirmation dialogs, TSetting
	/// can be set to an enum, int, or other system struct when the result type doesn't
	/// need to be a simple true/false boolean state.
	/// </typeparam>
	internal class DialogBuilder<TSetting> : IAlertDialogBuilderTextSourceStage,
		IConfirmationDialogBuilderTextSourceStage<TSetting>, IAlertDialogBuilderOptionStage,
		IConfirmationDialogBuilderOptionStage<TSetting> where TSetting : struct
	{
		/// <summary>
		/// Fallback storage for the answer when a "don't show again" accessor is given without a
		/// setting accessor.
		/// </summary>
		private TSetting _doIt;

		#region Properties

		internal DialogType Type { get; }
		internal DialogCallMode CallMode { get; }
		internal DialogTextsFactory TextFactory { get; }
		internal IDialogService DialogService { get; }
		internal ICytaLin Log { get; }

		internal DialogTexts Texts { get; set; }
		internal string LogText { get; set; }
		internal string IconResKey { get; set; }

		internal Accessor<TSetting> SettingAccessor { get; set; }
		internal TSetting ConfirmValue { get; set; }
		internal TSetting DenyValue { get; set; }
		internal TSetting? ResetDsaOnAnswerValue { get; set; }

		internal Accessor<bool> DontShowAgainAccessor { get; set; }

		internal DialogCancelOptions CancelOptions { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Creates the builder used to build alert dialogs.
		/// </summary>
		public static IAlertDialogBuilderTextSourceStage
			CreateAlert(IDialogService dialogService, DialogType type = DialogType.Neutral) =>
			new DialogBuilder<bool>(dialogService, type, DialogBuilder<bool>.DialogCallMode.Alert);

		/// <summary>
		/// Creates the builder used to build (generic) confirmation dialogs.
		/// </summary>
		/// <typeparam name="TResult"></typeparam>
		/// <returns></returns>
		public static IConfirmationDialogBuilderTextSourceStage<TResult>
			CreateConfirmation<TResult>(IDialogService dialogService, DialogType type = DialogType.Confirmation) where TResult : struct =>
			new DialogBuilder<TResult>(dialogService, type, DialogBuilder<TResult>.DialogCallMode.Confirmation);

		/// <summary>
		/// Creates the builder used to build (non-generic) confirmation dialogs.
		/// </summary>
		/// <returns></returns>
		public static IConfirmationDialogBuilderTextSourceStage<bool>
			CreateConfirmation(IDialogService dialogService, DialogType type = DialogType.Confirmation) =>
			DialogBuilder<TSetting>.CreateConfirmation<bool>(dialogService, type);


		/// <summary>
		/// The service must also provide the log and the text factory, so it must implement
		/// IDialogBuilderDependencyProvider.
		/// </summary>
		protected DialogBuilder(IDialogService dialogService, DialogType type, DialogCallMode callMode)
		{
			if (!(dialogService is IDialogBuilderDependencyProvider dependencyProvider))
			    throw new ArgumentException(
			        $"The passed {nameof(IDialogService)} instance must implement {nameof(IDialogBuilderDependencyProvider)}",
			        nameof(dialogService));

			DialogService = dialogService;
			Type = type;
			CallMode = callMode;
			Log = dependencyProvider.Log;
			TextFactory = dependencyProvider.TextFactory;

			// For a bool builder the confirm value starts as true instead of default(false), so it
			// differs from the deny value false.
			if (ConfirmValue is bool)
				ConfirmValue = (TSetting)(object)true;
		}

		#endregion

		#region Methods

		// == Terminal methods == //

        /// <summary>
        /// Asynchronously runs the dialog.
        /// </summary>
        /// <returns></returns>
        Task<bool?> IFinalDialogBuilderStage<IAlertDialogBuilderOptionStage, bool>.ShowAsync() => (Task<bool?>)(object)ShowAsync();
		
        public async Task<TSetting?> ShowAsync()
        {
            TSetting? answer;
            switch (CallMode)
            {
                case DialogCallMode.Alert:
                    // Only alert builders are created as DialogBuilder<bool>, so this cast from
                    // bool? matches TSetting?.
                    answer = (TSetting?)(object)await InternalShowAlertAsync();
                    break;
                case DialogCallMode.Confirmation:
                    answer = await InternalShowConfirmationAsync();
                    break;
                default:
                    throw new InvalidOperationException($"Unknown call mode {CallMode}.");
            }

            // The answer given as ResetDsaOnAnswerValue clears the "don't show again" flag, so the
            // dialog shows up anew next time.
            if (answer.HasValue && answer.Equals(ResetDsaOnAnswerValue))
                DontShowAgainAccessor?.Set(false);
            return answer;
        }

        private async Task<bool?> InternalShowAlertAsync()
        {
			AlertDialogArgs args = DontShowAgainAccessor == null
				? new AlertDialogArgs(CancelOptions, IconResKey, Type)
				: new SuppressibleAlertDialogArgs(CancelOptions, DontShowAgainAccessor, IconResKey, Type);

	        return await DialogService.ShowAlertAsync(Texts, args);
        }

        private async Task<TSetting?> InternalShowConfirmationAsync()
        {
	        // The suppressible arguments need a setting accessor whenever a "don't show again"
	        // accessor is set; a private field is used instead.
	        if (DontShowAgainAccessor != null && SettingAccessor == null)
	        {
		        // The fallback is seeded with the confirm value before the accessor is built from
		        // it.
		        _doIt = ConfirmValue;
		        SettingAccessor = Accessor<TSetting>.FromExpression(() => _doIt);
	        }

	        // The plain confirmation arguments are used only when neither accessor is set.
	        ConfirmationDialogArgs<TSetting> args = (DontShowAgainAccessor == null && SettingAccessor == null)
		        ? new ConfirmationDialogArgs<TSetting>(CancelOptions, ConfirmValue, DenyValue, IconResKey, Type)
		        : new SuppressibleConfirmationDialogArgs<TSetting>(CancelOptions, ConfirmValue, DenyValue, DontShowAgainAccessor, SettingAccessor, IconResKey, Type);

	        return await DialogService.ShowConfirmationAsync<TSetting>(Texts, args);
        }

        #endregion

		internal enum DialogCallMode
		{
			Alert,
			Confirmation
		}
    }

	/// <summary>
	/// Provides a fluent builder for constructing and showing alert dialogs
	/// with a result type of <see cref="System.Boolean">bool</see>, where a true
	/// value means "affirmation".
	/// While the <see cref="DialogBuilder{TSetting}"/> used the bool type as alert result,
	/// it remains open for being able to present custom result types as well.
	/// To stick with bool only, this type can be used to restrict the result type.
	/// </summary>
	/// <remarks>
	/// Use this builder class when describing alert dialogs and please bear in mind that
	/// <c>bool?</c> will be the return
	/// type of all dialog executing methods (such as <c>ShowAsync()</c>).
	/// For a custom result type, use the more generic <see cref="DialogBuilder{TSetting}">DialogBuilder</see> class.
	/// </remarks>
	internal sealed class DialogBuilder : DialogBuilder<bool>
	{
		#region Constructors

        /// <summary>
		/// Creates the builder used to build alert dialogs. This is the non-generic <see cref="DialogBuilder"/> class.
		/// </summary>
		public new static IAlertDialogBuilderTextSourceStage CreateAlert(IDialogService dialogService, DialogType type = DialogType.Neutral) 
            => new DialogBuilder(dialogService, type, DialogCallMode.Alert);
		/// <summary>
		/// Creates the builder used to build (non-generic) confirmation dialogs.
		/// </summary>
		/// <returns></returns>
		public new static IConfirmationDialogBuilderTextSourceStage<bool>
			CreateConfirmation(IDialogService dialogService, DialogType type = DialogType.Confirmation) =>
			new DialogBuilder(dialogService, type, DialogCallMode.Confirmation);

        /// <summary>
        /// Private, so instances come only from the factory methods above.
        /// </summary>
        private DialogBuilder(IDialogService dialogService, DialogType type, DialogCallMode callMode) : base(dialogService, type, callMode)
                {
                }

		#endregion
	}
}
