#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Drivers;
using System;
using System.Globalization;
using System.Diagnostics;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will receive the values for BYKmac texture.
    /// </summary>
    public sealed class GetBYKmacTextureCommand : CustomExecutionCommand, ICommandWithResult<BYKmacTexture>
    {
        #region Properties

        /// <summary>
        /// Will contain the result of the command once it was executed.
        /// </summary>
        public BYKmacTexture Result { get; private set; }

        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetBYKmacTexture; } }

        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Retrieves the BYKmac texture values."; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetBYKmacTextureCommand(BYKConnection instrument)
            : base(instrument, 50) { }

        #endregion

        #region Public methods

        /// <summary>
        /// Executes the command on an instrument connection.
        /// </summary>
        public override void Execute()
        {
            // Zero lets the finally block call Close safely even if Open fails.
            int connHandle = 0;
            long startTicks = DateTime.Now.Ticks;
            try
            {
                Open(ref connHandle);
                // execute BYK_INITMULTIMETRIC
                byte[] cmdInit = new byte[] { (byte)InstrumentCommands.INITMULTIMETRIC_COMMAND, 0 };
                // Initialise multimetric mode before the texture query; the reply is discarded.
                AN.Drivers.LORVENEX.Drivers.NativeWrapper.ExecuteSimpleFmtCommand(connHandle, cmdInit, 50);

                // parse result and create a new result object
                byte[] cmd = new byte[] { (byte)InstrumentCommands.GET_BYKMAC_TEXTURE, 0 };
                string cmdResult = AN.Drivers.LORVENEX.Drivers.NativeWrapper.ExecuteFmtCommand(connHandle, cmd, 50);
                SetResult(cmdResult);
            }
            catch (Exceptions.BYKConnectionException)
            {
                // Connection exceptions pass through as they are; all others are wrapped in a
                // command execution exception.
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                // Runs whether the command succeeded or failed, so the connection is always
                // released.
                Close(connHandle);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - startTicks).TotalSeconds));
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Parses the result of the BYKmac texture command and sets the values in the Results property.
        /// </summary>
        /// <param name="commandResult"></param>
        private void SetResult(string commandResult)
        {
            try
            {
                // The reply must contain at least five tab-separated numbers; any missing field
                // throws and is reported as a result parse error.
                string[] values = commandResult.Split('\t');

                // convert the value strings to double
                double[] valueDoubles = new double[values.Length];

                for (int i = 0; i < values.Length; i++)
                {
                    // The invariant culture keeps the parse independent of the machine's decimal
                    // separator.
                    valueDoubles[i] = Convert.ToDouble(values[i], CultureInfo.InvariantCulture);
                }

                double c = valueDoubles[0];
                double dc = valueDoubles[1];
                double g25 = valueDoubles[2];
                double g45 = valueDoubles[3];
                double g75 = valueDoubles[4];
                
                Result = new BYKmacTexture
                    {
                        Coarseness = c,
                        DiffuseCoarseness = dc,
                        Glints25 = g25,
                        Glints45 = g45,
                        Glints75 = g75
                    };
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion
    }
}
