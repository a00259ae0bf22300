/*
 * Prepares a program worklist for an instrument. ConvertToASCII passes the worklist name and each
 * record's name, make and colour code through the ToASCII helper. CompleteWorklistWithDefault
 * hands the worklist to WorklistHelper.
 */
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.UI.Helpers;

namespace AN.InstrumentManager.UI.Extensions
{
    public static partial class WorklistExtensions
    {
        /// <summary>
        /// A copy of the worklist whose names and codes hold ASCII characters only, as the
        /// instruments store them.
        /// </summary>
        public static Worklist ConvertToASCII(this Worklist worklist)
        {
            if (worklist == null)
            {
                return null;
            }

            // The conversion writes into the result of Clone, not into the worklist passed in.
            var converted = (Worklist)worklist.Clone();
            converted.WorklistName = converted.WorklistName.ToASCII();

            // A null record list skips the loop, and the returned worklist keeps its null list.
            foreach (var record in converted.WorklistRecords ?? new System.Collections.Generic.List<WorklistRecord>())
            {
                record.Name = record.Name.ToASCII();
                record.Carmake = record.Carmake.ToASCII();
                record.ColorCode = record.ColorCode.ToASCII();
            }

            return converted;
        }

        public static Worklist CompleteWorklistWithDefault(this Worklist worklist)
        {
            return WorklistHelper.CompleteWorklistWithDefault(worklist);
        }
    }
}
