/*
 * Reads the values of the most recent measurement by sending a two-byte command object and passing
 * the reply text to BYKTriGlossValues. Unlike MeasureGlossCommand and MeasureThicknessCommand, it
 * triggers no measurement and uses the single-argument BYKTriGlossValues constructor.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using System;

    using Base;

    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;
    using AN.Drivers.LORVENEX.Info;

    /// <summary>
    /// Retrieves the last measurement results from the device.
    /// </summary>
    public class GetLastMeasurementValuesCommand : SingleCommand, ICommandWithResult<BYKTriGlossValues>
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="GetLastMeasurementValuesCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public GetLastMeasurementValuesCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #endregion Constructors

        #region Properties (3)

        public override string CommandDescription
        {
            get
            {
                return "Returns the values of the last measurement that was taken with the device.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.GetLastMeasurementValues;
            }
        }

        public BYKTriGlossValues Result
        {
            get;
            private set;
        }
        #endregion Properties

        #region Methods (2)

        // Protected Methods (2) 

        protected override byte[] GetCommandObject()
        {
            // MeasureGlossCommand and MeasureThicknessCommand send the same first byte, 23, as a
            // one-byte read after their trigger; here it is followed by a zero byte.
            return new byte[] { 23, 0 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // A null reply leaves Result null instead of throwing.
                if (commandResult == null)
                {
                    return;
                }
                Result = new BYKTriGlossValues(commandResult);
            }
            catch (Exception ex)
            {
                // Exceptions from the BYKTriGlossValues constructor are wrapped together with the
                // raw reply text.
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion Methods
    }
}
