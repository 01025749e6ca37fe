using TordeLio.Abstractions.Model.Enums;

namespace TordeLio.Abstractions.Model
{
	/// <summary>
	/// Instances of this class describe a generic dialog with in more detail;
	/// This is the base class for all other dialog styles and describes the minimum
	/// to be known when specifying a dialog.
	/// </summary>
	public class DialogArgs
	{
		#region Properties

		/// <summary>
		/// Gets the <see cref="DialogType">dialog type</see>, describing which kind of dialog is intended to be shown.
		/// </summary>
		public DialogType Type { get; }

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new <see cref="DialogArgs"/> instance by specifying
		/// the desired type of dialog. If not given, the type will default to <see cref="DialogType.Neutral"/>.
		/// This base class serves as a type bundler to make things available for both, alert and confirmation dialogs,
		/// also known as "message boxes".
		/// </summary>
		/// <param name="type"></param>
		public DialogArgs(DialogType type = DialogType.Neutral)
		{
			// The type is the fallback for icon selection when no custom icon key is given.
			Type = type;
		}

		#endregion
	}
}
