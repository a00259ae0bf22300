/*
 * Fetches the instrument's whole worklist with a plain "worklist" command. It first reads the
 * reply as an error packet, then reads it again as worklist data.
 */
using System.Diagnostics;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions.DeviceErrors;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class WorklistGetCommand : SingleCommand<WorklistGetCommandData>
    {
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to retrieve the worklist";

        public override DriverCommand DriverCommand => DriverCommand.WorklistRetrieve;

        /// <summary>
        /// Passes 2 as the trial count to the base command.
        /// </summary>
        public WorklistGetCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData("worklist");
        }

        protected override bool SetResult(string[] jsonResponse)
        {
            // Using DeserializeOneLine here means a multi-line reply fails with ArgumentException
            // before the error code is looked at.
            var err = BaseCommandData.DeserializeOneLine<ErrorCommandData>(jsonResponse);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                Trace.TraceError($"Get worklist encountered an error: {err.Code} - {err.Message}");
                throw new DeviceErrorException(err);
            }
            Result = BaseCommandData.DeserializeOneLine<WorklistGetCommandData>(jsonResponse);
            // Returns true whenever no device error was reported, even for an empty worklist.
            return true;
        }
    }
}
