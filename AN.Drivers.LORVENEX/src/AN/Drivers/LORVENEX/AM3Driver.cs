/*
 * Exposes the operations of one instrument family as synchronous methods, each wrapping a single
 * command object. Every method follows the same path: build the command from the inherited
 * CurrentConnection plus any arguments, raise the started notification with the command's
 * DriverCommand, call Execute, hand any exception to InvokeCommandExecutionFailed, raise the
 * finished notification, and return the command's Result. The connection is read when each command
 * is built, so changing the current connection between calls redirects the later calls. The only
 * state the class adds is a readonly flag, fixed at construction, that two read commands receive.
 */
using AN.Drivers.LORVENEX.Drivers;
using System;
using System.Collections.Generic;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Commands;
using AN.Drivers.LORVENEX.Commands.AM3;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Commands.Common;

namespace AN.Drivers.LORVENEX
{
    public class AM3Driver : BaseDriver
    {

        /// <summary>
        /// Passes the single number 6315 to ScanInstruments and forwards rescan unchanged, so any
        /// effect of rescan is decided there.
        /// </summary>
        public IEnumerable<BYKConnection> GetInstruments(bool rescan = false)
        {
            return ScanInstruments(new []{6315}, rescan);
        }
        /// <summary>
        /// Returns true with no condition, so every connection passes this check whatever its
        /// state.
        /// </summary>
        protected override bool IsValidOperationMode(BYKConnection connection)
        {
            return true;
        }

