/*
 * Fetches the instrument's on/off settings with one fixed request and maps the first ten
 * tab-separated integer fields of the reply onto an AM3InstrumentSettings.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetInstrumentSettingsCommand : SingleCommand, ICommandWithResult<AM3InstrumentSettings>
    {
        public override string CommandDescription
        { get { return "Retrieves the instrument settings from the instrument."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetInstrumentSettings; } }

        public GetInstrumentSettingsCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x0C, 0x00 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // Every field is converted to int, including any beyond the tenth, so one
                // non-numeric trailing field still fails the whole parse.
                var indicators = commandResult.Split(new[] { '\t' });
                var index = 0;
                // The array is sized from the reply, so its length varies while the mapping below
                // reads fixed positions 0 to 9.
                var settingsArray = new int[indicators.Length];
                foreach (var indicator in indicators)
                {
                    settingsArray[index] = Convert.ToInt32(indicator);
                    index++;
                }
                // Each flag is true only when its field is exactly 1, so a 2 reads as disabled. A
                // reply with fewer than ten fields throws an index error that becomes a
                // BYKCommandResultException.
                Result = new AM3InstrumentSettings
                             {
                                 LabCalculationEnabled = settingsArray[0] == 1,
                                 SpectroTemperatureCorrectionEnabled = settingsArray[1] == 1,
                                 BatteryCheckEnabled = settingsArray[2] == 1,
                                 SwitchOffTimeEnabled = settingsArray[3] == 1,
                                 SoundEnabled = settingsArray[4] == 1,
                                 PincontrolEnabled = settingsArray[5] == 1,
                                 AutoFireEnabled = settingsArray[6] == 1,
                                 DisplayValuesControlEnabled = settingsArray[7] == 1,
                                 InputNameControlEnabled = settingsArray[8] == 1,
                                 FlyerDetectionEnabled = settingsArray[9] == 1,
                             };
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #region Implementation of ICommandWithResult<out AM3InstrumentSettings>

        public AM3InstrumentSettings Result { get; private set; }

        #endregion
    }
}
