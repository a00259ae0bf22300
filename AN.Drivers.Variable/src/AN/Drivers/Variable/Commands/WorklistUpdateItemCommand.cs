/*
 * Sends one update request built from the constructor's values and reads the device's reply as the
 * updated item. SetResult first checks the reply for an error, then compares the returned item
 * with what was requested.
 */
using System.Diagnostics;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions.DeviceErrors;

namespace AN.Drivers.Variable.Commands
{
    /// <summary>
    /// Changes name, order and labels of one item; null values stay as they are.
    /// </summary>
    internal class WorklistUpdateItemCommand : SingleCommand<WorklistGetItemResultCommandData>
    {
        private readonly int _id;
        private readonly int? _newOrder;
        private readonly string _newName;
        private readonly string _newLabel1;
        private readonly string _newLabel2;

        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to update a worklist item";

        public override DriverCommand DriverCommand => DriverCommand.WorklistUpdateItem;

        public WorklistUpdateItemCommand(IVariableConnection connection, int id, int? newOrder, string newName, string newLabel1, string newLabel2) : base(connection, 2)
        {
            _id = id;
            _newOrder = newOrder;
            _newName = newName;
            _newLabel1 = newLabel1;
            _newLabel2 = newLabel2;
        }

        protected override BaseCommandData GetCommandData()
        {
            return new WorklistUpdateItemCommandData
            {
                Id = _id,
                Order = _newOrder,
                Name = _newName,
                Label1 = _newLabel1,
                Label2 = _newLabel2
            };
        }

        protected override bool SetResult(string[] jsonResponse)
        {
            var err = BaseCommandData.DeserializeOneLine<ErrorCommandData>(jsonResponse);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                Trace.TraceError($"Update worklist item encountered an error: {err.Code} - {err.Message}");
                // An error reply throws instead of returning false, so callers must handle
                // DeviceErrorException.
                throw new DeviceErrorException(err);
            }
            // The same reply text is parsed twice, once for the error fields and once for the
            // item.
            Result = BaseCommandData.DeserializeOneLine<WorklistGetItemResultCommandData>(jsonResponse);
            // Labels are not compared, and name and order are compared only when they were
            // requested. For example, updating id 7 with name "A" and no order succeeds when the
            // reply has id 7 and name "A", whatever its order.
            return Result.Id == _id
                && (_newName == null || Result.Name == _newName)
                && (_newOrder == null || Result.Order == _newOrder);
        }
    }
}
