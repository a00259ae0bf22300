namespace AN.Drivers.LORVENEX.Commands.Common
{
    using Base;

    /// <summary>
    /// Retrieves information from the instrument.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class GetInstrumentInfoCommand<T> : SingleCommand, ICommandWithResult<T>
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="GetInstrumentInfoCommand{T}"/> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        protected GetInstrumentInfoCommand(BYKConnection instrument)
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
                // Base for the instrument information commands; T is the parsed result type a
                // subclass fills in.
                return "Retrieves information about the instrument.";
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
                return Enums.DriverCommand.GetInstrumentInfo;
            }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public T Result
        {
            get;
            // Only subclasses set the value; it stays default(T) until a reply has been parsed.
            protected set;
        }
        #endregion Properties
    }
}
