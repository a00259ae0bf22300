/*
 * Converts a worklist read from the variable-instrument driver into the program's own Worklist,
 * one WorklistRecord per driver record. The worklist's serial number is stamped on every record
 * and every measurement. A measurement is copied only when the record reports one, and its
 * reflections become one Reflection per angle.
 */
using System.Linq;
using AN.InstrumentManager.Common.DataEntities;
using IVariableWorklist = AN.Drivers.Variable.Interfaces.IWorklist;

namespace AN.InstrumentManager.UI.Extensions
{
    public static partial class WorklistExtensions
    {
        /// <summary>
        /// The AMX worklist as the program keeps worklists: the two item labels are the car make
        /// and the colour code (the labels the driver sets), and a measured item carries its
        /// reflections per angle.
        /// </summary>
        public static Worklist ToInternal(this IVariableWorklist worklist)
        {
            // A null driver worklist yields null rather than an empty Worklist, so callers must
            // check the result.
            if (worklist == null)
            {
                return null;
            }

            // Every record gets Coarseness -1 and is marked synchronized, and every copied
            // measurement is marked successful. Measurement stays null when HasMeasurement is
            // false or the driver gave no measurement. A null reflection list becomes an empty
            // one, so a measured record with no angles ends up with zero Reflections.
            return new Worklist
            {
                InstrumentID = worklist.SerialNumber,
                WorklistRecords = worklist.Select(r => new WorklistRecord
                {
                    WorklistRecordID = r.Id,
                    InstrumentID = worklist.SerialNumber,
                    Name = r.Name,
                    Carmake = r.Label1,
                    ColorCode = r.Label2,
                    Coarseness = -1,
                    Synchronized = true,
                    Measured = r.HasMeasurement,
                    Measurement = !r.HasMeasurement || r.Measurement == null ? null : new MeasurementDataWrapper
                    {
                        Name = r.Name,
                        TimeStamp = r.Measurement.Date,
                        SerialNumber = worklist.SerialNumber,
                        CalibrationStatus = r.Measurement.Instrument?.Calibrated,
                        SurfaceTemperature = r.Measurement.PanelTemperature,
                        Successfull = true,
                        Solid = r.Measurement.IsSolid,
                        Reflections = (r.Measurement.Reflections ?? new System.Collections.Generic.List<AN.Serialization.Instruments.ReflectionInfo>())
                            .Select(angle => new Reflection { GeometryCode = angle.ResultingAngle, ReflectionValues = angle.ReflectionValues.ToArray() })
                            .ToList()
                    }
                }).ToList()
            };
        }
    }
}
