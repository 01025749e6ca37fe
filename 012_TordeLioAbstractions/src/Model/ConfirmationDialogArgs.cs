using System;
using AlbeLix.Attributes;
using AlbeLix.Helpers;
using TordeLio.Abstractions.Model.Enums;

namespace TordeLio.Abstractions.Model
{
	/// <summary>
	/// Instances of this class describe <see cref="CommonConfirmationDialog">confirmation dialogs</see> in more detail and allow to customize look and behavior of those.
	/// </summary>
    /// <typeparam name="T"></typeparam>
	public class ConfirmationDialogArgs<T> : DialogArgs, ICancellableDialogArgs, ICustomIconDialogArgs where T : struct
    {
		#region Properties

		/// <summary>
		/// Gets the <see cref="DialogCancelOptions"/> which describe which cancel options are provided by the respective
		/// <see cref="TordeLio.Abstractions.Services.CommonConfirmationDialog">confirmation dialog</see>.
		/// </summary>
		public DialogCancelOptions CancelOptions { get; }

		/// <summary>
		/// Gets the to-be-returned value when the user affirms the dialog (i.e. when the yes button is pressed).
		/// </summary>
		public T ConfirmValue { get; }

		/// <summary>
		/// Gets the to-be-returned value when the user denies the dialog (i.e. when the no button is pressed).
		/// </summary>
		[DifferentFrom(nameof(ConfirmValue))]
		public T DenyValue { get; }

		/// <summary>
		/// Gets an optional icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>.
		/// If specified, this overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.
		/// </summary>
		public string CustomIconKey { get; }

        #endregion

		#region Constructors

		/// <summary>
		/// Constructs a new <see cref="ConfirmationDialogArgs"/> instance.
		/// </summary>
		/// <param name="cancelOptions"></param>
		/// <param name="confirmValue"></param>
		/// <param name="denyValue"></param>
		/// <param name="customIconKey">specifies an optional custom icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this
		/// overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.</param>
		/// <param name="type"></param>
		public ConfirmationDialogArgs(DialogCancelOptions cancelOptions, T confirmValue, T denyValue,
			string customIconKey = null, DialogType type = DialogType.Confirmation) : base(type)
		{
			// DenyValue carries a DifferentFrom attribute, so validation rejects arguments whose
			// confirm and deny values are equal.
			CancelOptions = cancelOptions;
			ConfirmValue = confirmValue;
			DenyValue = denyValue;
			CustomIconKey = customIconKey;
		}

		#endregion
	}

	/// <summary>
	/// Instances of this class describe <see cref="CommonConfirmationDialog">confirmation dialogs</see> in more detail and allow to customize look and behavior of those.
	/// </summary>
	public class ConfirmationDialogArgs : ConfirmationDialogArgs<bool>
	{
		/// <summary>
		/// Fixes the confirm value to true and the deny value to false, so the boolean form always
		/// meets the DifferentFrom rule.
		/// </summary>
		public ConfirmationDialogArgs(DialogCancelOptions cancelOptions = DialogCancelOptions.None, string customIconKey = null,
			DialogType type = DialogType.Confirmation)
			: base(cancelOptions, true, false, customIconKey, type)
		{
		}
	}

