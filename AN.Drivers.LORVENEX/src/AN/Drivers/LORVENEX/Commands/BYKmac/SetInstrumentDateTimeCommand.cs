/*
 * Sets the instrument clock from the DateTime given at construction. The payload is a two-byte
 * header followed by second, minute, hour, a zero byte, day, month and the two-digit year. Each of
 * these values is packed as BCD by the shared helper.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// Sets the instrument date and time.
    /// </summary>
    public sealed class SetInstrumentDateTimeCommand : SimpleCommand
    {
        #region fields

        private DateTime _instrumentDateTime;

        #endregion

        #region implementation of Command

        public override string CommandDescription
        {
            get { return "This command will set the instrument date time"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.SetInstrumentDateTime; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        /// <param name="datetime"></param>
        public SetInstrumentDateTimeCommand(BYKConnection instrument, DateTime datetime)
            : base(instrument, 50)
        {
            _instrumentDateTime = datetime;
        }

        #region implementation of ICommand

        /// <summary>
        /// For 2024-03-15 09:05:30 the bytes after the header are 30 05 09 00 15 03 24 in hex. A
        /// year outside 2000–2099 gives a value the helper turns into 0.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x05, 0x00,
                CommandHelper.convertToBCD(_instrumentDateTime.Second),
                CommandHelper.convertToBCD(_instrumentDateTime.Minute), 
                CommandHelper.convertToBCD(_instrumentDateTime.Hour),
                0x00,
                CommandHelper.convertToBCD(_instrumentDateTime.Day),
                CommandHelper.convertToBCD(_instrumentDateTime.Month),
                CommandHelper.convertToBCD(_instrumentDateTime.Year - 2000) };
        }


        #endregion
    }
}
