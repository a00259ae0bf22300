/*
 * Asks the instrument whether its Chinese mode is on, sending one fixed two-byte request and
 * turning the numeric reply into a bool.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetChineseModeCommand : SingleCommand, ICommandWithResult<bool>
    {
        public override string CommandDescription { get { return "Retrieves if chinese mode is enabled or disabled."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetVersionInfo; } }

        /// <summary>
        /// Creates a new GetChineseModeCommand instance.
        /// </summary>
        /// <param name="instrument">The connection instance.</param>
        public GetChineseModeCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 44, 1 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // The reply is read as a byte first. "0" gives false and any value from 1 to 255
                // gives true. A value outside that range, or non-numeric text, throws and is
                // wrapped below.
                Result = Convert.ToBoolean(Convert.ToByte(commandResult));
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand,
                                                          "Error while parsing command result into object: " + commandResult,
                                                          ex);
            }
        }

        #region Implementation of ICommandWithResult<out bool>

        public bool Result { get; private set; }

        #endregion
    }
}
