using AN.Drivers.Variable.Commands.CommandData;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// Turns an item of a worklist reply (get, delete, set) into a record without measurement.
    /// </summary>
    internal static class WorklistItemConverter
    {
        public static WorklistRecord ConvertToWorklistRecord(WorklistGetCommandData.WorklistItem item)
        {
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
    }
}
