/*
 * A SimpleCommand that writes a date and time to the instrument as a nine-byte payload of
 * BCD-packed fields.
 */
namespace AN.Drivers.LORVENEX.Commands.AM3
{
    #region Using Directives
    using Base;
    using Enums;
    using System;
    #endregion

    internal sealed class SetInstrumentDateTimeCommand : SimpleCommand
    {
        #region Fields
        private DateTime _instrumentDateTime;
        #endregion

        #region Properties
        public override string CommandDescription
        {
            get
            {
                return "This command will set the instrument date time";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.SetInstrumentDateTime;
            }
        }
        #endregion

        public SetInstrumentDateTimeCommand(BYKConnection instrument, DateTime datetime)
            : base(instrument, 50)
        {
            _instrumentDateTime = datetime;
        }

        protected override byte[] GetCommandObject()
        {
            // After the command code and a zero byte come second, minute, hour, a zero byte, day,
            // month and year; indexes 6 and 8 start as zero and are filled in below.
            var commandObject = new byte[]
            { 
                (byte)ByMacCommand.SetInstrumentDateTime,
                0,
                CommandHelper.convertToBCD(_instrumentDateTime.Second),
                CommandHelper.convertToBCD(_instrumentDateTime.Minute),
                CommandHelper.convertToBCD(_instrumentDateTime.Hour),
                0, 0,
                CommandHelper.convertToBCD(_instrumentDateTime.Month),
                0
            };

            commandObject[6] = CommandHelper.convertToBCD(_instrumentDateTime.Day);
            // Only two digits are sent: years 2000–2099 map to 0–99, e.g. an offset of 24 packs to
            // 0x24, while years outside that range make convertToBCD return 0.
            commandObject[8] = CommandHelper.convertToBCD(_instrumentDateTime.Year - 2000);

            return commandObject;
        }
    }
}
