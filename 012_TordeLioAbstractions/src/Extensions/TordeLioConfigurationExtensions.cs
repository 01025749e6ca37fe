/*
 * Maps a dialog type to the matching icon resource key in a TordeLioConfiguration, so icon lookup
 * stays in one place.
 */
using TordeLio.Abstractions.Model;
using TordeLio.Abstractions.Model.Enums;

namespace TordeLio.Abstractions.Extensions
{
	public static class TordeLioConfigurationExtensions
	{
		#region Methods

		public static string GetIconKey(this TordeLioConfiguration config, DialogType? type)
		{
			// A null type becomes the enum's zero value before the switch; any value outside the
			// five cases returns null.
			switch (type.GetValueOrDefault())
			{
				case DialogType.Neutral:
					return config.NeutralIconKey;
				case DialogType.Info:
					return config.InfoIconKey;
				case DialogType.Warning:
					return config.WarningIconKey;
				case DialogType.Error:
					return config.ErrorIconKey;
				case DialogType.Confirmation:
					return config.ConfirmationIconKey;
				default:
					return null;
			}
		}
#endregion
	}
}
