/*
 * One worklist entry with its id, position, name, two labels and an optional measurement. The
 * setters are internal, so only this assembly fills it.
 */
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Interfaces;
using AN.Serialization.Instruments.Variable;

namespace AN.Drivers.Variable.Info
{
    public class WorklistRecord : IWorklistRecord
    {
        public int Id { get; internal set; }
        public int Order { get; internal set; }
        public string Name { get; internal set; }
        public string Label1 { get; internal set; }
        public string Label2 { get; internal set; }
        public bool HasMeasurement { get; internal set; }
        public AmxMeasurement Measurement { get; internal set; }

        /// <summary>
        /// Item data only; a measurement the item has is downloaded separately.
        /// </summary>
        internal static WorklistRecord CreateFromCommandDataItem(WorklistGetItemResultCommandData item)
        {
            // Measurement is left null here. The reply's numeric flag maps to HasMeasurement by
            // treating any nonzero value as true: 1 or 2 gives true, 0 gives false. Id and Order
            // are copied as received.
            return new WorklistRecord
            {
                Id = item.Id,
                Order = item.Order,
                Name = item.Name,
                Label1 = item.Label1,
                Label2 = item.Label2,
                HasMeasurement = item.HasMeasurement != 0
            };
        }

        public override string ToString()
        {
            return $"{Id} ({Order}): {Name} [{Label1}, {Label2}], measured: {HasMeasurement}";
        }
    }
}
