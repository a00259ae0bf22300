/*
 * Builds a DeviceTypeCommandData with the requested type and token, and checks the single reply
 * line against what was asked.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands
{
    /// <summary>
    /// Sets the device type with the factory token; the device echoes the type it now has.
    /// </summary>
    internal class SetDeviceTypeCommand : SingleCommand<bool>
    {
        private readonly AmxDeviceType _deviceType;
        /// <summary>
        /// The token is passed through unchanged and never inspected here.
        /// </summary>
        private readonly long _token;

        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "This command sets the device type";

        public override DriverCommand DriverCommand => DriverCommand.SetDeviceType;

        public SetDeviceTypeCommand(IVariableConnection connection, AmxDeviceType deviceType, long token) : base(connection, 2)
        {
            _deviceType = deviceType;
            _token = token;
        }

        protected override BaseCommandData GetCommandData()
        {
            return new DeviceTypeCommandData
            {
                DeviceType = _deviceType,
                Token = _token
            };
        }

        protected override bool SetResult(string[] jsonResponse)
        {
            var reply = BaseCommandData.DeserializeOneLine<DeviceTypeCommandData>(jsonResponse);
            // Both parts must hold. A reply with the device-type word but a different type, or the
            // right type under another word, sets Result to false, and the parsed reply is not
            // kept.
            Result = reply.Cmd == InstrumentCommandWord.DeviceType && reply.DeviceType == _deviceType;
            return Result;
        }
    }
}
