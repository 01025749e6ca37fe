/*
 * Message with no payload that asks for the pro badge visibility to be refreshed.
 */
namespace EasyLineArt.Model.Messages;

public sealed class UpdateProBadgeVisibility;
