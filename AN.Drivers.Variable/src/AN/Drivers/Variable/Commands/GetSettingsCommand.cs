/*
 * Requests the instrument's settings by sending a "settings" command through the SingleCommand
 * base. The single reply line is parsed into SettingsCommandData.
 */
using System.Linq;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class GetSettingsCommand : SingleCommand<SettingsCommandData>
    {
        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public GetSettingsCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        public override string CommandDescription
        {
            get { return "This command requests settings from the device"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.GetSettings; }
        }

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData("settings");
        }

        /// <summary>
        /// Success only means the reply was parsed; the settings values are not checked here.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            Result = BaseCommandData.DeserializeOneLine<SettingsCommandData>(jsonResponse);
            return true;
        }
    }
}
