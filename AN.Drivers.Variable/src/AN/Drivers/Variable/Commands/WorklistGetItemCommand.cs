/*
 * Requests a single worklist item by id. The reply's error code is checked first, then the reply
 * is parsed as item data, and success depends on the returned Id.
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
    internal class WorklistGetItemCommand : SingleCommand<WorklistGetItemResultCommandData>
    {
        readonly int _id;
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to get a worklist item";

        public override DriverCommand DriverCommand => DriverCommand.WorklistGetItem;

        /// <summary>
        /// Passes 2 as the trial count to the base command.
        /// </summary>
        public WorklistGetItemCommand(IVariableConnection connection, int id) : base(connection, 2)
        {
            _id = id;
        }

        protected override BaseCommandData GetCommandData()
        {
            return new WorklistGetItemSendCommandData
            {
                Id = _id
            };
        }

        /// <summary>
        /// Only the first line is checked for an error here. A non-NO_ERROR code is logged and
        /// thrown as DeviceErrorException before any result is stored.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            var err = JsonConvert.DeserializeObject<ErrorCommandData>(jsonResponse[0]);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                Trace.TraceError($"Get worklist item encountered an error: {err.Code} - {err.Message}");
                throw new DeviceErrorException(err);
            }
            // Throws ArgumentException on a multi-line reply. Result is stored whatever Id holds,
            // but only Id >= 0 is reported as success.
            var res = BaseCommandData.DeserializeOneLine<WorklistGetItemResultCommandData>(jsonResponse);
            Result = res;
            return res.Id >= 0;

        }
    }
}
