/*
 * Runs the device self test by sending a bare diagnostics request, and reads the single reply line
 * into GetDiagnosticsCommandData.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands
{
    internal class GetDiagnosticsCommand : SingleCommand<GetDiagnosticsCommandData>
    {
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "This command runs the self test of the device";

        public override DriverCommand DriverCommand => DriverCommand.GetDiagnostics;

        public GetDiagnosticsCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData(InstrumentCommandWord.Diagnostics);
        }

        protected override bool SetResult(string[] jsonResponse)
        {
            Result = BaseCommandData.DeserializeOneLine<GetDiagnosticsCommandData>(jsonResponse);
            // True means only that the reply answers the diagnostics word; whether the self test
            // passed is left as text in Result.Result.
            return Result.Cmd == InstrumentCommandWord.Diagnostics;
        }
    }
}
