/*
 * Instrument enable flags plus a names string, mapped to and from local settings by
 * SettingsMapper. ToString writes every value on its own line, and starts with a newline, so the
 * first value also begins on a fresh line.
 */
#nullable disable
namespace AN.InstrumentManager.UI.Owin.Settings.SettingModels
{
    public class Instruments
    {
        public bool UseAM6I { get; set; }

        public bool UseAMV { get; set; }

        public bool UseAMX { get; set; }

        public bool UseFractal { get; set; }

        public string InstrumentsNames { get; set; }

        public bool UseStub { get; set; }

        public override string ToString()
        {
            return $"\nAM6I: {UseAM6I}" +
                   $"\nAMV: {UseAMV}" +
                   $"\nAMX: {UseAMX}," +
                   $"\nFractal: {UseFractal}" +
                   $"\nInstrumentNames: {InstrumentsNames}" +
                   $"\nStub: {UseStub}";
        }
    }
}
