#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using System;
using System.Linq;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will retrieve the current datetime from the BYKmac instrument.
    /// </summary>
    public sealed class GetInstrumentDateTimeCommand : AN.Drivers.LORVENEX.Commands.Common.GetInstrumentDateTimeCommand
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of this command.
        /// </summary>
        /// <param name="connection"></param>
        public GetInstrumentDateTimeCommand(AN.Drivers.LORVENEX.BYKConnection connection) : base(connection) {}
        
        #endregion
        #region Private properties

        /// <summary>
        /// BYKmac command.
        /// </summary>
        private InstrumentCommands Command { get { return InstrumentCommands.CURRENT_DATETIME; } }

        #endregion

        #region Protected methods
        /// <summary>
        /// Performs transformation of the command result into the approperiate result object and sets it as the command result.
        /// </summary>
        /// <param name="commandResult">Raw command result.</param>
        protected override void SetResult(string commandResult)
        {
            try
            {
                int offset;

                // A leading quote moves every field one position to the right.
                if (commandResult.StartsWith("\""))
                    offset = 1;
                else
                    offset = 0;

                // Assumes the format dd?MM?yy?hh?mm?ss with two-digit fields at offsets 0, 3, 6,
                // 9, 12 and 15. The year is taken as 20yy, so "05.03.24 13:07:09" gives 2024-03-05
                // 13:07:09.
                int year = Convert.ToInt32("20" + commandResult.Substring(6 + offset, 2));
                int month = Convert.ToInt32(commandResult.Substring(3 + offset, 2));
                int day = Convert.ToInt32(commandResult.Substring(0 + offset, 2));
                int hour = Convert.ToInt32(commandResult.Substring(9 + offset, 2));
                int minutes = Convert.ToInt32(commandResult.Substring(12 + offset, 2));
                int seconds = Convert.ToInt32(commandResult.Substring(15 + offset, 2));

                // An impossible date or time throws here and is reported as a result parse error.
                Result = new DateTime(year, month, day, hour, minutes, seconds);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        /// <summary>
        /// This method build the command that will be executed and returns the byte[] command object. This method is called by the Execute method.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetCommandObject()
        {
            // Only the low byte of the command code is sent, followed by a zero byte.
            return new byte[] { ((byte)(ushort)Command), 0 };
        }
        
        #endregion
    }
}
