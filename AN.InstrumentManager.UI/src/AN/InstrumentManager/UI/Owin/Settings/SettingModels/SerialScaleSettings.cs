#nullable disable
namespace AN.InstrumentManager.UI.Owin.Settings.SettingModels
{
    /// <summary>
    /// Scale connection settings; Brand picks the Mettler or RENNEDOR7500 driver.
    /// </summary>
    public class SerialScaleSettings
    {
        public string ComPort { get; set; }

        public string TcpAddress { get; set; }

        public int TcpPort { get; set; }

        public bool UseSerialScale { get; set; }

        public bool UseStub { get; set; }

        public string Brand { get; set; }

        public bool UseDisconnected { get; set; }
    }
}
