namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using System;
    using System.Diagnostics;

    using Base;

    using AN.Drivers.LORVENEX.Drivers;
    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;

    /// <summary>
    /// Performs a thickness calibration.
    /// </summary>
    public sealed class CalibrateThicknessCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region Fields (2)

        private readonly CalibrationThicknessMode _calibrationThicknessMode;

        private readonly ThicknessMode _thicknessMode;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrateThicknessCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="thicknessMode">The thickness mode.</param>
        /// <param name="calibrationThicknessMode">The calibration thickness mode.</param>
        public CalibrateThicknessCommand(BYKConnection instrument, ThicknessMode thicknessMode, CalibrationThicknessMode calibrationThicknessMode)
            : base(instrument, 50)
        {
            _thicknessMode = thicknessMode;
            _calibrationThicknessMode = calibrationThicknessMode;
        }

        #endregion Constructors

        #region Properties (3)

        public override string CommandDescription
        {
            get
            {
                return "Performs thickness calibration on the device.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.CalibrateThickness;
            }
        }

        public bool Result
        {
            get;
            private set;
        }
        #endregion Properties

        #region Methods (2)

        // Public Methods (1) 

        public override void Execute()
        {
            var connectionIndex = 0;

            var sw = DateTime.Now.Ticks;
            try
            {
                Open(ref connectionIndex);

                // Calibration runs first and its status is read afterwards with command 57, so the
                // order must stay.
                NativeWrapper.ExecuteSimpleFmtCommand(connectionIndex, new byte[] { 56, (byte)_thicknessMode, (byte)_calibrationThicknessMode }, CommandTrials);
                var result = NativeWrapper.ExecuteFmtCommand(connectionIndex, new byte[] { 57 }, 50);
                SetResult(result);
            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                Close(connectionIndex);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - sw).TotalSeconds));
            }
        }

        // Private Methods (1) 

        /// <summary>
        /// Reads the calibration status returned by command 57; the thickness status is the
        /// fourth tab separated field for thickness mode 0 and the fifth field otherwise.
        /// </summary>
        /// <param name="commandResult">The command result.</param>
        /// <exception cref="BYKCommandResultException"></exception>
        private void SetResult(string commandResult)
        {
            try
            {
                if (commandResult == null)
                {
                    return;
                }

                var s = commandResult.Split('\t');

                // With four or fewer fields Result stays false, and a null reply does the same.
                if (s.Length <= 4)
                {
                    return;
                }

                // Mode 0 checks the fourth field and other modes the fifth; "0" means the
                // calibration succeeded.
                if ((byte)_thicknessMode == 0)
                {
                    Result = s[3] == "0";
                }
                else
                {
                    Result = s[4] == "0";
                }
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion Methods
    }
}
