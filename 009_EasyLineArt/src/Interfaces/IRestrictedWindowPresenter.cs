/*
 * Contract for showing the restricted-screen and function-limitation windows.
 */
namespace EasyLineArt.Interfaces;

public interface IRestrictedWindowPresenter
{
    void ShowRestrictedScreenWindow(bool force = false);

    void ShowRestrictedFunctionLimitationWindow();
}
