namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Value object for AM3CarListRecord.
    /// </summary>
    public class AM3CarListRecord
    {
        /// <summary>
        /// Note the argument order: the id comes first and the name second, the reverse of the
        /// order in which the properties are assigned.
        /// </summary>
        public AM3CarListRecord(int id, string name)
        {
            RecordName = name;
            RecordNoId = id;
        }
        /// <summary>
        /// Gets the car list record id.
        /// </summary>
        public int RecordNoId { get; set; }

        /// <summary>
        /// Gets the car list record name.
        /// </summary>
        public string RecordName { get; set; }
    }
}
