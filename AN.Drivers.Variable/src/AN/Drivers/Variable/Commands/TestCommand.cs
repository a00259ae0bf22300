/*
 * Sends any command name the caller supplies and returns the raw reply text without parsing it. A
 * caller can use it to try commands that have no dedicated class, and chooses per instance whether
 * a multi-line reply is expected.
 */
using System;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class TestCommand : SingleCommand<TestCommandData>
    {
        private readonly string _cmd;

        public override bool HasMultilineResponse { get; }
        /// <summary>
        /// Passes trials to the base command, with 50 as the default.
        /// </summary>
        public TestCommand(IVariableConnection connection, string command, bool hasMultilineResponse, int trials = 50) : base(connection, trials)
        {
            _cmd = command;
            HasMultilineResponse = hasMultilineResponse;
        }

        public override string CommandDescription => "This command sends the command request to the instrument and returns the response";

        public override DriverCommand DriverCommand => DriverCommand.Test;

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData
            {
                Cmd = _cmd
            };
        }

        /// <summary>
        /// Joins every reply line with Environment.NewLine and always reports success, so error
        /// replies come back as plain text and do not throw.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            Result = new TestCommandData
            {
                Cmd = _cmd,
                Result = string.Join(Environment.NewLine, jsonResponse)
            };
            return true;
        }
    }
}
