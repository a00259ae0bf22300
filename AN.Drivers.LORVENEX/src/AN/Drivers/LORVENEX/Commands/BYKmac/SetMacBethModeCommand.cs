using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will enable the Mac Beth Mode and shrink the measuring area to a smaller one. Use this to test a Mac Beth color checker card.
    /// </summary>
    public sealed class SetMacBethModeCommand : SimpleCommand
    {
        #region fields

        private readonly bool _enable;

        #endregion

        #region implementation of Command

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.SetMacBethMode; }
        }

        public override string CommandDescription
        {
            get { return "This will set the instrument to MacBeth mode."; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        /// <param name="enable">true enables the Mac Beth mode, false sets the instrument back to normal operation.</param>
        public SetMacBethModeCommand(BYKConnection instrument, bool enable)
            : base(instrument, 50)
        {
            _enable = enable;
        }

        #region implementation of ICommand

        /// <summary>
        /// Gets the instrument command.
        /// </summary>
        /// <returns>The instruments command structure.</returns>
        protected override byte[] GetCommandObject()
        {
            // Convert.ToByte(bool) gives 1 for true and 0 for false, so the third byte is the mode
            // flag.
            return new byte[] { 0xF3, 0x00, Convert.ToByte(_enable) };
        }

        #endregion
    }
}
