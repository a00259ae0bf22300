using System.Collections.Generic;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.Models
{
    /// <summary>
    /// Model for instruments
    /// </summary>
    public class Instrument
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets the menu actions.
        /// </summary>
        /// <value>
        /// The menu actions.
        /// </value>
        public IEnumerable<MenuAction> MenuActions { get; set; }
    }
}
