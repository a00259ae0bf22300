#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Drivers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Globalization;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will receive the calibration details of the instrument.
    /// </summary>
    public sealed class GetCalibrationDetailsCommand : ChainedCommand<int>, ICommandWithResult<BYKmacCalibrationInfo>
    {
        #region Properties

        /// <summary>
        /// Will contain the result of the command once it was executed.
        /// </summary>
        public BYKmacCalibrationInfo Result { get; private set; }

        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetCalibrationDetails; } }
        
        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Retrieves calibration related information from the device."; } }
        
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetCalibrationDetailsCommand(AN.Drivers.LORVENEX.BYKConnection instrument)
            : base(instrument, 50) { }
        
        #endregion

        #region Protected methods

        /// <summary>
        /// This method build the command or series of commands that need to be executed on the instrument and returns the command objects as an enumerator. Each
        /// command object has to have a key attached to it that will be returned with the result of the command as well to determine the command to map the read
        /// result back to the command.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<CommandObject<int>> GetCommandObjects()
        {
            // Each key selects the matching case in SetResult, so keys and cases must be changed
            // together.
            yield return new CommandObject<int>(1, new byte[] { (byte) InstrumentCommands.WHITE_CALIBRATION_AVAILABLE, 0 });
            yield return new CommandObject<int>(2, new byte[] { (byte) InstrumentCommands.LAST_BLACK_CALIBRATION, 0 });
            yield return new CommandObject<int>(3, new byte[] { (byte) InstrumentCommands.LAST_WHITE_CALIBRATION, 0 });
            yield return new CommandObject<int>(4, new byte[] { (byte) InstrumentCommands.LAST_CYAN_CHECK, 0 });

            // Keys 5 to 7 send the ushort code as two bytes in host order, not as a byte followed
            // by zero.
            yield return new CommandObject<int>(5, BitConverter.GetBytes((ushort) InstrumentCommands.CYAN_CHECK_INTERVAL));
            yield return new CommandObject<int>(6, BitConverter.GetBytes((ushort) InstrumentCommands.MEAN_TEMP_AFTER_LAST_CYAN_CHECK));
            yield return new CommandObject<int>(7, BitConverter.GetBytes((ushort) InstrumentCommands.MEAN_SURFACE_TEMP_AFTER_LAST_CYAN_CHECK));
        }

        #endregion
        #region Protected methods

            /// <summary>
            /// Performs transformation of the command result into the approperiate result object and sets it as the command result.
            /// </summary>
            /// <param name="key">The key associated with the command that returned the result.</param>
            /// <param name="commandResult">Raw command result.</param>
        protected override void SetResult(int key, string commandResult)
        {
            // The result is created lazily on the first reply and then filled in piece by piece,
            // one reply per key.
            if (Result == null)
                Result = new BYKmacCalibrationInfo();

            try
            {
                switch (key)
                {
                    case 1:
                        string[] splittedresults = commandResult.Split('\t');
                        // Any value other than exactly "0" counts as calibrated, including an
                        // empty string. At least four fields are needed, or the whole command
                        // fails.
                        Result.CameraCalibrated = splittedresults[0] != "0";
                        Result.BlackCalibrated = splittedresults[1] != "0";
                        Result.WhiteCalibrated = splittedresults[2] != "0";
                        Result.PinsCalibrated = splittedresults[3] != "0";
                        break;
                    case 2:
                        // A date that cannot be parsed is silently skipped and leaves the property
                        // at its default.
                        try { Result.LastWhiteCalibrationDate = NativeWrapper.ConvertToDate(commandResult); } catch {}
                        break;
                    case 3:
                        // On failure the trace message names LastCyanCheckDate, not this property.
                        try { Result.LastCameraCalibrationDate = NativeWrapper.ConvertToDate(commandResult); }
                        catch { Trace.TraceError(string.Format("Error in command: {0} while processing LastCyanCheckDate", DriverCommand)); }
                        break;
                    case 4:
                        try { Result.LastCyanCheckDate = NativeWrapper.ConvertToDate(commandResult); }
                        catch { Trace.TraceError(string.Format("Error in command: {0} while processing LastCyanCheckDate", DriverCommand)); }
                        break;
                    case 5:
                        // These conversions use the invariant culture. A failure is only traced,
                        // and the property keeps its earlier value.
                        try { Result.CyanCheckInterval = Convert.ToInt32(commandResult, CultureInfo.InvariantCulture); }
                        catch { Trace.TraceError(string.Format("Error in command: {0} while processing CyanCheckInterval", DriverCommand)); }
                        break;
                    case 6:
                        try { Result.LastCyanCheckUnitTemperature = Convert.ToDouble(commandResult, CultureInfo.InvariantCulture); }
                        catch { Trace.TraceError(string.Format("Error in command: {0} while processing LastCyanCheckUnitTemperature", DriverCommand)); }
                        break;
                    case 7:
                        try { Result.LastCyanCheckSurfaceTemperature = Convert.ToDouble(commandResult, CultureInfo.InvariantCulture); }
                        catch { Trace.TraceError(string.Format("Error in command: {0} while processing LastCyanCheckSurfaceTemperature", DriverCommand)); }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the split and index errors from case 1 reach this handler, because each
                // date and number case catches its own exceptions.
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #endregion
    }
}
