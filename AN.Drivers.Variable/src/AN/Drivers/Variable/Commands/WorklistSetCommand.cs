/*
 * Replaces the worklist with a list of names and checks the returned worklist against them. The
 * check is by position: the nth name sent must equal the nth returned item's name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions.DeviceErrors;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class WorklistSetCommand : SingleCommand<WorklistGetCommandData>
    {
        readonly IEnumerable<string> _newNames;

        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to retrieve the worklist";

        public override DriverCommand DriverCommand => DriverCommand.WorklistSet;

        /// <summary>
        /// The name sequence is stored as given and read again, both when the request is built and
        /// when the reply is checked.
        /// </summary>
        public WorklistSetCommand(IVariableConnection connection, IEnumerable<string> newNames) : base(connection, 2)
        {
            _newNames = newNames;
        }

        protected override BaseCommandData GetCommandData()
        {
            return new WorklistSetCommandData
            {
                Names = _newNames
            };
        }

        /// <summary>
        /// A device error code throws DeviceErrorException, and a multi-line reply throws
        /// ArgumentException.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            var err = BaseCommandData.DeserializeOneLine<ErrorCommandData>(jsonResponse);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                Trace.TraceError($"Set worklist encountered an error: {err.Code} - {err.Message}");
                throw new DeviceErrorException(err);
            }
            Result = BaseCommandData.DeserializeOneLine<WorklistGetCommandData>(jsonResponse);
            // The counter i is shared by the lambda and advances once per name. For example, for
            // the names ["A","B"], item 0 is compared to "A", then item 1 to "B". All() stops at
            // the first mismatch, and an empty name list yields true. The comparison uses the
            // current culture and is case-sensitive.
            var i = 0;
            return _newNames.All(name => Result.Items[i++].Name.Equals(name, StringComparison.CurrentCulture));
        }
    }
}
