/*
 * Renames one worklist item on the instrument. GetCommandData packs the id and the new name into
 * the request. SetResult reads the single reply line first as an error record and then as the
 * updated item, and it reports success only when both fields match the request.
 */
using System.Diagnostics;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions.DeviceErrors;
using AN.Drivers.Variable.Info;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands
{
    internal class WorklistUpdateItemNameCommand : SingleCommand<WorklistGetItemResultCommandData>
    {
        private readonly int _id;
        private readonly string _newName;

        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to clear the worklist";

        public override DriverCommand DriverCommand => DriverCommand.WorklistUpdateItemName;

        /// <summary>
        /// The value 2 is passed to the base as the trial count. The id and name are stored as
        /// given, without checks.
        /// </summary>
        public WorklistUpdateItemNameCommand(VariableConnection connection, int id, string newName) : base(connection, 2)
        {
            _id = id;
            _newName = newName;
        }

        protected override BaseCommandData GetCommandData()
        {
            return new WorklistUpdateItemNameCommandData
            {
                Id = _id,
                Name = _newName
            };
        }

        /// <summary>
        /// Success needs the reply to carry the same id and exactly the new name.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            // Any code other than NO_ERROR throws a DeviceErrorException instead of returning
            // false.
            var err = BaseCommandData.DeserializeOneLine<ErrorCommandData>(jsonResponse);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                Trace.TraceError($"Update worklist item name encountered an error: {err.Code} - {err.Message}");
                throw new DeviceErrorException(err);
            }
            // Result is set before the comparison, so a mismatched reply is still kept for the
            // caller.
            Result = BaseCommandData.DeserializeOneLine<WorklistGetItemResultCommandData>(jsonResponse);
            // The name is compared ordinally with ==, so a difference in case counts as failure.
            return Result.Id == _id && Result.Name == _newName;
        }
    }
}
