/*
 * Maps the instrument's battery reply to voltage, percentage and a charge state.
 */
using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetBatteryCommandData :BaseCommandData
    {
        public override string Cmd { get; set; } = "ser";

        public float Volts { get; set; }
        public decimal Percent { get; set; }
        /// <summary>
        /// Stays Unknown when the reply has no state field.
        /// </summary>
        public BatteryStatus State { get; set; } = BatteryStatus.Unknown;

        public override string ToString()
        {
            return $"cmd: {Cmd}, Volts: {Volts}, Percent {Percent}, State {State})";

        }
    }
}
