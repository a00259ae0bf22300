using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace AN.Drivers.LORVENEX.Info
{

    /// <summary>
    /// Holds all properties of a single worklist record
    /// </summary>
    [DebuggerDisplay("ID={WorkListRecordID},Name={Name},Carmake={Carmake},Coarseness={VisualCoarseness}")]
    public class AM3WorkListRecord
    {
        /// <summary>
        /// The capacity of 6 only presizes the dictionary; it does not limit the entry count.
        /// </summary>
        private readonly Dictionary<Enums.GeometryCode, double[]> _reflections =
            new Dictionary<Enums.GeometryCode, double[]>(6);

        /// <summary>
        /// Initializes a new instance of the <see cref="AM3WorkListRecord" /> class.
        /// </summary>
        public AM3WorkListRecord()
        {
        }

        /// <summary>
        /// Gets or sets the work list record identifier.
        /// </summary>
        /// <value>The work list record identifier.</value>
        public int WorkListRecordID { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Carmake.
        /// </summary>
        /// <value>The carmake.</value>
        public string Carmake { get; set; }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets the reflections.
        /// </summary>
        /// <value>The reflections.</value>
        public Dictionary<Enums.GeometryCode, double[]> Reflections
        {
            // Only the getter is exposed, so callers change the dictionary's contents, and every
            // caller shares this one instance.
            get { return _reflections; }
        }

        /// <summary>
        /// Gets the visual coarseness.
        /// </summary>
        /// <value>The visual coarseness.</value>
        public int VisualCoarseness { get; set; }
    }
}
