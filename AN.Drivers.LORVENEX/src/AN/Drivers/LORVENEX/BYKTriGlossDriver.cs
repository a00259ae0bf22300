/*
 * Reads gloss values, and on one model also coating thickness, using the same pattern of one
 * command per method: build the command on CurrentConnection, raise started, Execute, route
 * exceptions to InvokeCommandExecutionFailed, raise finished, return Result. The two Measure
 * overloads combine MeasureGloss and MeasureThickness. They read gloss first, and only when the
 * connection's CatalogNumber is 4564 they run one or two thickness reads whose fields are copied
 * into the gloss result. They are the only methods here that throw their own exception, wrapping
 * failures of the thickness step in BYKConnectionException.
 */
using System;
using AN.Drivers.LORVENEX.Commands.BYKTriGloss;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Interfaces;

namespace AN.Drivers.LORVENEX
{
    public class BYKTriGlossDriver : BaseDriver, IBYKGlossDriver
    {
        /// <summary>
        /// Scans with the two numbers 4563 and 4564. The Measure overloads treat a connection whose
        /// CatalogNumber is 4564 as the one that also measures thickness.
        /// </summary>
        public System.Collections.Generic.IEnumerable<BYKConnection> GetInstruments(bool rescan = false)
        {
            return ScanInstruments(new[] { 4563, 4564 }, rescan);
        }
        /// <summary>
        /// Returns true with no condition, so any connection passes this check.
        /// </summary>
        protected override bool IsValidOperationMode(BYKConnection connection)
        {
            return true;
        }

        /// <summary>
        /// Uses the shared command from Commands.BYKShared and returns a LORVENEXInstrument rather
        /// than a type specific to this driver.
        /// </summary>
        public LORVENEXInstrument GetInstrumentInfo()
        {
            var command = new Commands.BYKShared.GetInstrumentInfoCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }
        public BYKTriGlossCalibrationInfo GetCalibrationInfo()
        {
            var command = new GetCalibrationInfoCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }
        public bool Calibrate()
        {
            var command = new CalibrateGlossCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }
        /// <summary>
        /// Both modes go to the command unchanged; nothing here checks that they suit the connected
        /// model.
        /// </summary>
        public bool CalibrateThickness(ThicknessMode thicknessMode, CalibrationThicknessMode calibrationThicknessMode)
        {
            var command = new CalibrateThicknessCommand(CurrentConnection, thicknessMode, calibrationThicknessMode);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }
        /// <summary>
        /// Returns nothing, so the command's Result is never read. A failure shows only through the
        /// failed notification, or through an exception that escapes it.
        /// </summary>
        public void Reset()
        {
            var command = new ResetInstrumentCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
        }

        public BYKTriGlossValues GetLastMeasurementValues()
        {
            var command = new GetLastMeasurementValuesCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }
        /// <summary>
        /// Returns only a bool, whereas MeasureGloss returns the values object that the Measure
        /// overloads build on.
        /// </summary>
        public bool TakeMeasurementGloss()
        {
            var command = new TakeMeasurementGlossCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }
        public bool TakeMeasurementThickness(ThicknessMode thicknessMode)
        {
            var command = new TakeMeasurementThicknessCommand(CurrentConnection, thicknessMode);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }
        /// <summary>
        /// Like Reset it returns void, discarding the command's Result.
        /// </summary>
        public void SetBeeper(bool enable)
        {
            var command = new SetBeeperCommand(CurrentConnection, enable);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
        }

        public BYKTriGlossValues MeasureGloss()
        {
            var command = new MeasureGlossCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }
        /// <summary>
        /// The Measure overloads copy only the four thickness fields from the object returned here.
        /// </summary>
        public BYKTriGlossValues MeasureThickness(ThicknessMode thicknessMode)
        {
            var command = new MeasureThicknessCommand(CurrentConnection, thicknessMode);

            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }

        /// <summary>
        /// Gloss is read outside the try, so its failures are not wrapped. For catalog 4564 it then
        /// measures thickness in the given mode. It copies the four thickness fields whenever the
        /// thickness result is non-null, without checking its status flag. Any exception thrown
        /// inside the try is rethrown as BYKConnectionException, with the original as the inner
        /// exception.
        /// </summary>
        public BYKTriGlossValues Measure(ThicknessMode thicknessMode)
        {
            var result = MeasureGloss();
            
             // Any other catalog number, such as 4563, returns here with gloss values only.
             if (this.CurrentConnection.CatalogNumber != 4564)
            {
                return result;
            }
     
            try
            {
                var thicknessResult = MeasureThickness(thicknessMode);
                if (thicknessResult != null)
                {
                    result.Thickness = thicknessResult.Thickness;
                    result.ThicknessMode = thicknessResult.ThicknessMode;
                    result.ThicknessStatusValue = thicknessResult.ThicknessStatusValue;
                    result.ThicknessStatusFlag = thicknessResult.ThicknessStatusFlag;
                }

                return result;
            }
            catch(Exception ex)
            {
                throw new BYKConnectionException("Measure thickness failed. Make sure the instrument is positioned on the correct surface!", ex);
            }


        }
        /// <summary>
        /// Tries Ferro first and falls back to NonFerro when Ferro gives null or a status flag
        /// other than OK; fields are copied only from an OK result. Example: Ferro reports a non-OK
        /// flag and NonFerro reports OK, so the result carries the NonFerro thickness, status and
        /// ThicknessMode. If both are non-OK, the thickness fields stay as MeasureGloss returned
        /// them.
        /// </summary>
        public BYKTriGlossValues Measure()
        {
            var result = MeasureGloss();
            if (this.CurrentConnection.CatalogNumber != 4564)
            {
                return result;
            }
            try
            {
                var thicknessResult = MeasureThickness(ThicknessMode.Ferro);
                if (thicknessResult == null || thicknessResult.ThicknessStatusFlag != BYKTriGlossStatusFlag.OK)
                {
                    // At most two thickness reads are made; a non-OK NonFerro result is not
                    // retried.
                    thicknessResult = MeasureThickness(ThicknessMode.NonFerro);
                }
                if(thicknessResult != null && thicknessResult.ThicknessStatusFlag == BYKTriGlossStatusFlag.OK)
                {
                    result.Thickness = thicknessResult.Thickness;
                    result.ThicknessMode = thicknessResult.ThicknessMode;
                    result.ThicknessStatusValue = thicknessResult.ThicknessStatusValue;
                    result.ThicknessStatusFlag = thicknessResult.ThicknessStatusFlag;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new BYKConnectionException("Measure thickness failed. Make sure the instrument is positioned on the correct surface!", ex);
            }

        }

        /// <summary>
        /// The caller's string is passed to SendCommand unchanged, and that command's string Result
        /// is returned; no validation happens here.
        /// </summary>
        public string SendCommand(string command)
        {
            var sendCommand = new SendCommand(CurrentConnection, command);

            InvokeCommandExecutionStarted(sendCommand.DriverCommand);
            try
            {
                sendCommand.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return sendCommand.Result;
        }
    }
}
