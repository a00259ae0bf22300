#region using

using AN.InstrumentManager.Common.Contracts;
using System;

#endregion using

namespace AN.InstrumentManager.Common.EventArgs
{
    /// <summary>
    /// Class InstrumentEventArgs.
    /// </summary>
    public class InstrumentEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets or sets the instrument.
        /// </summary>
        /// <value>The instrument.</value>
        public IInstrument Instrument { get; set; }

        /// <summary>
        /// Gets or sets the instrument driver.
        /// </summary>
        /// <value>The instrument driver.</value>
        public IInstrumentDriver InstrumentDriver { get; set; }
    }
}
