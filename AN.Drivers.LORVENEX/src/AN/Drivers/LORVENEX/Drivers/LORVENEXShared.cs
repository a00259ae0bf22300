/*
 * Wraps single instrument commands as driver methods that concrete drivers inherit, with
 * GetInstruments left abstract for them to supply. Each instance method creates a command bound to
 * CurrentConnection, raises the started event with that command's DriverCommand, runs Execute,
 * hands any exception to InvokeCommandExecutionFailed, then raises the finished event and returns
 * the command's Result. GetInstrumentSettings is the one instance method that runs two commands
 * and merges their results. The two static operation-mode methods take the connection from the
 * caller, raise no events, and rethrow BYKException as BYKCommandExecutionException.
 * CurrentConnection is the state all instance methods share, so it decides which instrument every
 * call below talks to.
 */
namespace AN.Drivers.LORVENEX.Drivers
{
    using System;
    using System.Collections.Generic;
    using Commands.BYKmac;
    using Commands.BYKShared;
    using Commands.Common;
    using Enums;
    using Exceptions;
    using Info;
    using Interfaces;

    /// <summary>
    ///     Basic driver for shared API calls between BYKmac and BYKplus, contains calls shared between both instruments
    /// </summary>
    public abstract class BYKShared : BaseDriver,IBYKDriver
    {
        /// <summary>
        /// Retrieves the instruments.
        /// When rescan is false it will return data from the last total scan
        /// rescan is false by default so driver first needs to be set to true at least once
        /// in single driver lifetime
        /// </summary>
        /// <param name="rescan">if set to <c>true</c> [rescan].</param>
        /// <returns></returns>
        public abstract IEnumerable<BYKConnection> GetInstruments(bool rescan = false);

        /// <summary>
        /// Gets the operation mode. For this to work properly you need to make sure that the Instrument has been scanned
        /// at least once
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public static OperationMode GetOperationMode(BYKConnection connection)
        {
            // This static helper takes an explicit connection rather than CurrentConnection, and
            // it raises none of the started, failed or finished events. Callers get failures only
            // through the thrown BYKCommandExecutionException.
            try
            {
                // The command is created inside the try block, so a BYKException thrown by its
                // constructor is wrapped the same way as one thrown by Execute.
                var command = new GetOperationModeCommand(connection);
                command.Execute();
                // This is reached only when Execute returns normally; a throwing Execute skips the
                // return and leaves through the catch or, for non-BYK exceptions, straight to the
                // caller.
                return command.Result;
            }
            catch (BYKException ex)
            {
                // Only BYKException is wrapped here, with GetOperationMode as the driver
                // command. Any other exception type passes through unchanged.
                throw new BYKCommandExecutionException(DriverCommand.GetOperationMode,
                                                       "Command could not be executed for this instrument", ex);
            }
        }

        /// <summary>
        /// Sets the operation mode of the instrument. This needs to be a Janus device in order to properly work
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operationMode">The operation mode.</param>
        /// <returns></returns>
        /// <exception cref="BYKCommandExecutionException"></exception>
        public static bool SetOperationMode(BYKConnection connection, OperationMode operationMode)
        {
            // Both commands are created before the try block, so an exception from either
            // constructor reaches the caller unwrapped, unlike in GetOperationMode, where
            // construction sits inside the try.
            var catalogNumberCommand = new GetCatalogNumberCommand(connection);
            var command = new SetOperationModeCommand(connection, operationMode);

            // The order inside the try matters: the catalog number is read and checked first, and
            // the mode write is sent only after that check passes.
            try
            {
                catalogNumberCommand.Execute();
                // Catalog gate: any other value, for example 6362, throws here, so
                // SetOperationModeCommand is never executed on that instrument. The thrown
                // BYKmacInstrumentException is wrapped by the catch below only if it is a
                // BYKException; otherwise it reaches the caller as is.
                if (catalogNumberCommand.Result != 6363)
                    throw new BYKmacInstrumentException("Setting operation mode is only supported on Janus device (Catalog number 6363)");

                // Sent on the same connection as the catalog read, and only when the result
                // equalled 6363.
                command.Execute();
            }
            catch (BYKException ex)
            {
                // The inner exception keeps the original cause, whichever of the catalog read, the
                // 6363 check or the mode write raised it, while the outer one reports
                // SetOperationMode as the driver command.
                throw new BYKCommandExecutionException(DriverCommand.SetOperationMode,
                                                       "Command could not be executed for this instrument", ex);
            }

            // The result is read outside the try block. On success it holds whatever
            // SetOperationModeCommand produced; every BYKException has already been rethrown
            // as a BYKCommandExecutionException before this point.
            return command.Result;
        }

