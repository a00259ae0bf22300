/*
 * Sends "I3", sets Result from the first reply whose first space-separated field is exactly "I3",
 * then finishes.
 */
namespace Mettler.Driver.Internal.Command
{
    internal class GetFirmwareVersionCommand : AbstractCommand
    {
        public string Result { get; private set; }

        public GetFirmwareVersionCommand(IScaleConnection scaleConnection)
            :base(scaleConnection, new[] { "I3 " })
        {
        }

        public override void ExecuteCommand()
        {
            SendCommand("I3");
        }

        protected override void OnCommandResponseReceived(string command)
        {
            string[] split = command.Split(' ');

            // Replies with fewer than four fields are ignored and the command keeps waiting; empty
            // fields from doubled spaces count toward the index.
            if(split.Length < 4 || split[0] != "I3")
            {
                return;
            }
            Result = split[3].Trim('"');

            base.Finish();
        }
    }
}
