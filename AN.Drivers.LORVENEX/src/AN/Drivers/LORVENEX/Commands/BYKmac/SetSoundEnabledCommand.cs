/*
 * Builds a three-byte payload that switches the instrument sound on or off, with the choice fixed
 * at construction.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will set the sound on the device. 
    /// </summary>
    public sealed class SetSoundEnabledCommand : SimpleCommand
    {
        /// <summary>
        /// Assigned once by the constructor and encoded as the payload's third byte.
        /// </summary>
        private readonly bool _enable;
        #region Overrides of CommandBase

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.SetSoundEnabled;
            }
        }

        public override string CommandDescription
        {
            get
            {
                return "This will set the sound on or off.";
            }
        }

        public SetSoundEnabledCommand(BYKConnection instrument, bool enable) 
            : base(instrument, 50)
        {
            _enable = enable;
            
        }

        /// <summary>
        /// Convert.ToByte maps true to 0x01 and false to 0x00, so the payload is either 0x15 0x00
        /// 0x01 or 0x15 0x00 0x00.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            return new byte[]
                {
                    0x15, // Class
                    0x00, //Function
                    Convert.ToByte(_enable),
                };
        }

        #endregion
    }
}
