/*
 * Message that starts a run with the given options and, by default, also asks to navigate to the
 * generate view.
 */
using EasyLineArt.Model.ImageProcessing;

namespace EasyLineArt.Model.Messages;

public sealed class StartProcessingMessage(ProcessingOptions options, bool navigateToGenerateView = true)
{
    public ProcessingOptions Options { get; } = options;
    public bool NavigateToGenerateView { get; } = navigateToGenerateView;
}