	/// <summary>
	/// Derives from <see cref="ConfirmationDialogArgs{T}">ConfirmationDialogArgs</see> and allows also to specify an accessor to an underlying user setting
	/// that controls whether to show the dialog or not ("don't show again").
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class SuppressibleConfirmationDialogArgs<T> : ConfirmationDialogArgs<T>, ISuppressibleDialogArgs, ISettingBasedDialogArgs<T>
		where T : struct
    {
		#region Field Values

		/// <summary>
		/// This property is only needed if the dialog shall include a "Don't show again" checkbox, i.e. when
		/// the user should be enabled to suppress the dialog from appearing again.
		/// </summary>
		/// <remarks>
		/// If this <see cref="DontShowAgainAccessor">accessor</see> is given, the dialog will include a "Don't show again" checkbox,
		/// which, if checked, will set the value of the referenced boolean user setting, through which the dialog can
		/// be suppressed from appearing again. The stored value of that user setting will then be used as return value
		/// for the dialog.
		/// </remarks>
		/// <seealso cref="SettingAccessor">SettingAccessor</seealso>
		public Accessor<bool> DontShowAgainAccessor { get; }

		/// <summary>
		/// If this <see cref="Accessor{T}">accessor</see> is given, then it will be used to store the
		/// dialog's answer.
		/// </summary>
		/// <remarks>
		/// This accessor <b>needs</b> to be given, if a <see cref="DontShowAgainAccessor"/> is provided,
		/// because the answer given in the dialog needs to be stored somewhere to be able to suppress the
		/// dialog when it shouldn't be shown again.
		/// <para>
		/// If an accessor is given, the stored value of the targeted setting will used as the dialog's return value.
		/// </para>
		/// </remarks>
		[RequiredWhenNotNull(nameof(DontShowAgainAccessor))]
		public Accessor<T> SettingAccessor { get; }

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new <see cref="SuppressibleConfirmationDialogArgs{T}"/> instance by specifying
		/// the cancel options, confirm value and deny value.
		/// </summary>
		/// <param name="cancelOptions"></param>
		/// <param name="confirmValue"></param>
		/// <param name="denyValue"></param>
		/// <param name="dontShowAgainAccessor">This parameter is only needed if the dialog shall include a "Don't show again" checkbox.
		/// In this case, an accessor needs to be provided, which will get and set the value of the referenced boolean user
		/// setting, through which the dialog can be suppressed from appearing again.</param>
		/// <param name="settingAccessor">This parameter is only needed when a <see cref="DontShowAgainAccessor"/> was given.
		/// The accessor will be used to store the dialog's answer. The then-stored value is also used as
		/// the dialog's return value.</param>
		/// <param name="customIconKey">specifies an optional custom icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this
		/// overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.</param>
		/// <param name="type"></param>
		public SuppressibleConfirmationDialogArgs(DialogCancelOptions cancelOptions, T confirmValue, T denyValue,
			Accessor<bool> dontShowAgainAccessor = null, Accessor<T> settingAccessor = null,
			string customIconKey = null, DialogType type = DialogType.Confirmation)
			: base(cancelOptions, confirmValue, denyValue, customIconKey, type)
		{
			// When this accessor is set, the RequiredWhenNotNull attribute on SettingAccessor
			// makes validation fail unless a setting accessor is supplied too.
			DontShowAgainAccessor = dontShowAgainAccessor;
			// The stored answer is read back as the dialog result when the dialog is suppressed.
			SettingAccessor = settingAccessor;
		}

		/// <summary>
		/// Constructs a new <see cref="SuppressibleConfirmationDialogArgs{T}"/> instance by specifying
		/// the cancel options, confirm value and deny value.
		/// </summary>
		/// <param name="cancelOptions"></param>
		/// <param name="confirmValue"></param>
		/// <param name="denyValue"></param>
		/// <param name="dontShowAgainExpression">This parameter is only needed if the dialog shall include a "Don't show again" checkbox.
		/// In this case, an expression referring to a boolean user setting needs to be provided, which will get and set the property
		/// referred to. The expression can point to a property chain, e.g. this.MySettings.DontShowThisDialogAgain.
		/// The user setting, through which the dialog can be suppressed from appearing again.</param>
		/// <param name="settingExpression">This parameter is only needed when a <see cref="DontShowAgainAccessor"/> was given.
		/// An expression referring to a user setting needs to be provided, which will get and set the property referred to.
		/// The expression can point to a property chain, e.g. this.MySettings.ReferenceOption.<br/>
		/// The stored value will then also be used as the dialog's return value.</param>
		/// <param name="customIconKey">specifies an optional custom icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this
		/// overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.</param>
		/// <param name="type"></param>
		public SuppressibleConfirmationDialogArgs(DialogCancelOptions cancelOptions, T confirmValue, T denyValue,
			System.Linq.Expressions.Expression<Func<bool>> dontShowAgainExpression,
			System.Linq.Expressions.Expression<Func<T>> settingExpression = null,
			string customIconKey = null, DialogType type = DialogType.Confirmation)
			: this(cancelOptions, confirmValue, denyValue, Accessor<bool>.FromExpression(dontShowAgainExpression),
				Accessor<T>.FromExpression(settingExpression), customIconKey, type)
		{
		}

		#endregion
	}

