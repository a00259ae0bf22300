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
    /// This command will received the instrument settings from the instrument.
    /// </summary>
    public sealed class GetInstrumentSettingsCommand : SingleCommand, ICommandWithResult<InstrumentSettings>
    {
        #region Properties

        /// <summary>
        /// The result of the command that was executed.
        /// </summary>
        public InstrumentSettings Result { get; private set; }
        
        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetInstrumentSettings; } }

        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Retrieves the instrument settings from the instrument."; } }
 
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetInstrumentSettingsCommand(AN.Drivers.LORVENEX.BYKConnection instrument)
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
            // The SET_USER code is used here to read the settings back from the device.
            return new byte[] { (byte)InstrumentCommands.SET_USER, 0 };
        }

        /// <summary>
        /// Performs transformation of the command result into the approperiate result object and sets it as the command result.
        /// </summary>
        /// <param name="commandResult">Raw command result.</param>
        protected override void SetResult(string commandResult)
        {
            try
            {
                string[] commandSettingsStrings = commandResult.Split('\t');
                int[] commandSettings = new int[commandSettingsStrings.Length];
                // At least fifteen fields are required. The parse uses the current culture, unlike
                // the other settings command.
                for (int i = 0; i < commandSettings.Length; i++)
                {
                    commandSettings[i] = Convert.ToInt32(commandSettingsStrings[i]);
                }
                Result = new InstrumentSettings
                    {
                        LabCalculationEnabled = commandSettings[0] == 1,
                        SpectroTemperatureCorrectionEnabled = commandSettings[1] == 1,
                        BatteryCheckEnabled = commandSettings[2] == 1,
                        SwitchOffTimeEnabled = commandSettings[3] == 1,
                        SoundEnabled = commandSettings[4] == 1,
                        StrayLightCompensationEnabled = commandSettings[5] == 1,
                        MacBethCalculationEnabled = commandSettings[6] == 1,
                        PincontrolEnabled = commandSettings[7] == 1,
                        SpectroWithCameraEnabled = commandSettings[8] == 1,
                        PinCountControl = commandSettings[9],
                        CameraTemperatureCorrectionEnabled = commandSettings[10] == 1,
                        AutoFireEnabled = commandSettings[11] == 1,
                        DisplayValuesControlEnabled = commandSettings[12] == 1,
                        InputNameControlEnabled = commandSettings[13] == 1,
                        FlyerDetectionEnabled = commandSettings[14] == 1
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
