/*
 * Adds implied summary flags to an OnlineStatus set. A service fault also sets ServerError, and an
 * unavailable network also sets ServerUnavailable. All other flags are kept.
 */
namespace AlbeLix.Interfaces;

public static class OnlineStatusExtensions
{
    public static OnlineStatus Sanitize(this OnlineStatus status)
    {
        if (status.HasFlag(OnlineStatus.ServiceUnavailable) ||
            status.HasFlag(OnlineStatus.ServiceError))
        {
            status |= OnlineStatus.ServerError;
        }

        if (status.HasFlag(OnlineStatus.NetworkUnavailable))
        {
            status |= OnlineStatus.ServerUnavailable;
        }

        return status;
    }
}
