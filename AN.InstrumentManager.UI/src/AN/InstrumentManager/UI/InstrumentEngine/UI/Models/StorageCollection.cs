using System.Collections.Generic;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.Models
{
    /// <summary>
    /// Model for storage item
    /// </summary>
    public class StorageCollection
    {
        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public IEnumerable<StorageItem> Items { get; set; }
    }
}
