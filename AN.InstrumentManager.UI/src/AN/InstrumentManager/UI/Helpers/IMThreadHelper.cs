/*
 * Holds one shared Dispatcher, which is set once and traced on every read and write, and runs
 * actions on a dispatcher's thread: directly when the caller is already on that thread, otherwise
 * queued.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;

namespace AN.InstrumentManager.UI.Helpers
{
    internal static class IMThreadHelper
    {
        private static Dispatcher _dispatcher;

        /// <summary>
        /// Each get and set writes the dispatcher's managed thread ID to Trace, which reads
        /// _dispatcher.Thread, so a dispatcher must be assigned before the first read.
        /// </summary>
        public static Dispatcher MainDispatcher
        {
            get
            {
                Trace.WriteLine(string.Format("Get dispatcher with ID: {0}", _dispatcher.Thread.ManagedThreadId));
                return _dispatcher;
            }
            set
            {
                Trace.WriteLine(string.Format("Setting dispatcher with ID {0}", value.Thread.ManagedThreadId));
                _dispatcher = value;
            }
        }

        public static void ExecuteThreadSafe(Action method, Dispatcher dispatcher)
        {
            // On the dispatcher's own thread the action runs at once and has finished on return.
            // From any other thread BeginInvoke only queues it, so the caller carries on before it
            // runs.
            if (System.Threading.Thread.CurrentThread == dispatcher.Thread)
            {
                method();
            }
            else
            {
                dispatcher.BeginInvoke(method);
            }
        }
    }
}
