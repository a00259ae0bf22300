namespace AN.Drivers.Variable.Enums
{
    // Values according to interface document 5530000001029 F
    public enum BatteryStatus
    {
        Unknown = -1, // Not part of document. Introduced by us
        /// <summary>
        /// Members after NotCharging count up from 0. Inserting a member would shift every value
        /// after it.
        /// </summary>
        NotCharging = 0,
        Charging,
        ChargeComplete,
        Bad,
        NotCharged
    }
}
