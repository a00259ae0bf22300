/*
 * Handler signature for the driver's command started, failed and finished events.
 */
namespace AN.Drivers.Variable.EventArgs
{
    public delegate void InstrumentConnectionHandler(CommandExecutionEventArgs args);
}
