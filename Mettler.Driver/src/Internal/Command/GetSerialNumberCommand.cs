/*
 * Sends "I4", sets Result to the third space-separated field of the first reply whose first field
 * is "I4", with quotes trimmed, then finishes.
 */
namespace Mettler.Driver.Internal.Command
{
    internal class GetSerialNumberCommand : AbstractCommand
    {
        public string Result { get; private set; }

        public GetSerialNumberCommand(IScaleConnection scaleConnection)
            : base(scaleConnection, new[] { "I4 " })
        {
        }

        public override void ExecuteCommand()
        {
            SendCommand("I4");
        }

        protected override void OnCommandResponseReceived(string command)
        {
            string[] split = command.Split(' ');

            if (split.Length < 3 || split[0] != "I4")
            {
                return;
            }
            // Example: the reply I4 A "abc" splits into I4, A and "abc", giving Result abc.
            Result = split[2].Trim('"');
            
            base.Finish();
        }
    }
}
