/*
 * Creates a worklist item from a name and two labels. It checks the reply for a device error code
 * first, and only then parses it as the new item's data.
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
    internal class WorklistCreateItemCommand : SingleCommand<WorklistGetItemResultCommandData>
    {
        readonly string _name;
        readonly string _label1;
        readonly string _label2;
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to create a worklist item";

        public override DriverCommand DriverCommand => DriverCommand.WorklistCreateItem;

        /// <summary>
        /// Passes 2 as the trial count; the strings are copied into the request as given.
        /// </summary>
        public WorklistCreateItemCommand(IVariableConnection connection, string name, string label1, string label2) : base(connection, 2)
        {
            _name = name;
            _label1 = label1;
            _label2 = label2;
       }

        protected override BaseCommandData GetCommandData()
        {
            return new WorklistCreateItemCommandData()
            {
                Name = _name,
                Label1 = _label1,
                Label2 = _label2
            };
        }

        /// <summary>
        /// Only the first reply line is checked for an error. Any code other than NO_ERROR is
        /// logged and throws DeviceErrorException, so no result is stored in that case.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            var err = JsonConvert.DeserializeObject<ErrorCommandData>(jsonResponse[0]);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                Trace.TraceError($"Create worklist item encountered an error: {err.Code} - {err.Message}");
                throw new DeviceErrorException(err);
            }
            // This parse throws ArgumentException on a multi-line reply. Result is stored even
            // when Id is negative, but only Id >= 0 counts as success.
            var res = BaseCommandData.DeserializeOneLine<WorklistGetItemResultCommandData>(jsonResponse);
            Result = res;
            return res.Id >= 0;
        }
    }
}
