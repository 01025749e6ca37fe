/*
 * Message that carries the path of the image the user selected.
 */
namespace EasyLineArt.Model.Messages;

public sealed class ImageSelectedMessage(string imagePath)
{
    public string ImagePath { get; } = imagePath;
}
