/*
 * Keeps one running copy per name. The first caller creates a named auto-reset event and has a
 * thread-pool wait run the given command each time the event is signaled. Later callers find the
 * event and signal it instead, which runs the first copy's command. The parameter sits in one
 * static field, so the latest Register call sets it for every callback.
 */
using System.Threading;
using System.Windows.Input;

namespace AlbeLix.Models
{
    public static class SingleInstance
    {
        static object _commandParameter;

        public static bool Register(string name, ICommand command, object commandParameter)
        {
            _commandParameter = commandParameter;

            EventWaitHandle eventWaitHandle = null;
            string eventName = name;
            bool result = false;
            try
            {
                // OpenExisting throws when no event of this name exists, and then this caller
                // tries to create it; only the caller that creates it is the first copy.
                eventWaitHandle = EventWaitHandle.OpenExisting(eventName);
            }
            catch
            {
                result = true;
            }

            if (result)
                eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out result);

            if (result)
            {
                // A timeout of -1 waits forever, and executeOnlyOnce false re-arms the wait after
                // each signal, so every later launch runs the command again.
                ThreadPool.RegisterWaitForSingleObject(eventWaitHandle, WaitOrTimerCallback, command, -1, false);
                eventWaitHandle.Close();
            }
            else
            {
                // Signaling wakes the first copy's registered wait; this call then returns false.
                eventWaitHandle.Set();
            }

            return result;
        }

        static void WaitOrTimerCallback(object command, bool timedOut)
        {
            if (!(command is ICommand cmd)) return;

            if (cmd.CanExecute(_commandParameter))
                cmd.Execute(_commandParameter);
        }
    }
}
