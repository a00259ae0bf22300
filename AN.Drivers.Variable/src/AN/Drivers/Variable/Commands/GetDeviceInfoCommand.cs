/*
 * Asks the instrument for its device information by sending a "dev_info" command through the
 * SingleCommand base. The reply is parsed into GetDeviceInfoCommandData.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class GetDeviceInfoCommand : SingleCommand<GetDeviceInfoCommandData>
    {
        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public GetDeviceInfoCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        public override string CommandDescription
        {
            get { return "This command sends the command request fetch the device info"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.GetStatus; }
        }

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData("dev_info");
        }

        /// <summary>
        /// Uses the data type's own deserializer instead of DeserializeOneLine. Success is reported
        /// without checking the parsed values.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            Result = GetDeviceInfoCommandData.DeserializeFromJson(jsonResponse);
            return true;
        }
    }
}
