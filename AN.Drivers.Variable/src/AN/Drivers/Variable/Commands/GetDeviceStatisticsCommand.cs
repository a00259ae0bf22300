/*
 * Reads the device's measurement and calibration counters with a bare statistics request, and
 * parses the single reply line into GetDeviceStatisticsCommandData.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands
{
    internal class GetDeviceStatisticsCommand : SingleCommand<GetDeviceStatisticsCommandData>
    {
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "This command requests the usage statistics of the device";

        public override DriverCommand DriverCommand => DriverCommand.GetDeviceStatistics;

        public GetDeviceStatisticsCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData(InstrumentCommandWord.DeviceStatistics);
        }

        protected override bool SetResult(string[] jsonResponse)
        {
            Result = BaseCommandData.DeserializeOneLine<GetDeviceStatisticsCommandData>(jsonResponse);
            // Only the command word is checked; the counters are taken as reported, and Result
            // stays set even when the word does not match.
            return Result.Cmd == InstrumentCommandWord.DeviceStatistics;
        }
    }
}
