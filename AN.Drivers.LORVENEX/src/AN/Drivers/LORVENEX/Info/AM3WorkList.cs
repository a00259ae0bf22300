using System.Collections.Generic;
using System.Diagnostics;


namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Holds all properties of a single AM3 worklist
    /// </summary>
    [DebuggerDisplay("Name={WorkListName} => {Count} items.")]
    public class AM3WorkList : List<AM3WorkListRecord>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AM3WorkList" /> class.
        /// </summary>
        /// <param name="workListName">Name of the work list.</param>
        public AM3WorkList(string workListName)
        {
            // InstrumentID stays 0 with this constructor until internal code sets it.
            WorkListName = workListName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AM3WorkList" /> class.
        /// </summary>
        /// <param name="workListName">Name of the work list.</param>
        /// <param name="instrumentId">The instrument identifier.</param>
        public AM3WorkList(string workListName, int instrumentId)
        {
            WorkListName = workListName;
            InstrumentID = instrumentId;
        }

        /// <summary>
        /// Gets a work list record by its ID.
        /// </summary>
        /// <param name="record">The current or reset record.</param>
        /// <param name="worklistRecordId">The worklist record id.</param>
        /// <returns>
        ///   <c>true</c> if a record was fount, otherwise <c>false</c>
        /// </returns>
        public bool TryGetByWorklistRecordId(out AM3WorkListRecord record, int worklistRecordId)
        {
            // The out parameter has to be assigned before any return, so a miss leaves record
            // null.
            record = null;
            // Linear scan in list order. With duplicate IDs the first match wins, and an empty
            // list returns false.
            foreach (var item in this)
            {
                if (item.WorkListRecordID.Equals(worklistRecordId))
                {
                    record = item;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Gets the name of the work list.</summary>
        /// <value>The name of the work list.</value>
        public string WorkListName { get; private set; }

        /// <summary>
        /// Gets the instrument identifier.
        /// </summary>
        /// <value>The instrument identifier.</value>
        public int InstrumentID { get; internal set; }
    }
}
