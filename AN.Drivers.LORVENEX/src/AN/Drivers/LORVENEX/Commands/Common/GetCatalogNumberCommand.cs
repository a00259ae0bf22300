using System;
using System.Globalization;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     Gets the catalog number of the instrument.
    /// </summary>
    public sealed class GetCatalogNumberCommand : SingleCommand, ICommandWithResult<int>
    {
        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Retrieves the catalog number of the instrument.";

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.GetCatalogNumber;

        /// <summary>
        ///     Gets the result.
        /// </summary>
        /// <value>
        ///     The catalog number.
        /// </value>
        public int Result { get; private set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetCatalogNumberCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public GetCatalogNumberCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        ///     Gets the command object.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            return new byte[] { 17, 0 };
        }

        /// <summary>
        ///     Sets the result.
        /// </summary>
        /// <param name="commandResult">The command result.</param>
        /// <exception cref="BYKCommandResultException">Error while parsing command result into object: " + commandResult;</exception>
        protected override void SetResult(string commandResult)
        {
            try
            {
                // The reply must be a whole number within int range; a decimal value or an
                // overflow is wrapped below with the raw text.
                Result = Convert.ToInt32(commandResult, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
