/*
 * Holds a single process-wide connected flag and notifies subscribers only when it actually
 * changes. SocketStatusChanged uses compare-and-swap loops for subscribing and unsubscribing, so
 * concurrent calls do not lose handlers. SetStatus updates the flag, logs it, and calls the
 * handlers with the new value and refreshSession. GetStatus just reads the flag.
 */
using SeldaTra;
using System;
using System.Collections.Generic;

namespace DorteVan
{
    public static class SocketEngineStatus
    {
        // Socket Connected
        static bool SocketConnected = false;

        // SocketStatus delegate
        public delegate void SocketStatusEventHandler(bool status, bool refreshSession = false);

        // SocketStatus instance object
        private static SocketStatusEventHandler _SocketStatusEventHandler;

        /// <summary>
        /// Custom add and remove accessors stand in for the default ones. Both work on
        /// _SocketStatusEventHandler without a lock.
        /// </summary>
        public static event SocketStatusEventHandler SocketStatusChanged
        {
            add
            {
                SocketStatusEventHandler handler = _SocketStatusEventHandler;
                SocketStatusEventHandler swap;

                // Each attempt builds the combined delegate from a snapshot. CompareExchange
                // stores it only if the field still holds that snapshot; otherwise the loop
                // retries with the value it found.
                do
                {
                    swap = handler;
                    SocketStatusEventHandler combine = (SocketStatusEventHandler)Delegate.Combine(swap, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _SocketStatusEventHandler, combine, swap);
                }
                while ((object)handler != (object)swap);
            }
            remove
            {
                SocketStatusEventHandler handler = _SocketStatusEventHandler;
                SocketStatusEventHandler swap;

                // Works the same way as add. Delegate.Remove of a handler that is not subscribed
                // returns the list unchanged.
                do
                {
                    swap = handler;
                    SocketStatusEventHandler remove = (SocketStatusEventHandler)Delegate.Remove(swap, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _SocketStatusEventHandler, remove, swap);
                }
                while ((object)handler != (object)swap);
            }
        }

        /// <summary>
        /// Set Socket Status in event SocketStatusChanged
        /// </summary>
        public static void SetStatus(bool status, bool refreshSession = false)
        {
            // Calls that repeat the current status do nothing, including ignoring refreshSession.
            // The flag starts out false, so a first SetStatus(false) fires no event, and
            // SetStatus(true, true) while already true does not fire either.
            if (SocketConnected != status)
            {
                SocketConnected = status;
                Helper.WriteToLogFile("********  SocketEngineStatus === " + SocketConnected, LoggingLevel.Debug);

                // Fire the event to Subscribers
                if (_SocketStatusEventHandler != null)
                    _SocketStatusEventHandler(SocketConnected, refreshSession);
            }
        }

        /// <summary>
        /// Gets the Socket Status
        /// </summary>
        public static bool GetStatus()
        {
            // Returns the last value stored by SetStatus, or false if the status has never
            // changed.
            return SocketConnected;
        }
    }
}
