/*
 * Message that asks for the introduction; ForceShow defaults to false.
 */
namespace EasyLineArt.Model.Messages;

public sealed class ShowIntroductionMessage(bool forceShow = false)
{
    public bool ForceShow { get; } = forceShow;
}
