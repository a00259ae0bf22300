namespace AN.Drivers.LORVENEX.Commands.Common
{
    using System;

    using Base;

    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;

    /// <summary>
    /// Sets the switch off time.
    /// </summary>
    public sealed class SetSwitchOfftimeCommand : SimpleCommand
    {
        #region Fields (1)

        /// <summary>
        /// Zero means no value was given, every other stored value lies in 15 to 255, so it always
        /// fits the single byte sent.
        /// </summary>
        private readonly int _switchOffTimeInSeconds;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="SetSwitchOfftimeCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="seconds">The seconds.</param>
        /// <exception cref="AN.Drivers.BYK.Exceptions.BYKCommandArgumentException"></exception>
        public SetSwitchOfftimeCommand(BYKConnection instrument, int seconds = 0)
            : base(instrument, 50)
        {
            // Zero skips the range check and is sent as is; only non-zero values must fall within
            // 15 to 255.
            if (seconds != 0)
            {
                if (seconds < 15 || seconds > 255)
                {
                    throw new BYKCommandArgumentException(DriverCommand, "seconds", "The command parameter 'seconds' can only accept values between 15 and 255.");
                }
            }
            _switchOffTimeInSeconds = seconds;
        }

        #endregion Constructors

        #region Properties (2)

        /// <summary>
        /// Gets the command description.
        /// </summary>
        /// <value>The command description.</value>
        public override string CommandDescription
        {
            get
            {
                return "This command will set the switchoff time in seconds";
            }
        }

        /// <summary>
        /// Gets the driver command.
        /// </summary>
        /// <value>The driver command.</value>
        public sealed override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.SetSwitchOfftime;
            }
        }

        #endregion Properties

        #region Methods (1)

        /// <summary>
        /// Gets the command object.
        /// </summary>
        /// <returns>System.Byte[][].</returns>
        protected override byte[] GetCommandObject()
        {
            // Command bytes 2, 0 followed by the seconds as one byte, e.g. 120 seconds gives { 2,
            // 0, 120 }.
            return new byte[] { 2, 0, Convert.ToByte(_switchOffTimeInSeconds) };
        }

        #endregion Methods
    }
}
