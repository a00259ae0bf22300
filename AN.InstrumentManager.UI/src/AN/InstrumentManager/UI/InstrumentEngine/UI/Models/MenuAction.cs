using System;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.Models
{
    /// <summary>
    /// Model for menu actions
    /// </summary>
    public class MenuAction
    {
        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        public Action Action { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the menu action  is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if disabled; otherwise, <c>false</c>.
        /// </value>
        public bool Disabled { get; set; }
    }
}
