/*
 * Asks the instrument to clear its worklist and reads the reply as the resulting worklist. It
 * succeeds only when that list is empty.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class WorklistClearCommand : SingleCommand<bool>
    {
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to clear the worklist";

        public override DriverCommand DriverCommand => DriverCommand.WorklistClear;

        /// <summary>
        /// Passes 2 as the trial count to the base command.
        /// </summary>
        public WorklistClearCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        protected override BaseCommandData GetCommandData()
        {
            return new WorklistClearCommandData();
        }

        /// <summary>
        /// Throws ArgumentException if the reply has more than one line. The returned value equals
        /// Result, so a non-empty list gives false.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            var worklist = BaseCommandData.DeserializeOneLine<WorklistGetCommandData>(jsonResponse);
            Result = worklist.Count == 0;
            return Result;
        }
    }
}
