/*
 * Clears the worklist as a chained command. It yields two fixed payloads keyed 1 and 2, SetResult
 * records whether the reply for each key was exactly "0", and Result is true only when both
 * replies were.
 */
using System.Collections.Generic;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class DeleteWorklistCommand : ChainedCommand<int>, ICommandWithResult<bool>
    {
        private bool _clearWorklist = false;
        private bool _clearMeasurements = false;

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.DeleteWorklist; }
        }

        public override string CommandDescription
        {
            get
            {
                return "This command will delete  all worklist items.";
            }
        }

        public DeleteWorklistCommand(BYKConnection instrument)
            : base(instrument, 50)
        { }

        protected override IEnumerable<CommandObject<int>> GetCommandObjects()
        {
            yield return new CommandObject<int>(1, new byte[] { 0x13, 0x10 });
            yield return new CommandObject<int>(2, new byte[] { 0x15, 0x10 });
        }

        /// <summary>
        /// Keys other than 1 and 2 are ignored. Any reply other than exactly "0", including null,
        /// leaves that flag false.
        /// </summary>
        protected override void SetResult(int key, string commandResult)
        {
            switch (key)
            {
                case 1:
                    _clearWorklist = (commandResult == "0");
                    break;
                case 2:
                    _clearMeasurements = (commandResult == "0");
                    break;
            }
        }

        #region ICommandWithResult<bool> Members

        public bool Result
        {
            // Both flags start false, so Result stays false until a "0" reply has been recorded
            // for each key.
            get { return _clearMeasurements && _clearWorklist; }
        }

        #endregion
    }
}
