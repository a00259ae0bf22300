/*
 * Reads the device type with a bare request and parses the single reply line into
 * DeviceTypeCommandData, the same type SetDeviceTypeCommand sends and reads back.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands
{
    internal class GetDeviceTypeCommand : SingleCommand<DeviceTypeCommandData>
    {
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "This command requests the device type";

        public override DriverCommand DriverCommand => DriverCommand.GetDeviceType;

        public GetDeviceTypeCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData(InstrumentCommandWord.DeviceType);
        }

        protected override bool SetResult(string[] jsonResponse)
        {
            Result = BaseCommandData.DeserializeOneLine<DeviceTypeCommandData>(jsonResponse);
            // Success only means the reply carries the device-type word; the type itself is not
            // checked here.
            return Result.Cmd == InstrumentCommandWord.DeviceType;
        }
    }
}
