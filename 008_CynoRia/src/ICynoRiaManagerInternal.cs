/*
 * Non-public interface exposing one method that sets the connection state.
 */
using CynoRia.Enums;

namespace CynoRia;

interface ICynoRiaManagerInternal
{
    void SetConnectionState(ConnectionState connectionState);
}
