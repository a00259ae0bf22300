/*
 * Declares the callback signature for handlers that receive command-execution event arguments.
 */
using System;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX
{
    public delegate void InstrumentConnectionHandler(EventArgs.CommandExecutionEventArgs args);
}