        /// <summary>
        ///     Gets the instrument info.
        /// </summary>
        /// <returns></returns>
        public LORVENEXInstrument GetInstrumentInfo()
        {
            // Qualified with Commands.BYKShared so this exact GetInstrumentInfoCommand class is
            // used, not one from another imported namespace.
            var command = new Commands.BYKShared.GetInstrumentInfoCommand(CurrentConnection);
            // Listeners receive the command's own DriverCommand value before anything is sent, so
            // they can tell which instrument command is about to run.
            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                // Apart from GetInstrumentSettings, each instance method in this class repeats
                // this shape: one command on CurrentConnection, Execute inside a try, and any
                // exception passed to InvokeCommandExecutionFailed.
                command.Execute();
            }
            catch (Exception ex)
            {
                // Catches every Exception type, not only BYKException, and does not rethrow here;
                // whether a caller ever sees the exception depends on what
                // InvokeCommandExecutionFailed does with it.
                InvokeCommandExecutionFailed(ex);
            }
            // Placed after the try/catch rather than in a finally: it runs after success, and
            // after a failure only if InvokeCommandExecutionFailed returns normally. If that call
            // throws, the finished event is skipped.
            InvokeCommandExecutionFinished();
            // When Execute failed and nothing escaped the catch, this returns whatever Result
            // holds after the failed Execute, so callers cannot tell success from failure by the
            // return value alone.
            return command.Result;


        }

        /// <summary>
        ///     Gets the version info.
        /// </summary>
        /// <returns></returns>
        public LORVENEXVersionInfo GetVersionInfo()
        {
            // Qualified with Commands.Common, so the version read uses the common command rather
            // than a BYKShared or BYKmac one.
            var command = new Commands.Common.GetVersionInfoCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);

