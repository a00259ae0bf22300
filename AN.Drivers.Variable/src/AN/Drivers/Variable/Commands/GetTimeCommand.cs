/*
 * Reads the instrument clock. GetCommandData supplies a bare "time" request, and SetResult turns
 * the reply into a GetTimeCommandData. SetTimeCommand reuses that response type to check a clock
 * change.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    /// <summary>
    /// Reads the instrument clock with the "time" request.
    /// </summary>
    internal class GetTimeCommand : SingleCommand<GetTimeCommandData>
    {
        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public GetTimeCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        public override string CommandDescription
        {
            get { return "This command sends the command request fetch the time on the device"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.GetTime; }
        }

        protected override BaseCommandData GetCommandData()
        {
            // The request carries only the command name, with no parameters, so it leaves the
            // clock unchanged.
            return new BaseCommandData("time");
        }

        protected override bool SetResult(string[] jsonResponse)
        {
            // Success is always reported once the response deserializes.
            Result = BaseCommandData.DeserializeOneLine<GetTimeCommandData>(jsonResponse);
            // A reply that does not deserialize cannot reach this line, so true here means a time
            // value was read.
            return true;
        }
    }
}
