/*
 * Reads one combined texture result from the instrument over a single connection. After an
 * initialisation step it sends three queries in turn, OEM texture, intensity emission and texture,
 * each answered with a text reply. SetTextureResult creates Result from the first reply, and the
 * other two parsers only fill fields on that object, so they must run after it. The connection is
 * closed and the elapsed time traced whether the queries succeed or fail.
 */
#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Drivers;
using System;
using System.Text;
using System.Globalization;
using System.Diagnostics;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will receive the values for BYKmac OEM texture.
    /// </summary>
    public sealed class GetBYKmacOEMTextureCommand : CustomExecutionCommand, ICommandWithResult<BYKmacOEMTexture>
    {
        #region Properties

        /// <summary>
        /// Will contain the result of the command once it was executed.
        /// </summary>
        public BYKmacOEMTexture Result { get; private set; }

        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetBYKmacTexture; } }

        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Retrieves the OEM BYKmac texture values."; } }
        
        #endregion
        
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetBYKmacOEMTextureCommand(AN.Drivers.LORVENEX.BYKConnection instrument)
            : base(instrument, 50)
        {
        }
        
        #endregion

        #region Public methods

        /// <summary>
        /// Executes the command on an instrument connection.
        /// </summary>
        public override void Execute()
        {
            // Open fills this handle through ref; it stays 0 if Open never assigns it, and Close
            // receives that value in the finally block.
            int connHandle = 0;
            // Ticks are 100 ns units, so a difference of 25,000,000 ticks is traced as 2.5
            // seconds.
            long startTicks = DateTime.Now.Ticks;

            try
            {
                Open(ref connHandle);
                // execute BYK_INITMULTIMETRIC
                byte[] cmdInit = new byte[] { (byte)InstrumentCommands.INITMULTIMETRIC_COMMAND, 0 };
                // The initialisation reply is not read; only the three queries below return text.
                AN.Drivers.LORVENEX.Drivers.NativeWrapper.ExecuteSimpleFmtCommand(connHandle, cmdInit, 50);

                // get result
                byte[] cmd = new byte[] { (byte)InstrumentCommands.GET_BYKMAC_OEM_TEXTURE, 0 };
                string cmdResult = AN.Drivers.LORVENEX.Drivers.NativeWrapper.ExecuteFmtCommand(connHandle, cmd, 50);
                // This call must stay before SetIntEmission and SetFenbelixTextureResult, which
                // dereference Result without creating it.
                SetTextureResult(cmdResult);

                // now query for intensity emmission
                byte[] cmdIntEmission = BitConverter.GetBytes((ushort)InstrumentCommands.INTENSITY_EMISSION);
                // Unlike the other commands, which send one command byte followed by 0, this one
                // sends the ushort value as two bytes in the machine's byte order.
                cmdResult = AN.Drivers.LORVENEX.Drivers.NativeWrapper.ExecuteFmtCommand(connHandle, cmdIntEmission, 50);
                SetIntEmission(cmdResult);

                // now query for Fenbelix texture
                byte[] cmdFenbelixTexture = new byte[] { (byte)InstrumentCommands.GET_BYKMAC_TEXTURE, 0 };
                cmdResult = AN.Drivers.LORVENEX.Drivers.NativeWrapper.ExecuteFmtCommand(connHandle, cmdFenbelixTexture, 50);
                SetFenbelixTextureResult(cmdResult);
            }
            catch (Exceptions.BYKConnectionException)
            {
                // Connection errors pass through unchanged, so callers can tell them apart from
                // command failures.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped here, including parse errors from the Set
                // methods, unless they derive from BYKConnectionException.
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                // Runs on every path, including when Open itself threw.
                Close(connHandle);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - startTicks).TotalSeconds));
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Parses the result of the OEM BYKmac texture command and sets the values in the Results property.
        /// </summary>
        /// <param name="commandResult"></param>
        private void SetTextureResult(string commandResult)
        {
            try
            {
                // A null reply throws here and is reported as a result exception by the catch
                // below.
                string[] values = commandResult.Split('\t');

                // convert the value strings to double
                double[] valueDoubles = new double[values.Length];

                // Every field must be numeric, even those past the tenth, which are parsed but not
                // used; an empty reply yields one empty field, so the conversion throws.
                for (int i = 0; i < values.Length; i++)
                {
                    valueDoubles[i] = Convert.ToDouble(values[i], CultureInfo.InvariantCulture);
                }

                // At least ten values are required; with fewer, the indexing throws and Result
                // keeps its earlier value.
                double sg15 = valueDoubles[0];
                double sa15 = valueDoubles[1];
                double si15 = valueDoubles[2];
                double sg45 = valueDoubles[3];
                double sa45 = valueDoubles[4];
                double si45 = valueDoubles[5];
                double sg75 = valueDoubles[6];
                double sa75 = valueDoubles[7];
                double si75 = valueDoubles[8];
                double gr = valueDoubles[9];

                Result = new BYKmacOEMTexture
                    {
                        SparklingGrade15 = sg15,
                        SparklingArea15 = sa15,
                        SparklingIntensity15 = si15,
                        SparklingGrade45 = sg45,
                        SparklingArea45 = sa45,
                        SparklingIntensity45 = si45,
                        SparklingGrade75 = sg75,
                        SparklingArea75 = sa75,
                        SparklingIntensity75 = si75,
                        Graininess = gr
                    };
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        private void SetIntEmission(string commandResult)
        {
            double val;
            // AllowDecimalPoint alone rejects a sign, surrounding whitespace, exponents and group
            // separators, so "12.5" parses but "-12.5" and " 12.5" fail.
            if (string.IsNullOrEmpty(commandResult) || !double.TryParse(commandResult, System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out val))
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object");
            }
            // If Result were still null this would throw outside the try and be wrapped by
            // Execute's general catch.
            Result.IntEmission = val;
        }

        private void SetFenbelixTextureResult(string commandResult)
        {
            try
            {
                string[] values = commandResult.Split('\t');
                double[] valueDoubles = new double[values.Length];

                for (int i = 0; i < values.Length; i++)
                {
                    // All fields are converted and indexed before any property is assigned, so a
                    // bad reply leaves these five properties unchanged.
                    valueDoubles[i] = Convert.ToDouble(values[i], CultureInfo.InvariantCulture);
                }

                // Needs at least five tab-separated values; extra values are ignored once they
                // parse.
                double c = valueDoubles[0];
                double dc = valueDoubles[1];
                double g25 = valueDoubles[2];
                double g45 = valueDoubles[3];
                double g75 = valueDoubles[4];

                Result.Coarseness = c;
                Result.DiffuseCoarseness = dc;
                Result.Glints25 = g25;
                Result.Glints45 = g45;
                Result.Glints75 = g75;
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion
    }
}