            try
            {
                // A failure here is reported through InvokeCommandExecutionFailed, not thrown from
                // this line to the caller.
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
        ///     Gets the instrument date time.
        /// </summary>
        /// <returns></returns>
        public DateTime GetInstrumentDateTime()
        {
            // Qualified with Commands.BYKmac, so this BYKmac date-time command is sent to
            // whichever instrument CurrentConnection points at.
            var command = new Commands.BYKmac.GetInstrumentDateTimeCommand(CurrentConnection);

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
        ///     Gets the instrument settings.
        /// </summary>
        /// <returns></returns>
        public InstrumentSettings GetInstrumentSettings()
        {
            // Both commands use CurrentConnection, but only the settings command's DriverCommand
            // goes to the started event, so listeners see the two reads as one operation.
            var command = new GetInstrumentSettingsCommand(CurrentConnection);
            var pinControlCommand = new GetPinControlCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);

            try
            {
                command.Execute();
                // Runs second, after the settings read; if the settings read throws, this read is
                // skipped and the catch handles the first failure.
                pinControlCommand.Execute();
                // Copies the pin-control flag onto the settings object, so the returned
                // InstrumentSettings carries both reads. This relies on command.Result being set
                // by the first Execute.
                command.Result.PincontrolEnabled = pinControlCommand.Result;
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }

            InvokeCommandExecutionFinished();

            // If the pin-control read failed, the settings object is returned without
            // PincontrolEnabled taken from the instrument.
            return command.Result;
        }

        /// <summary>
        ///     Gets the LED voltages.
        /// </summary>
        /// <returns></returns>
        public BYKmacLEDVoltages GetLEDVoltages()
        {
            // The LED voltages come back as one BYKmacLEDVoltages object built by the command.
            var command = new GetLEDVoltagesCommand(CurrentConnection);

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
        ///     Gets the LED temperatures.
        /// </summary>
        /// <returns></returns>
        public double[] GetLEDTemperatures()
        {
            // The array and its length come from the command; this method does not check how many
            // temperatures were returned.
            var command = new GetLEDTemperaturesCommand(CurrentConnection);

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
        ///     Gets the surface temperature actual.
        /// </summary>
        /// <returns></returns>
        public double GetSurfaceTemperatureActual()
        {
            // Reads the current surface temperature; GetSurfaceTemperatureLastMeasurement below
            // reads the value stored with the last measurement through a separate command.
            var command = new GetSurfaceTemperatureActualCommand(CurrentConnection);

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
        ///     Gets the unit temperature actual.
        /// </summary>
        /// <returns></returns>
        public double GetUnitTemperatureActual()
        {
            // Same pattern for the unit temperature; its last-measurement counterpart is
            // GetUnitTemperatureLastMeasurement.
            var command = new GetUnitTemperatureActualCommand(CurrentConnection);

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
        ///     Gets the unit temperature last measurement.
        /// </summary>
        /// <returns></returns>
        public double GetUnitTemperatureLastMeasurement()
        {
            var command = new GetUnitTemperatureLastMeasurementCommand(CurrentConnection);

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
        ///     Gets the surface temperature last measurement.
        /// </summary>
        /// <returns></returns>
        public double GetSurfaceTemperatureLastMeasurement()
        {
            var command = new GetSurfaceTemperatureLastMeasurementCommand(CurrentConnection);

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
        ///     Gets the calibration information.
        /// </summary>
        /// <returns></returns>
        public BYKmacCalibrationInfo GetCalibrationInfo()
        {
            // GetCalibrationDetailsCommand supplies the BYKmacCalibrationInfo; no parameters are
            // sent.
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
        ///     Calibrates the pins.
        /// </summary>
        /// <returns></returns>
        public bool CalibratePins()
        {
            // The calibration methods return the command's bool, which is also what a caller gets
            // back after a failure that InvokeCommandExecutionFailed did not rethrow.
            var command = new CalibratePinsCommand(CurrentConnection);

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
        ///     Calibrates the camera.
        /// </summary>
        /// <returns></returns>
        public bool CalibrateCamera()
        {
            // CalibrateCamera sends CalibrateCameraWhiteCommand; no other camera calibration
            // command is used by this method.
            var command = new CalibrateCameraWhiteCommand(CurrentConnection);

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
        ///     Calibrates the spectro white.
        /// </summary>
        /// <returns></returns>
        public bool CalibrateSpectroWhite()
        {
            // The white and black spectro calibrations are separate methods with separate
            // commands; this method does not order them.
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

        /// <summary>
        ///     Calibrates the spectro black.
        /// </summary>
        /// <returns></returns>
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

        /// <summary>
        ///     Checks the cyan measurement.
        /// </summary>
        /// <returns></returns>
        public bool CheckCyanMeasurement()
        {
            // Returns the command's bool from the cyan check; the cyan reference Lab values are
            // read separately by GetCyanLabReferences.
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

        /// <summary>
        ///     Gets the cyan lab references.
        /// </summary>
        /// <returns></returns>
        public BYKmacCyanLabReferences GetCyanLabReferences()
        {
            var command = new GetCyanReferenceLabCommand(CurrentConnection);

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
        /// The result is returned through the IQCalFlags interface, so the concrete type is chosen
        /// by GetQcalFlagsCommand.
        /// </summary>
        public IQCalFlags GetQCalFlags()
        {
            var command = new GetQcalFlagsCommand(CurrentConnection);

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
        ///     Sets the qcal flags.
        /// </summary>
        /// <returns></returns>
        public bool SetQCalFlags()
        {
            // Takes no flag values: the command is built from the connection alone, so what it
            // writes is decided inside SetQcalFlagsCommand.
            var command = new SetQcalFlagsCommand(CurrentConnection);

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
        ///     Sets the date time.
        /// </summary>
        /// <param name="datetime">The datetime.</param>
        /// <returns></returns>
        public bool SetInstrumentDateTime(DateTime datetime)
        {
            // The DateTime is handed to the command as given; this method does no time-zone
            // conversion or range check.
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

        /// <summary>
        ///     Gets the pin check status.
        /// </summary>
        /// <returns></returns>
        public bool GetPinCheckStatus()
        {
            // Bool result of the pin check status read; it is a separate command from
            // GetPinControlCommand used in GetInstrumentSettings.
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
        ///     Sets the sound enabled.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public bool SetSoundEnabled(bool enable)
        {
            // The enable flag goes to the command unchanged; the bool returned is the command's
            // result, not the new sound state.
            var command = new SetSoundEnabledCommand(CurrentConnection, enable);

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
        ///     Configures the outlier setting.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <returns></returns>
        public bool ConfigureOutlierSetting(OutlierSettings setting)
        {
            // Writes take OutlierSettings while GetOutlierSetting returns BYKmacOutlierSettings,
            // so a read value cannot be passed straight back here without conversion.
            var command = new SetOutlierSettingsCommand(CurrentConnection, setting);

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
        ///     Gets the outlier setting.
        /// </summary>
        /// <returns></returns>
        public BYKmacOutlierSettings GetOutlierSetting()
        {
            var command = new GetOutlierSettingsCommand(CurrentConnection);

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
        ///     Configures the ambient light limit.
        /// </summary>
        /// <param name="ambientLightLimit">The ambient light limit.</param>
        /// <returns></returns>
        public bool ConfigureAmbientLightLimit(AmbientLightLimit ambientLightLimit)
        {
            // Read and write both use AmbientLightLimit, so a value from GetAmbientLightLimit can
            // be passed back unchanged.
            var command = new SetAmbientLightLimitCommand(CurrentConnection, ambientLightLimit);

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
        ///     Gets the ambient light limit.
        /// </summary>
        /// <returns></returns>
        public AmbientLightLimit GetAmbientLightLimit()
        {
            var command = new GetAmbientLightLimitCommand(CurrentConnection);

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
        ///     Resets the defaults.
        /// </summary>
        /// <returns></returns>
        public bool ResetDefaults()
        {
            // No arguments: which settings return to their defaults is decided by
            // ResetInstrumentCommand and the instrument.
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
        ///     Sets the switch off time.
        /// </summary>
        /// <param name="seconds">The seconds.</param>
        /// <returns></returns>
        public bool SetSwitchOffTime(int seconds = 0)
        {
            // With no argument the default of 0 seconds is sent; negative or very large values are
            // not checked here and go to the command as given.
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
        ///     Sets the pin control.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public bool SetPinControl(bool enable)
        {
            // Writes the flag that GetInstrumentSettings reads back into PincontrolEnabled via
            // GetPinControlCommand.
            var command = new SetPinControlCommand(CurrentConnection, enable);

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
        ///     Sets the display values control.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public bool SetDisplayValuesControl(bool enable)
        {
            // The enable flag is passed to SetDisplayValuesControlCommand without checks.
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

        /// <summary>
        ///     Sets the input sample name control.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public bool SetInputSampleNameControl(bool enable)
        {
            // The sample-name setting is written through SetInputNameControlCommand.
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

        /// <summary>
        ///     Sets the automatic fire control.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public bool SetAutoFireControl(bool enable)
        {
            // The enable flag is passed to SetAutofireCommand; the returned bool is that command's
            // result.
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

        /// <summary>
        ///     Enables the disable camera angle75.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public bool EnableDisableCameraAngle75(bool enable)
        {
            // One method covers both directions: true and false go to the same command, which
            // encodes the choice.
            var command = new EnableDisableCameraAngle75Command(CurrentConnection, enable);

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
        ///     Gets the catalog number.
        /// </summary>
        /// <returns></returns>
        public int GetCatalogNumber()
        {
            // Instance counterpart of the catalog read in SetOperationMode: it uses
            // CurrentConnection and raises the events, where SetOperationMode uses the caller's
            // connection and compares the same result with 6363.
            var command = new GetCatalogNumberCommand(CurrentConnection);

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
        ///     Determines whether [has power led for angle75 installed].
        /// </summary>
        /// <returns></returns>
        public bool HasPowerLEDForAngle75Installed()
        {
            // Reports whether the 75-degree power LED is installed; EnableDisableCameraAngle75
            // does not call this first.
            var command = new GetHasPowerLed75AngleCommand(CurrentConnection);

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
        ///     Sets the mac beth mode.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public bool SetMacBethMode(bool enable)
        {
            // The enable flag is passed to SetMacBethModeCommand as given.
            var command = new SetMacBethModeCommand(CurrentConnection, enable);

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
        /// Returns a dictionary keyed by CameraGeometry with an int per entry; which geometries
        /// appear is up to the command.
        /// </summary>
        public Dictionary<CameraGeometry, int> GetCameraExposureSettings()
        {
            var command = new GetCameraExposureSettingsCommand(CurrentConnection);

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
        /// This method keeps no reference to the returned Bitmap, which is IDisposable, so
        /// disposing it is left to the caller.
        /// </summary>
        public System.Drawing.Bitmap GetDarkImage()
        {
            var command = new GetDarkImageCommand(CurrentConnection);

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
        /// Gets the last image.
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Bitmap GetLastImage()
        {
            // Same ownership as GetDarkImage: the returned Bitmap is not disposed here.
            var command = new GetLastImageCommand(CurrentConnection);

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
        /// The geometry picks which image TakeImageCommand captures; one Bitmap is returned per
        /// call.
        /// </summary>
        public System.Drawing.Bitmap TakeImageForGeometry(CameraGeometry geometry)
        {
            var command = new TakeImageCommand(CurrentConnection, geometry);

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
        /// Returns only the command's bool; no images come back from this method itself.
        /// </summary>
        public bool TakeAllImages()
        {
            var command = new TakeAllImagesCommand(CurrentConnection);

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
        /// GetCameraFlags returns a CameraSettings object read by GetCameraSettingsCommand.
        /// </summary>
        public  CameraSettings GetCameraFlags()
        {
            var command = new GetCameraSettingsCommand(CurrentConnection);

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
        /// The TextureData object is produced by GetTextureDataCommand on CurrentConnection.
        /// </summary>
        public TextureData GetTextureData()
        {
            var command = new GetTextureDataCommand(CurrentConnection);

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
        /// Sends TakeMeasurementSpectroCommand and returns only its bool; GetMeasurementSpectro and
        /// GetMeasurementUncorrectedSpectro are the methods here that return spectral arrays.
        /// </summary>
        public bool TakeMeasurementColor()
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
        /// Same as TakeMeasurementColor but through TakeMeasurementSpectroTextureCommand, which
        /// covers texture as well.
        /// </summary>
        public bool TakeMeasurementColorAndTexture()
        {
            var command = new TakeMeasurementSpectroTextureCommand(CurrentConnection);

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
        /// Returns one double[] per GeometryCode; the set of keys and array lengths come from the
        /// command.
        /// </summary>
        public Dictionary<GeometryCode, double[]> GetMeasurementSpectro()
        {
            var command = new GetMeasurementSpectroCommand(CurrentConnection);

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
        /// Same result shape as GetMeasurementSpectro, read through the uncorrected-spectro command
        /// instead.
        /// </summary>
        public Dictionary<GeometryCode, double[]> GetMeasurementUncorrectedSpectro()
        {
            var command = new GetMeasurementUncorrectedSpectroCommand(CurrentConnection);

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
        /// Returns the Lab values of the last measurement as a BYKmacLabValues object.
        /// </summary>
        public BYKmacLabValues GetLastMeasurementLabValues()
        {
            var command = new GetLastMeasurementLabCommand(CurrentConnection);

            InvokeCommandExecutionStarted(command.DriverCommand);

            try
            {
                command.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex );
            }

            InvokeCommandExecutionFinished();

            return command.Result;
        }
    }
}
