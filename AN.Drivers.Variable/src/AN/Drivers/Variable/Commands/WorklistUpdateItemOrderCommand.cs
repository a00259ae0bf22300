/*
 * Moves one worklist item to a new order position. The request carries the id and the new order,
 * and the single reply line is parsed first as an error record and then as the returned item. For
 * example, asking for id 4 to move to order 2 and getting back id 4 with order 3 returns false.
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
    internal class WorklistUpdateItemOrderCommand : SingleCommand<WorklistGetItemResultCommandData>
    {
        readonly int _id;
        readonly int _newOrder;
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to clear the worklist";

        public override DriverCommand DriverCommand => DriverCommand.WorklistUpdateItemOrder;

        /// <summary>
        /// The value 2 is passed to the base as the trial count. newOrder is not range-checked
        /// here.
        /// </summary>
        public WorklistUpdateItemOrderCommand(VariableConnection connection, int id, int newOrder) : base(connection, 2)
        {
            _id = id;
            _newOrder = newOrder;
        }

        protected override BaseCommandData GetCommandData()
        {
            return new WorklistUpdateItemOrderCommandData()
            {
                Id = _id,
                Order = _newOrder
            };
        }

        /// <summary>
        /// Success needs the reply to carry the same id and exactly the requested order.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            // An error reply throws before the item is read, so it never shows up as a plain
            // false.
            var err = BaseCommandData.DeserializeOneLine<ErrorCommandData>(jsonResponse);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                Trace.TraceError($"Update worklist item order encountered an error: {err.Code} - {err.Message}");
                throw new DeviceErrorException(err);
            }
            // The same line is read a second time as the item. Result is kept even when the check
            // below fails.
            Result = BaseCommandData.DeserializeOneLine<WorklistGetItemResultCommandData>(jsonResponse);
            return Result.Id == _id && Result.Order == _newOrder;
        }
    }
}
