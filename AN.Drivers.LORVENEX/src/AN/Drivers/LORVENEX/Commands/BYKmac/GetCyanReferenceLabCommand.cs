#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Drivers;
using System;
using System.Globalization;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will receive the cyan Lab reference values stored on the instrument.
    /// </summary>
    public sealed class GetCyanReferenceLabCommand : SingleCommand, ICommandWithResult<BYKmacCyanLabReferences>
    {
        #region Properties

        /// <summary>
        /// The result of the command that was executed.
        /// </summary>
        public BYKmacCyanLabReferences Result { get; private set; }

        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetCyanReferenceLab; } }

        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Returns the Cyan Lab reference values stored on the device."; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetCyanReferenceLabCommand(BYKConnection instrument)
            : base(instrument, 50) { }

        #endregion

        #region Protected methods

        /// <summary>
        /// This method build the command that will be executed and returns the byte[] command object. This method is called by the Execute method.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetCommandObject()
        {
            // This raw command byte is not taken from InstrumentCommands.
            return new byte[] { 61, 0 };
        }

        /// <summary>
        /// Performs transformation of the command result into the approperiate result object and sets it as the command result.
        /// </summary>
        /// <param name="commandResult">Raw command result.</param>
        protected override void SetResult(string commandResult)
        {
            try
            {
                string[] values = commandResult.Split('\t');
                // Exactly 18 fields are required, three Lab values for each of six angles; both
                // too many and too few are rejected.
                if (values.Length != 18)
                {
                    throw new Exception("The cyan lab references did not contain Lab values for all 6 angles, should be 18 values.");
                }

                int index = 0;
                BYKmacCyanLabReferences references = new BYKmacCyanLabReferences();
                // Fields are consumed three at a time in the order 15m, 15p, 25, 45, 75, 110; for
                // example, Lab45 takes indexes 9 to 11.
                references.Lab15m = new double[] { Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture) };
                references.Lab15p = new double[] { Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture) };
                references.Lab25 = new double[] { Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture) };
                references.Lab45 = new double[] { Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture) };
                references.Lab75 = new double[] { Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture) };
                // The last read drops the increment because index 17 is the final field.
                references.Lab110 = new double[] { Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index++], CultureInfo.InvariantCulture), Convert.ToDouble(values[index], CultureInfo.InvariantCulture) };
                Result = references;
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #endregion
    }
}
