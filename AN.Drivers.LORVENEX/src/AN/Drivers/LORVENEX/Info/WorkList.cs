using System.Collections.Generic;
using System.Diagnostics;


namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Holds all properties of a single worklist
    /// </summary>
    [DebuggerDisplay("Name={WorkListName} => {Count} items.")]
    public class WorkList : List<WorkListRecord>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkList" /> class.
        /// </summary>
        /// <param name="workListName">Name of the work list.</param>
        public WorkList(string workListName)
        {
            // InstrumentID stays 0 unless the two-argument constructor or internal code sets it.
            WorkListName = workListName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkList" /> class.
        /// </summary>
        /// <param name="workListName">Name of the work list.</param>
        /// <param name="instrumentId">The instrument identifier.</param>
        public WorkList(string workListName, int instrumentId)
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
        public bool TryGetByWorklistRecordId(out WorkListRecord record, int worklistRecordId)
        {
            // Assigned first so that the out parameter is null on every path that finds nothing.
            record = null;
            // The first record with a matching ID wins, and later duplicates can never be found.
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
