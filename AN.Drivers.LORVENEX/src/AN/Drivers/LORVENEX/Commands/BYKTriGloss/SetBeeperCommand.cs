namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using System;

    using Base;

    using AN.Drivers.LORVENEX.Enums;

    /// <summary>
    /// Enable or disable the beeper.
    /// </summary>
    public sealed class SetBeeperCommand : SimpleCommand
    {
        #region Fields (1)

        private readonly bool _enable;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="SetBeeperCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public SetBeeperCommand(BYKConnection instrument, bool enable)
            : base(instrument, 50)
        {
            _enable = enable;
        }

        #endregion Constructors

        #region Properties (2)

        public override string CommandDescription
        {
            get
            {
                return "This will set the beeper on or off.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.SetSoundEnabled;
            }
        }
        #endregion Properties

        #region Methods (1)

        // Protected Methods (1) 

        protected override byte[] GetCommandObject()
        {
            // Sends command 17 with 1 for enabled or 0 for disabled.
            return new byte[] { 17, Convert.ToByte(_enable) };
        }
        #endregion Methods
    }
}
