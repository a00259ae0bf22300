namespace AN.Drivers.LORVENEX.Commands.Common
{
    using System;

    using Base;

    /// <summary>
    /// Retrieves the datetime from the instrument.
    /// </summary>
    public abstract class GetInstrumentDateTimeCommand : SingleCommand, ICommandWithResult<DateTime>
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="GetInstrumentDateTimeCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        protected GetInstrumentDateTimeCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// Gets the command description.
        /// </summary>
        /// <value>The command description.</value>
        public override string CommandDescription
        {
            get
            {
                // Base for commands that read the instrument clock; subclasses build the request
                // and fill Result.
                return "Retrieves the instrument datetime.";
            }
        }

        /// <summary>
        /// Gets the driver command.
        /// </summary>
        /// <value>The driver command.</value>
        public override Enums.DriverCommand DriverCommand
        {
            get
            {
                return Enums.DriverCommand.GetInstrumentDateTime;
            }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public DateTime Result
        {
            get;
            // Only subclasses set the value, normally while parsing the device reply.
            protected set;
        }
        #endregion Properties
    }
}
