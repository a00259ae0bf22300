namespace AN.InstrumentManager.UI.Stores.Instrument.Actions
{
    /// <summary>
    /// Set Rennedor 2 Migration status as an action for a reducer.
    /// </summary>
    public class SetRennedorMigrationStatus
    {
        /// <summary>
        /// Holds Rennedor Migration Status flag.
        /// </summary>
        public readonly bool Status;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetRennedorMigrationStatus"/> class.
        /// </summary>
        /// <param name="status">Set the Rennedor Migration Status flag.</param>
        public SetRennedorMigrationStatus(bool status)
        {
            // Status is readonly and set only here, so the value a reducer reads is always the one
            // this action was created with.
            Status = status;
        }
    }
}
