/*
 * Builds a three-byte payload that turns one instrument setting on or off, with the choice fixed
 * at construction in _enable.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will enable the camera angle 75 feature on the device.
    /// </summary>
    public sealed class EnableDisableCameraAngle75Command : SimpleCommand
    {
        /// <summary>
        /// Set once in the constructor and read only when the payload is built.
        /// </summary>
        private readonly bool _enable;
        #region Overrides of CommandBase

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.SetCameraAngle75;
            }
        }

        public override string CommandDescription
        {
            get
            {
                return "This command will enable or disable camera angle 75.";
            }
        }

        public EnableDisableCameraAngle75Command(BYKConnection instrument, bool enable) : base(instrument, 50)
        {
            _enable = enable;

        }

        protected override byte[] GetCommandObject()
        {
            // Convert.ToByte on a bool yields 1 for true and 0 for false, so the third byte is
            // always either 0x01 or 0x00.
            return new byte[]
                {
                    0x67, // Class
                    0x00, //Function
                    Convert.ToByte(_enable),
                };
        }
        #endregion

        
    }
}
