/*
 * Reads the ambient light limit setting by sending a two-byte request and mapping the integer
 * reply to AmbientLightLimit.CCIC or AmbientLightLimit.FACTORY.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    using System;

    using Base;
    
    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;

    /// <summary>
    /// Retrieves the ambient light limit for the device.
    /// </summary>
    public sealed class GetAmbientLightLimitCommand : SingleCommand, ICommandWithResult<AmbientLightLimit>
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="GetAmbientLightLimitCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public GetAmbientLightLimitCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #endregion Constructors

        #region Properties (3)

        public override string CommandDescription
        {
            get
            {
                return "Retrieves the ambient light limit";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.GetAmbientLightLimit;
            }
        }

        public AmbientLightLimit Result
        {
            get;
            private set;
        }
        #endregion Properties

        #region Methods (2)

        // Protected Methods (2) 

        protected override byte[] GetCommandObject()
        {
            return new byte[]{251, 0};
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // Only the exact value 262143 maps to CCIC. Every other integer maps to FACTORY,
                // and so does a null reply, since Convert.ToInt32 returns 0 for null. Non-integer
                // text such as "abc" throws FormatException, and values beyond Int32 throw
                // OverflowException; both are wrapped below with the raw reply.
                Result = Convert.ToInt32(commandResult) == 262143 ? AmbientLightLimit.CCIC : AmbientLightLimit.FACTORY;
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion Methods
    }
}
