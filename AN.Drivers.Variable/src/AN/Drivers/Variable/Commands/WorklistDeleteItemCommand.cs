/*
 * Deletes one worklist item by id and stores the worklist the instrument returns afterwards. A
 * device error in the reply throws instead of returning false.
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
    internal class WorklistDeleteItemCommand : SingleCommand<WorklistGetCommandData>
    {
        readonly int _id;
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to delete a worklist item";

        public override DriverCommand DriverCommand => DriverCommand.WorklistDeleteItem;

        /// <summary>
        /// Passes 2 as the trial count to the base command.
        /// </summary>
        public WorklistDeleteItemCommand(IVariableConnection connection, int id) : base(connection, 2)
        {
            _id = id;
        }

        protected override BaseCommandData GetCommandData()
        {
            // The id travels in the request's Delete field.
            return new WorklistDeleteItemCommandData
            {
                Delete = _id
            };
        }

        /// <summary>
        /// Only the first reply line is checked for an error; the later single-line parse throws
        /// ArgumentException if more lines arrived.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            var err = JsonConvert.DeserializeObject<ErrorCommandData>(jsonResponse[0]);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                Trace.TraceError($"Delete worklist item encountered an error: {err.Code} - {err.Message}");
                throw new DeviceErrorException(err);
            }
            Result = BaseCommandData.DeserializeOneLine<WorklistGetCommandData>(jsonResponse);
            // Once no error code is present, the result counts as success whatever the returned
            // list holds.
            return true;
        }
    }
}
