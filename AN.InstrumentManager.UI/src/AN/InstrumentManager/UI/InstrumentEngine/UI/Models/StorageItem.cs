namespace AN.InstrumentManager.UI.InstrumentEngine.UI.Models
{
    /// <summary>
    /// Model for storage item
    /// </summary>
    public class StorageItem
    { 
        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show image].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show image]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowImage { get; set; }
    }
}
