using System;
using AlbeLix.Helpers;
using TordeLio.Abstractions.Model.Enums;

namespace TordeLio.Abstractions.Model
{
	/// <summary>
	/// Instances of this class describe <see cref="CommonAlertDialog">alert dialogs</see> in more detail and allow to customize look and behavior of those.
	/// </summary>
	public class AlertDialogArgs : DialogArgs, ICancellableDialogArgs, ICustomIconDialogArgs
	{
		#region Properties

		/// <summary>
		/// Gets the <see cref="DialogCancelOptions"/> which describe which cancel options are provided by the respective
		/// <see cref="CommonAlertDialog">alert dialog</see>.
		/// </summary>
		public DialogCancelOptions CancelOptions { get; }
		
		/// <summary>
		/// Gets an optional icon key which is used to resolve an icon resource from the
		/// <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this overrides the more generic <see cref="DialogArgs.Type"/> setting.
		/// </summary>
		public string CustomIconKey { get; }

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new <see cref="AlertDialogArgs"/> instance by optionally specifying the cancel option to be
		/// provided, a custom icon key and the dialog type.
		/// </summary>
		/// <param name="cancelOptions"></param>
		/// <param name="customIconKey">specifies an optional custom icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this
		/// overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.</param>
		/// <param name="type"></param>
		public AlertDialogArgs(DialogCancelOptions cancelOptions = DialogCancelOptions.None,
			string customIconKey = null, DialogType type = DialogType.Neutral)
			: base(type)
		{
			// Stored as given; no combination of cancel options is checked here.
			CancelOptions = cancelOptions;
			// A null key leaves the icon to be chosen from the dialog type.
			CustomIconKey = customIconKey;
		}

		#endregion
	}

    /// <summary>
    /// Derives from <see cref="AlertDialogArgs"/> and allows also to specify an accessor to an underlying user setting
    /// that controls whether to show the dialog or not ("don't show again").
    /// </summary>
    public class SuppressibleAlertDialogArgs : AlertDialogArgs, ISuppressibleDialogArgs
	{
		#region Properties

		/// <summary>
		/// This property is only needed if the dialog shall include a "Don't show again" checkbox, i.e. when
		/// the user should be enabled to suppress the dialog from appearing again.
		/// </summary>
		/// <remarks>
		/// If this <see cref="Accessor{T}">accessor</see> is given, the dialog will include a "Don't show again" checkbox,
		/// which, if checked, will set the value of the referenced boolean user setting, through which the dialog can
		/// be suppressed from appearing again.
		/// </remarks>
		/// <seealso cref="SuppressibleAlertDialogArgs"/>
		public Accessor<bool> DontShowAgainAccessor { get; }

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new <see cref="SuppressibleAlertDialogArgs"/> instance by optionally specifying the cancel option to be
		/// provided and an accessor that treats the value of the "don't show again" checkbox.
		/// </summary>
		/// <param name="cancelOptions"></param>
		/// <param name="dontShowAgainAccessor">This parameter is only needed if the dialog shall include a "Don't show again" checkbox.
		/// In this case, an accessor needs to be provided, which will get and set the value of the referenced boolean user
		/// setting, through which the dialog can be suppressed from appearing again.</param>
		/// <param name="customIconKey">specifies an optional custom icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this
		/// overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.</param>
		/// <param name="type"></param>
		public SuppressibleAlertDialogArgs(DialogCancelOptions cancelOptions = DialogCancelOptions.None,
			Accessor<bool> dontShowAgainAccessor = null, string customIconKey = null, DialogType type = DialogType.Neutral)
			:  base(cancelOptions, customIconKey, type)
		{
			// A null accessor leaves the "don't show again" checkbox out of the dialog.
			DontShowAgainAccessor = dontShowAgainAccessor;
		}

		/// <summary>
		/// Constructs a new <see cref="SuppressibleAlertDialogArgs"/> instance by optionally specifying the cancel option to be
		/// provided and an expression that refers to a target instance and property that treats the "don't show again" checkbox.
		/// </summary>
		/// <param name="cancelOptions"></param>
		/// <param name="dontShowAgainExpression">This parameter is only needed if the dialog shall include a "Don't show again" checkbox.
		/// In this case, an expression referring to a boolean user setting needs to be provided, which will get and set the property
		/// referred to. The expression can point to a property chain, e.g. this.MySettings.DontShowThisDialogAgain.
		/// The user setting, through which the dialog can be suppressed from appearing again.</param>
		/// <param name="customIconKey">specifies an optional custom icon key which is used to resolve an icon resource from the <see cref="TordeLioConfiguration">TordeLioConfiguration</see>. If specified, this
		/// overrides the more generic <see cref="DialogArgs.Type">DialogType</see> setting.</param>
		/// <param name="type"></param>
		public SuppressibleAlertDialogArgs(DialogCancelOptions cancelOptions,
			System.Linq.Expressions.Expression<Func<bool>> dontShowAgainExpression,
			string customIconKey = null, DialogType type = DialogType.Neutral)
			: this(cancelOptions, Accessor<bool>.FromExpression(dontShowAgainExpression), customIconKey, type)
		{
		}

		#endregion
    }
}
