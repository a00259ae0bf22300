#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Drivers;
using System;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will received if the instrument has the powerled for angle 75 installed.
    /// </summary>
    public sealed class GetHasPowerLed75AngleCommand : SingleCommand, ICommandWithResult<bool>
    {
        #region Properties

        /// <summary>
        /// The result of the command that was executed.
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetHasPowerLed75Angle; } }
        
        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Retrieves if the connected device has the powerled for angle 75 installed."; } } 
        
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetHasPowerLed75AngleCommand(BYKConnection instrument)
            : base(instrument, 50) { }
        
        #endregion

        #region Protected methods

        /// <summary>
        /// This method build the command that will be executed and returns the byte[] command object. This method is called by the Execute method.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetCommandObject()
        {
            // The reply is a byte value; any value other than zero means the board is present.
            return new byte[] { (byte)InstrumentCommands.IS_POWERLED_BOARD_PRESENT, 0 };
        }

        /// <summary>
        /// Performs transformation of the command result into the approperiate result object and sets it as the command result.
        /// </summary>
        /// <param name="commandResult">Raw command result.</param>
        protected override void SetResult(string commandResult)
        {
            try
            {
                // A reply like "2" gives true; a non-numeric reply or one above 255 throws and is
                // wrapped.
                Result = Convert.ToBoolean(Convert.ToByte(commandResult));
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #endregion
    }
}
