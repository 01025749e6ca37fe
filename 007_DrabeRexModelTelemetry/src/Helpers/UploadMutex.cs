using System.Threading;

namespace DrabeRex.Model.Helpers;

/// <summary>
/// A named mutex so that only one process uploads telemetry at a time.
/// </summary>
public static class UploadMutex
{
    private const string MutexName = "DrabeRex.TelemetryUpload";
    private static Mutex _mutex;

    /// <summary>
    /// Takes the mutex without waiting; true when this caller holds it now.
    /// </summary>
    public static bool Register()
    {
        var mutex = new Mutex(false, MutexName);
        bool taken;
        try
        {
            taken = mutex.WaitOne(0);
        }
        catch (AbandonedMutexException)
        {
            taken = true;
        }

        if (!taken)
        {
            mutex.Dispose();
            return false;
        }

        _mutex = mutex;
        return true;
    }

    public static void Unregister()
    {
        var mutex = Interlocked.Exchange(ref _mutex, null);
        if (mutex == null)
            return;
        mutex.ReleaseMutex();
        mutex.Dispose();
    }
}
