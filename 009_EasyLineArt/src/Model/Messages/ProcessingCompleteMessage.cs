/*
 * Message that carries the ProcessingResult of a finished run.
 */
using EasyLineArt.Model.ImageProcessing;

namespace EasyLineArt.Model.Messages;

public sealed class ProcessingCompleteMessage(ProcessingResult result)
{
    public ProcessingResult Result { get; } = result;
}
