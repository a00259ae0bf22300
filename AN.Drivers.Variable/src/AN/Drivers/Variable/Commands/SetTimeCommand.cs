/*
 * Sets the instrument clock to a given time by sending it as a Unix timestamp through the
 * SingleCommand base. The command then checks the time the device reports back. It succeeds only
 * if the reported time is within 30 seconds of the requested one.
 */
using System;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class SetTimeCommand : SingleCommand<GetTimeCommandData>
    {
        /// <summary>
        /// The time to set; the reply is checked against this same value.
        /// </summary>
        private readonly DateTime _timeStamp;
        private const int _TOLERANCE_IN_SECONDS = 30;

        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public SetTimeCommand(IVariableConnection connection, DateTime timeStamp) : base(connection, 2)
        {
            _timeStamp = timeStamp;
        }

        public override string CommandDescription
        {
            get { return "This command sends the command request set the time on the instrument"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.SetTime; }
        }

        protected override BaseCommandData GetCommandData()
        {
            // The DateTime is converted to a Unix timestamp before sending, so the device receives
            // seconds rather than a DateTime.
            return new SetTimeCommandData
                   {
                       Timestamp = Utils.DateTimeToUnixTimeStamp(_timeStamp)
                   };
        }

        /// <summary>
        /// The reply is parsed as GetTimeCommandData and kept in Result even when the time check
        /// fails.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            Result = BaseCommandData.DeserializeOneLine<GetTimeCommandData>(jsonResponse);
            // Passes when the reported time is within 30 seconds of the requested one, whether
            // the device clock is ahead of or behind the request.
            return Math.Abs((Result.CurrentTime - _timeStamp).TotalSeconds) < _TOLERANCE_IN_SECONDS;
        }
    }
}
