using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// A found instrument; the port settings are those the probe reached it with.
    /// </summary>
    public class VariableConnection : IVariableConnection
    {
        public ISetupInformation InstrumentSetupInformation { get; }

        public IVariablePortSettings PortSettings => InstrumentSetupInformation.PortSettings;

        public VariableConnection(ISetupInformation setupInformation)
        {
            InstrumentSetupInformation = setupInformation;
        }

        public override string ToString()
        {
            return $"{InstrumentSetupInformation} on {PortSettings}";
        }
    }
}
