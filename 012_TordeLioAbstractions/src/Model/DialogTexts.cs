using System.ComponentModel.DataAnnotations;

namespace TordeLio.Abstractions.Model
{
	/// <summary>
	/// Instances of this class describe texts that necessarily need to be shown on a
	/// <see cref="CommonAlertDialog">CommonAlertDialog</see> or
	/// <see cref="CommonConfirmationDialog">CommonConfirmationDialog</see> in more detail
	/// in order to let the dialog present itself with a certain layout.
	/// </summary>
	public class DialogTexts
	{
		#region Properties

		/// <summary>
		/// Gets the actual message to be displayed.
		/// </summary>
		[Required]
		public string Message { get; }
		/// <summary>
		/// Gets the title to be displayed, if any is specified.
		/// </summary>
		public string Title { get; }
		/// <summary>
		/// Gets the caption to be displayed at the Ok button, if any is specified.
		/// </summary>
		public string OkCaption { get; }
		/// <summary>
		/// Gets the caption to be displayed at the Yes button, if any is specified.
		/// </summary>
		public string YesCaption { get; }
		/// <summary>
		/// Gets the caption to be displayed at the No button, if any is specified.
		/// </summary>
		public string NoCaption { get; }
		/// <summary>
		/// Gets the caption to be displayed at the Cancel button, if any is specified.
		/// </summary>
		public string CancelCaption { get; }
		/// <summary>
		/// Gets the caption to be displayed next to the "Don't show again" checkbox, if any is specified.
		/// </summary>
		public string DontShowAgainCaption { get; }
		/// <summary>
		/// Gets the explanation text that describes what "Don't show again" implies.
		/// </summary>
		public string DontShowAgainExplanation { get; }

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new <see cref="DialogTexts"/> instance with the texts as specified.
		/// The <paramref name="message"/> needs to be provided, all other texts are optional.
		/// If not given, missing captions as required by the respective dialog style are being
		/// taken from the defaults provided by the resource file.
		/// </summary>
		/// <param name="message">The message to be displayed.</param>
		/// <param name="title">The title to be displayed, if any is specified.</param>
		/// <param name="okCaption">The caption to be displayed at the Ok button, if any is specified.</param>
        /// <param name="yesCaption">The caption to be displayed at the Yes button, if any is specified.</param>
        /// <param name="noCaption">The caption to be displayed at the No button, if any is specified.</param>
        /// <param name="cancelCaption">The caption to be displayed at the Cancel button, if any is specified.</param>
        /// <param name="dontShowAgainCaption">The caption to be displayed next to the "Don't show again" checkbox,
		/// if any is specified.</param>
		/// <param name="dontShowAgainExplanation">The explanation text that describes what "Don't show again" implies.</param>
		public DialogTexts(string message, string title = null, string okCaption = null, string yesCaption = null,
			string noCaption = null, string cancelCaption = null, string dontShowAgainCaption = null,
			string dontShowAgainExplanation = null)
		{
			// Message is marked Required; a null message fails validation before any dialog is
			// shown.
			Message = message;
			Title = title;
			OkCaption = okCaption;
			// Assignment order differs from parameter order; each value still goes to its own
			// property.
			CancelCaption = cancelCaption;
			YesCaption = yesCaption;
			NoCaption = noCaption;
			// A null caption or explanation leaves the default text to the dialog implementation.
			DontShowAgainCaption = dontShowAgainCaption;
			DontShowAgainExplanation = dontShowAgainExplanation;
		}

		#endregion
	}
}
