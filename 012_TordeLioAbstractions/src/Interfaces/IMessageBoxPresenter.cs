using System.Threading.Tasks;
using System.Windows;
using TordeLio.Abstractions.Model;

namespace TordeLio.Abstractions.Interfaces;

/// <summary>
/// An additional (optional) interface, that TordeLioService can use instead of DialogHost
/// to display the message box content within the current Window (useful for App content fading).
/// </summary>
public interface IMessageBoxPresenter
{
    /// <summary>
    /// Shows the specified custom message box content within the current Window.
    /// </summary>
    /// <param name="customContent">The custom UI control to display on top.</param>
    Task<MessageBoxResult> ShowCustomMessageBoxAsync(object customContent);
}
