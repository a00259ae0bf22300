/*
 * Event arguments that carry one context string, which is set at construction and read-only after
 * that.
 */
using System;

namespace AN.InstrumentManager.Common.Extensions
{
    public class NotifyContextEventArgs : System.EventArgs
    {
        public NotifyContextEventArgs(string context = "")
        {
            Context = context;
        }
        public string Context { get; private set; }
    }
}