        /// <summary>
        /// The flag is copied into a readonly field, so it holds for this driver's whole lifetime;
        /// a different setting needs a new driver instance.
        /// </summary>
        public AM3Driver(bool disableCorrection = false)
        {
            _disableByKmacCorrection = disableCorrection;
        }
        /// <summary>
        /// Pattern shared by the methods below: Finished is raised after success and after a
        /// handled failure, and Result is returned in both cases. After a failure the caller gets
        /// whatever the command holds at that point, unless InvokeCommandExecutionFailed itself
        /// throws.
        /// </summary>
        public AM3Instrument GetInstrumentInfo()
        {
            var command = new GetInstrumentInfoCommand(CurrentConnection);

            // Started fires before Execute, so listeners learn which command was attempted even if
            // it then fails.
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
            // Returned only after Finished has fired, so listeners see completion before the
            // caller receives the value.
            return command.Result;

        }
        public DateTime GetInstrumentDateTime()
        {
            var command = new Commands.AM3.GetInstrumentDateTimeCommand(CurrentConnection);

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
        public AM3VersionInfo GetVersionInfo()
        {
            var command = new Commands.AM3.GetVersionInfoCommand(CurrentConnection);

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
        /// Both temperature reads return the command's double as it is, with no conversion or range
        /// check here.
        /// </summary>
        public double GetUnitTemperatureLastMeasurement()
        {
            var command = new Commands.AM3.GetUnitTemperatureLastMeasurementCommand(CurrentConnection);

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
        public double GetSurfaceTemperatureLastMeasurement()
        {
            var command = new Commands.AM3.GetSurfaceTemperatureLastMeasurementCommand(CurrentConnection);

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
        /// The enable value goes to the command and is not stored by the driver, so GetChineseMode
        /// is the way to read the device's current state back.
        /// </summary>
        public bool SetChineseMode(bool enable)
        {
            var command = new SetChineseModeCommand(CurrentConnection, enable);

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
        public bool GetChineseMode()
        {
            var command = new GetChineseModeCommand(CurrentConnection);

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
        /// Uses GetPinCheckStatusCommand, which is a different command from the
        /// GetPinControlCommand that GetInstrumentSettings runs.
        /// </summary>
        public bool GetPinCheckStatus()
        {
            var command = new GetPinCheckStatusCommand(CurrentConnection);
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
        /// Marked Obsolete, so callers get a compiler warning. It builds no command, raises no
        /// notifications and returns false for either value of enable.
        /// </summary>
        [Obsolete("Command does not work, manual setting required on device.")]
        public bool SetPinControl(bool enable)
        {
            return false;
        }
        /// <summary>
        /// Runs two commands in order under one started/finished pair: the settings read first,
        /// then the pin-control read. The settings Result must exist before the pin-control value
        /// is written into it, so the order matters. If the first Execute throws, the pin-control
        /// command never runs. Only the settings command's DriverCommand is reported as started.
        /// </summary>
        public AM3InstrumentSettings GetInstrumentSettings()
        {
            var command = new GetInstrumentSettingsCommand(CurrentConnection);
            var pinControlCommand = new Commands.AM3.GetPinControlCommand(CurrentConnection);
            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                command.Execute();
                pinControlCommand.Execute();
                // PincontrolEnabled is taken from the separate pin-control query, not from the
                // settings read.
                command.Result.PincontrolEnabled = pinControlCommand.Result;
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return command.Result;
        }

        public bool ResetDefaults()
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
            return command.Result;

        }
        /// <summary>
        /// Both intervals go to one command together; neither is range-checked here, so zero or
        /// negative values reach the command as given.
        /// </summary>
        public bool SetCalibrationInterval(int calibrationInterval, int cyanCheckInterval)
        {
            var command = new SetCalibrationIntervalDaysCommand(CurrentConnection, calibrationInterval, cyanCheckInterval);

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
        /// seconds is 0 when the caller omits it; the value is passed on without any check.
        /// </summary>
        public bool SetSwitchOffTime(int seconds = 0)
        {
            var command = new SetSwitchOfftimeCommand(CurrentConnection, seconds);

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
        /// The DateTime is passed as given; its Kind (local or UTC) is not adjusted here.
        /// </summary>
        public bool SetInstrumentDateTime(DateTime datetime)
        {
            var command = new SetInstrumentDateTimeCommand(CurrentConnection, datetime);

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

        public bool SetAutoFireControl(bool enable)
        {
            var command = new SetAutofireCommand(CurrentConnection, enable);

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
        public bool SetDisplayValuesControl(bool enable)
        {
            var command = new SetDisplayValuesControlCommand(CurrentConnection, enable);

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
        public bool SetInputSampleNameControl(bool enable)
        {
            var command = new SetInputNameControlCommand(CurrentConnection, enable);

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
        public AM3CalibrationInfo GetCalibrationInfo()
        {
            var command = new GetCalibrationDetailsCommand(CurrentConnection);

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
        /// Each calibration call sends one command and reports only its bool Result; the driver
        /// keeps no calibration state between calls.
        /// </summary>
        public bool CalibrateSpectroWhite()
        {
            var command = new CalibrateSpectroWhiteCommand(CurrentConnection);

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
        public bool CalibrateSpectroBlack()
        {
            var command = new CalibrateSpectroBlackCommand(CurrentConnection);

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

        public bool CheckCyanMeasurement()
        {
            var command = new CheckCyanMeasurementCommand(CurrentConnection);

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

        public DateTime GetQcalCheckDate()
        {
            var command = new GetQcalCheckDateCommand(CurrentConnection);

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
        /// Takes no argument, so whatever this sets is decided by the command, not by the caller;
        /// GetQcalCheckDate reads the date.
        /// </summary>
        public bool SetQcalCheckDate()
        {
            var command = new SetQcalCheckDateCommand(CurrentConnection);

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

        public int GetWorkListRecordsCount()
        {
            var command = new GetWorkListCountCommand(CurrentConnection);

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
        /// Passes both the single name and the array to the command, with null as its fourth
        /// argument; neither input is validated here.
        /// </summary>
        public bool SendWorkListRecords(string worklistName, string[] worklistNames)
        {
            var command = new SendWorklistCommand(CurrentConnection,worklistName, worklistNames, null);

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

        public bool SendCarListRecords(string[] carlist)
        {
            var command = new SendCarListCommand(CurrentConnection, carlist);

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
        public bool DeleteWorklistItems()
        {
            var command = new DeleteWorklistCommand(CurrentConnection);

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
        public bool DeleteCarlistItems()
        {
            var command = new DeleteCarlistCommand(CurrentConnection);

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
        /// One of the two commands that receive the correction flag from the constructor;
        /// GetMeasurementSpectro is the other.
        /// </summary>
        public AM3WorkList GetWorkList()
        {
            var command = new GetWorkListCommand(CurrentConnection, _disableByKmacCorrection);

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
        /// Returns only the command's bool; spectral values are fetched separately through
        /// GetMeasurementSpectro.
        /// </summary>
        public bool TakeMeasurement()
        {
            var command = new TakeMeasurementSpectroCommand(CurrentConnection);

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
        /// The result maps each GeometryCode to an array of doubles. Because the readonly
        /// correction flag is passed in, every spectral read from one driver instance uses the same
        /// setting.
        /// </summary>
        public Dictionary<GeometryCode, double[]> GetMeasurementSpectro()
        {
            var command = new GetMeasurementSpectroCommand(CurrentConnection, _disableByKmacCorrection);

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
        /// Set once in the constructor and read only by GetWorkList and GetMeasurementSpectro.
        /// </summary>
        private readonly bool _disableByKmacCorrection;
    }
}
