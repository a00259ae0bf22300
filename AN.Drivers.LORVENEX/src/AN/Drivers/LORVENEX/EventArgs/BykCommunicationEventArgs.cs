/*
 * Event data carrying a communication event mask, a string identifier and an integer parameter,
 * fixed at construction because every setter is private.
 */
using System;

namespace AN.Drivers.LORVENEX.EventArgs
{
    public class BykCommunicationEventArgs: System.EventArgs
    {
        public BykCommunicationEventArgs(BykCommunicationEventMask eventMask, string identifier, int param)
        {
            EventMask = eventMask;
            Identifier = identifier;
            Param = param;
        }

        public BykCommunicationEventMask EventMask { get; private set; }
        public string Identifier { get; private set; }
        public int Param { get; private set; }
    }
}
