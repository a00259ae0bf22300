/*
 * A SimpleCommand that switches the device's Chinese mode on or off, building a three-byte payload
 * from the flag given to the constructor.
 */
namespace AN.Drivers.LORVENEX.Commands.AM3
{
    #region Using Directives
    using Base;
    using Enums;
    using System;
    #endregion

    internal sealed class SetChineseModeCommand : SimpleCommand
    {
        #region Parameters

        private readonly bool _enable;
        #endregion

        #region Properties
        public override string CommandDescription
        {
            get { return "Enables or disables the chinese mode on the device."; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.SetChineseMode; }
        }
        #endregion

        public SetChineseModeCommand(BYKConnection instrument, bool enable)
            : base(instrument, 50)
        {
            _enable = enable;
        }

        protected override byte[] GetCommandObject()
        {
            // The bytes are the command code, a 1, then the flag, which Convert.ToByte turns into
            // 1 for true and 0 for false.
            return new byte[] { (byte)ByMacCommand.SetChineseMode, 1, Convert.ToByte(_enable) };
        }
    }
}
