/*
 * Message with no payload; its type alone asks for the buy screen.
 */
namespace EasyLineArt.Model.Messages;

public sealed class ShowBuyScreen;
