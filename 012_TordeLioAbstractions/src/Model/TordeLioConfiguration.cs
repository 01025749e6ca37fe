/*
 * Holds the settings for building dialog resource keys and choosing icons: icon keys per dialog
 * type, suffixes appended to a resource prefix, and default button caption keys. Only the resource
 * prefix is marked required for data-annotations validation.
 */
using System.ComponentModel.DataAnnotations;

namespace TordeLio.Abstractions.Model
{
	public sealed class TordeLioConfiguration
	{
		[Required]
		public string DefaultResourcePrefix { get; set; }
		
		/// <summary>
		/// This key has no default, so it stays null unless set, and GetIconKey then returns null
		/// for neutral dialogs.
		/// </summary>
		public string NeutralIconKey { get; set; }
		public string InfoIconKey { get; set; } = "InfoIcon";
		public string WarningIconKey { get; set; } = "WarningIcon";
		public string ErrorIconKey { get; set; } = "ErrorIcon";
		public string ConfirmationIconKey { get; set; } = "QuestionIcon";
		
		public string DefaultTitleResourceSuffix { get; set; } = ".Title";
		public string DefaultMessageResourceSuffix { get; set; } = ".Message";
		public string DefaultOkCaptionResourceSuffix { get; set; } = ".Ok.Caption";
		public string DefaultYesCaptionResourceSuffix { get; set; } = ".Yes.Caption";
		public string DefaultNoCaptionResourceSuffix { get; set; } = ".No.Caption";
		public string DefaultCancelCaptionResourceSuffix { get; set; } = ".Cancel.Caption";
		public string DefaultDSACaptionResourceSuffix { get; set; } = ".DontShowAgain.Caption";
		public string DefaultDSAToolTipResourceSuffix { get; set; } = ".DontShowAgain.ToolTip";
		
		public string DefaultDSACaptionResKey
		{
			// A key set through the setter wins. The prefix-plus-suffix form is used only after
			// the field is set to null; for example, prefix "App" gives
			// "App.DontShowAgain.Caption".
			get => _defaultDsCaptionResKey ?? DefaultResourcePrefix + DefaultDSACaptionResourceSuffix;
			set => _defaultDsCaptionResKey = value;
		}
		public string DefaultDSAToolTipResKey
		{
			// Same fallback as the caption key, using the tooltip suffix.
			get => _defaultDsaToolTipResKey ?? DefaultResourcePrefix + DefaultDSAToolTipResourceSuffix;
			set => _defaultDsaToolTipResKey = value;
		}
		
		public string DefaultYesCaptionResKey { get; set; } = "AbGui.Yes";
		public string DefaultNoCaptionResKey { get; set; } = "AbGui.No";
		public string DefaultOkCaptionResKey { get; set; } = "AbGui.Ok";
		public string DefaultCancelCaptionResKey { get; set; } = "AbGui.Cancel";
		
        /// <summary>
        /// Both backing fields start non-null, so the getters return these keys until they are
        /// overwritten.
        /// </summary>
        private string _defaultDsCaptionResKey = "TordeLio.DontShowAgain.Caption";
        private string _defaultDsaToolTipResKey = "TordeLio.DontShowAgain.ToolTip";
    }
}
