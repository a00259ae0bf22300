/*
 * Sends "K 2" and finishes on the first reply starting with "ES" or "K ", so a rejection ends the
 * command just as an acknowledgement does.
 */
namespace Mettler.Driver.Internal.Command
{
    internal class DisableButtonCommand : AbstractCommand
    {
        public DisableButtonCommand(IScaleConnection scaleConnection) 
            : base(scaleConnection, new [] { "ES", "K "})
        {
        }

        public override void ExecuteCommand()
        {
            SendCommand("K 2");
        }

        protected override void OnCommandResponseReceived(string command)
        {
            base.Finish();
        }
    }
}
