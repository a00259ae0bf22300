using AN.InstrumentManager.Common.Enums;
using System.Collections.Generic;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.Models
{
    /// <summary>
    /// Model for instrument categorie
    /// </summary>
    public class InstrumentCategory
    {
        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the state of the connection.
        /// </summary>
        /// <value>
        /// The state of the connection.
        /// </value>
        public ConnectionStateError? ConnectionStateError { get; set; }

        /// <summary>
        /// Gets or sets the instruments.
        /// </summary>
        /// <value>
        /// The instruments.
        /// </value>
        public IEnumerable<Instrument> Instruments { get; set; }

        /// <summary>
        /// Gets or sets the menu actions.
        /// </summary>
        /// <value>
        /// The menu actions.
        /// </value>
        public IEnumerable<MenuAction> MenuActions { get; set; }
    }
}