	/// <summary>
	/// Derives from <see cref="SuppressibleConfirmationDialogArgs"/> and allows also to specify an accessor to an underlying user setting
	/// that controls whether to show the dialog or not ("don't show again").
	/// </summary>
	public class SuppressibleConfirmationDialogArgs : SuppressibleConfirmationDialogArgs<bool>
	{
		/// <summary>
		/// Constructs a new <see cref="SuppressibleConfirmationDialogArgs"/> instance by optionally specifying
		/// the cancel options.
		/// </summary>
		/// <param name="cancelOptions"></param>
		/// <param name="dontShowAgainAccessor">This parameter is only needed if the dialog shall include a "Don't show again" checkbox.
		/// In this case, an accessor needs to be provided, which will get and set the value of the referenced boolean user
		/// setting, through which the dialog can be suppressed from appearing again.</param>
		/// <param name="settingAccessor">This parameter is only needed when a <see cref="SuppressibleConfirmationDialogArgs{T}.DontShowAgainAccessor"/> was given.
		/// The accessor will be used to store the dialog's answer. The then-stored value is also used as
		/// the dialog's return value.</param>
		/// <param name="customIconKey">specifies an optional custom icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this
		/// overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.</param>
		/// <param name="type"></param>
		public SuppressibleConfirmationDialogArgs(DialogCancelOptions cancelOptions,
			Accessor<bool> dontShowAgainAccessor = null, Accessor<bool> settingAccessor = null,
			string customIconKey = null, DialogType type = DialogType.Confirmation)
			: base(cancelOptions, true, false, dontShowAgainAccessor, settingAccessor, customIconKey, type)
		{
		}

		/// <summary>
		/// Constructs a new <see cref="SuppressibleConfirmationDialogArgs"/> instance by optionally specifying
		/// the cancel options.
		/// </summary>
		/// <param name="cancelOptions"></param>
		/// <param name="dontShowAgainExpression">This parameter is only needed if the dialog shall include a "Don't show again" checkbox.
		/// In this case, an expression referring to a boolean user setting needs to be provided, which will get and set the property
		/// referred to. The expression can point to a property chain, e.g. this.MySettings.DontShowThisDialogAgain.
		/// The user setting, through which the dialog can be suppressed from appearing again.</param>
		/// <param name="settingExpression">This parameter is only needed when a <see cref="SuppressibleConfirmationDialogArgs{T}.DontShowAgainAccessor"/> was given.
		/// An expression referring to a user setting needs to be provided, which will get and set the property referred to.
		/// The expression can point to a property chain, e.g. this.MySettings.ReferenceOption.<br/>
		/// The stored value will then also be used as the dialog's return value.</param>
		/// <param name="customIconKey">specifies an optional custom icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this
		/// overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.</param>
		/// <param name="type"></param>
		public SuppressibleConfirmationDialogArgs(DialogCancelOptions cancelOptions,
			System.Linq.Expressions.Expression<Func<bool>> dontShowAgainExpression,
			System.Linq.Expressions.Expression<Func<bool>> settingExpression = null,
			string customIconKey = null, DialogType type = DialogType.Confirmation)
			: base(cancelOptions, true, false, dontShowAgainExpression, settingExpression, customIconKey, type)
		{
		}
	}
}
