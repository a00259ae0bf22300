/*
 * Event arguments carrying one value of any type, fixed at construction and exposed read-only.
 */
using System;

namespace AN.InstrumentManager.Common.EventArgs
{
    public class GenericEventArgs<T> : System.EventArgs
    {
        public T EventData { get; }

        public GenericEventArgs(T eventData)
        {
            EventData = eventData;
        }
    }
}
