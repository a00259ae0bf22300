#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using System;
using System.Linq;
using System.Globalization;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will received the camera settings from the instrument.
    /// </summary>
    public sealed class GetCameraSettingsCommand : SingleCommand, ICommandWithResult<CameraSettings>
    {
        #region Properties

        /// <summary>
        /// Thecamera settings.
        /// </summary>
        public CameraSettings Result { get; private set; }
        
        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetCameraSettings; } }
        
        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Retrieves the camera settings from the instrument."; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetCameraSettingsCommand(AN.Drivers.LORVENEX.BYKConnection instrument)
            : base(instrument, 50)
        {
            
        }
        
        #endregion

        #region Protected methods

        /// <summary>
        /// This method build the command that will be executed and returns the byte[] command object. This method is called by the Execute method.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetCommandObject()
        {
            return new byte[] { (byte)InstrumentCommands.GET_SYSTEM_SETTING, 0 };
        }

        /// <summary>
        /// Performs transformation of the command result into the approperiate result object and sets it as the command result.
        /// </summary>
        /// <param name="commandResult">Raw command result.</param>
        protected override void SetResult(string commandResult)
        {
            try
            {
                // At least seven integer fields are required; more are allowed and ignored.
                string[] commandSettingsStrings = commandResult.Split('\t');
                int[] commandSettings = new int[commandSettingsStrings.Length];
                for (int i = 0; i < commandSettings.Length; i++)
                {
                    commandSettings[i] = Convert.ToInt32(commandSettingsStrings[i], CultureInfo.InvariantCulture);
                }
                Result = new CameraSettings
                {
                    LimitEnabledForGeo15 = commandSettings[0] == 1,
                    LimitEnabledForGeo45 = commandSettings[1] == 1,
                    LimitEnabledForGeo75 = commandSettings[2] == 1,
                    LimitEnabledForDiff = commandSettings[3] == 1,
                    Geometry75Enabled = commandSettings[4] == 1,
                    ExposureTimeControl = commandSettings[5] == 1 ? ExposureTimeControl.Manual : ExposureTimeControl.Automatic,
                    DiffuseFilterEnabled = commandSettings[6] == 1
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
