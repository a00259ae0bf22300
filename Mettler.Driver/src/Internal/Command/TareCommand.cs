/*
 * Sends "T" and finishes on the first "T " reply. An "ES" reply throws
 * CommandNotSupportedByDeviceException from OnNext, inside the connection's line dispatch, and
 * leaves the command unfinished.
 */
using Mettler.Driver.Internal.Exceptions;

namespace Mettler.Driver.Internal.Command
{
    internal class TareCommand : AbstractCommand
    {
        public TareCommand(IScaleConnection scaleConnection) 
            : base(scaleConnection, new [] { "ES", "T "})
        {
        }

        public override void ExecuteCommand()
        {
            SendCommand("T");
        }

        protected override void OnCommandResponseReceived(string command)
        {
            if (command == "ES")
            {
                throw new CommandNotSupportedByDeviceException(nameof(TareCommand));
            }
            
            Finish();
        }
    }
}
