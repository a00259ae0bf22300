/*
 * Asks the instrument for its calibration information by sending a "cal" command through the
 * SingleCommand base. The single reply line is parsed into GetCalibrationInfoCommandData.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class GetCalibrationInfoCommand : SingleCommand<GetCalibrationInfoCommandData>
    {
        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public GetCalibrationInfoCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        public override string CommandDescription
        {
            get { return "This command sends the command request fetch the calibration information"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.GetCalibrationStatus; }
        }

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData("cal");
        }

        /// <summary>
        /// Reports success as soon as the reply is parsed; its contents are not checked here.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            Result = BaseCommandData.DeserializeOneLine<GetCalibrationInfoCommandData>(jsonResponse);
            return true;
        }
    }
}
