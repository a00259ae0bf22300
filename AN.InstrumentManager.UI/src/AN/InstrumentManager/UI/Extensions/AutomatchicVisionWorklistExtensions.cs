/*
 * Converts worklists field by field between the AutomatchicVision driver's form and the program's
 * form. Records keep their id, name, car make, color code and coarseness in both directions.
 */
using System.Linq;
using AN.InstrumentManager.Common.DataEntities;
using ColorResearch.Drivers.AutomatchicVision;

namespace AN.InstrumentManager.UI.Extensions
{
    public static partial class WorklistExtensions
    {
        /// <summary>
        /// The AMV worklist as the program keeps worklists; a measured record carries its
        /// reflections per angle.
        /// </summary>
        public static Worklist ToInternal(this AutomatchicVisionWorklist worklist)
        {
            // A null worklist maps to null instead of throwing.
            if (worklist == null)
            {
                return null;
            }

            // Records read from the instrument are marked Synchronized. CoarsenessDefined is true
            // for any coarseness of 0 or more, so -1 gives false. Each measurement is marked
            // successful and takes its record's name, and every reflection entry becomes a
            // Reflection whose key is the geometry code.
            return new Worklist
            {
                WorklistName = worklist.Name,
                WorklistRecords = worklist.Records.Select(r => new WorklistRecord
                {
                    WorklistRecordID = r.Id,
                    Name = r.Name,
                    Carmake = r.Carmake,
                    ColorCode = r.ColorCode,
                    Coarseness = r.Coarseness,
                    CoarsenessDefined = r.Coarseness >= 0,
                    Synchronized = true,
                    Measured = r.Measured,
                    Measurement = r.Measurement == null ? null : new MeasurementDataWrapper
                    {
                        Name = r.Name,
                        TimeStamp = r.Measurement.TimeStamp,
                        SerialNumber = r.Measurement.SerialNumber,
                        CalibrationStatus = r.Measurement.CalibrationValid,
                        SurfaceTemperature = r.Measurement.SurfaceTemperature,
                        Successfull = true,
                        Reflections = r.Measurement.Reflections
                            .Select(angle => new Reflection { GeometryCode = angle.Key, ReflectionValues = angle.Value })
                            .ToList()
                    }
                }).ToList()
            };
        }

        /// <summary>
        /// The records to send to the AMV; measurements stay behind, the instrument makes them.
        /// </summary>
        public static AutomatchicVisionWorklist ToAutomatchicVisionWorkList(this Worklist worklist)
        {
            // Unlike ToInternal, this has no null check, so the worklist and its record list must
            // be set. The Measured, Synchronized and CoarsenessDefined values are not carried
            // over.
            return new AutomatchicVisionWorklist
            {
                Name = worklist.WorklistName,
                Records = worklist.WorklistRecords.Select(r => new AutomatchicVisionWorklistRecord
                {
                    Id = r.WorklistRecordID,
                    Name = r.Name,
                    Carmake = r.Carmake,
                    ColorCode = r.ColorCode,
                    Coarseness = r.Coarseness
                }).ToList()
            };
        }
    }
}
