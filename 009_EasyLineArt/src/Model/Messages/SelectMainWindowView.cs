/*
 * Message that asks for a switch to the given sidebar view.
 */
using EasyLineArt.Model.Enums;

namespace EasyLineArt.Model.Messages;

public sealed class SelectMainWindowView(MainWindowView view)
{
    public MainWindowView View { get; } = view;
}
