/*
 * Each public method first lets VariableMeasurementCompact, VariableMeasurementWithHistogram or
 * VariableWorklistItem parse the payload string. The parsed record then goes through
 * ToMeasurement, the one place where raw fields become an AmxMeasurement. The histogram path adds
 * a tag after that call, and the worklist path wraps the result in a WorklistRecord, building a
 * measurement only for items with saved data. The static Angles and SpectralRange tables are the
 * only shared state and are only read, so calls do not depend on each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AN.Drivers.Variable.Info.Internal;
using AN.Drivers.Variable.Interfaces;
using AN.Serialization.Instruments;
using AN.Serialization.Instruments.Variable;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// Turns downloaded payloads (Base64 of the instrument's binary records) into measurements:
    /// the decoders read the bytes, the instrument status adds who measured and its calibration.
    /// </summary>
    internal static class MeasurementConverter
    {
        /// <summary>
        /// The six spectral sets in the order the instrument stores them.
        /// </summary>
        private static readonly int[] Angles =
        {
            GeometryDefinitions.AMXGeoMin15, GeometryDefinitions.AMXGeo15, GeometryDefinitions.AMXGeo25,
            GeometryDefinitions.AMXGeo45, GeometryDefinitions.AMXGeo75, GeometryDefinitions.AMXGeo110
        };

        /// <summary>
        /// 31 values from 400 nm in 10 nm steps.
        /// </summary>
        private static readonly List<int> SpectralRange = new List<int> { 400, VMInfo.SPECTRAL_PTS_CNT, 10 };

        public static AmxMeasurement SerializedMeasurementFromCompactPayload(string payload, IVariableInstrumentStatus instrumentStatus)
        {
            // Compact payloads carry no histograms, so this path adds no extra tag.
            return ToMeasurement(VariableMeasurementCompact.CreateCompactFromPayload(payload), instrumentStatus);
        }

        public static AmxMeasurement SerializedMeasurementFromHistogramPayload(string payload, IVariableInstrumentStatus instrumentStatus)
        {
            // The histogram record is handed to ToMeasurement like a compact one, so all shared
            // fields are mapped the same way.
            var data = VariableMeasurementWithHistogram.CreateFromPayload(payload);
            var measurement = ToMeasurement(data, instrumentStatus);
            // Each histogram is cut to its num_binds count, capped at the array length. With 256
            // values and num_binds 100 the first 100 are kept, and with num_binds 300 all 256 are
            // kept; the cap also keeps the int cast in range.
            measurement.AddTagValue("Histograms", data.Histograms.Select(h => h.vals.Take((int)Math.Min(h.num_binds, (uint)h.vals.Length)).ToList()).ToList());
            return measurement;
        }

        /// <summary>
        /// Text fields are fixed-width and padded with NUL; an item without saved data has no
        /// measurement.
        /// </summary>
        public static WorklistRecord WorklistItemFromCompactPayload(string payload, IVariableInstrumentStatus instrumentStatus)
        {
            var item = VariableWorklistItem.CreateFromCompactPayload(payload);
            // Any non-zero HasSavedData counts as saved.
            var hasMeasurement = item.Measurement.HasSavedData != 0;
            var name = FixedText(item.Name);
            var measurement = hasMeasurement ? ToMeasurement(item.Measurement, instrumentStatus) : null;
            if (measurement != null)
            {
                // The measurement takes the item's trimmed name, and only when a measurement was
                // built.
                measurement.Name = name;
            }
            return new WorklistRecord
            {
                Id = item.Id,
                Order = item.DisplayOrder,
                Name = name,
                Label1 = FixedText(item.Label1),
                Label2 = FixedText(item.Label2),
                HasMeasurement = hasMeasurement,
                Measurement = measurement
            };
        }

        private static string FixedText(char[] text)
        {
            // TrimEnd removes trailing NULs and spaces in any mix, so "AB \0\0" becomes "AB",
            // while leading or inner ones stay.
            return new string(text).TrimEnd('\0', ' ');
        }

        /// <summary>
        /// Maps the fields that compact and histogram records share; the instrument status is
        /// optional and only adds identity and calibration fields.
        /// </summary>
        private static AmxMeasurement ToMeasurement(VariableMeasurementCompact data, IVariableInstrumentStatus instrumentStatus)
        {
            // PanelContactOkay is true only for a ContactFault of exactly 0, whereas any non-zero
            // value sets MotionFault. Both texture objects are always created and filled, whatever
            // the record's flags.
            var measurement = new AmxMeasurement
            {
                Date = Utils.UnixTimeStampToUtcDateTime(data.Timestamp),
                BodyTemperature = data.BodyTemperature,
                BodyHumidity = data.BodyHumidity,
                PanelTemperature = data.PanelTemperature,
                Fluorescence = data.Fluorescence,
                PanelContactOkay = data.ContactFault == 0,
                MotionFault = data.MotionFault != 0,
                // Gloss state: 0 off, 1 on, anything else unknown.
                IsGlossCorrected = data.Gloss == 0 ? false : data.Gloss == 1 ? true : (bool?)null,
                FenbelixTexture = new FenbelixTextureInfo
                {
                    Coarseness = data.Coarseness,
                    DiffuseCoarseness = data.DiffuseCoarseness,
                    Glints25 = data.Glints25,
                    Glints45 = data.Glints45,
                    Glints75 = data.Glints75
                },
                Texture = new OemTextureInfo
                {
                    Graininess = data.Graininess,
                    SparklingArea15 = data.SparklingArea15,
                    SparklingArea45 = data.SparklingArea45,
                    SparklingArea75 = data.SparklingArea75,
                    SparklingGrade15 = data.SparklingGrade15,
                    SparklingGrade45 = data.SparklingGrade45,
                    SparklingGrade75 = data.SparklingGrade75,
                    SparklingIntensity15 = data.SparklingIntensity15,
                    SparklingIntensity45 = data.SparklingIntensity45,
                    SparklingIntensity75 = data.SparklingIntensity75
                }
            };

            // With HasSpectra 0 the Reflections property is not assigned here.
            if (data.HasSpectra != 0)
            {
                // Angles and Spectra are paired by index: i 0 gives AMXGeoMin15 with Spectra[0],
                // up to i 5 giving AMXGeo110 with Spectra[5], so Spectra needs at least six
                // entries. Every ReflectionInfo gets the same SpectralRange list instance.
                measurement.Reflections = Angles
                    .Select((angle, i) => new ReflectionInfo(angle, data.Spectra[i].Select(v => (double)v).ToList(), SpectralRange))
                    .ToList();
            }

            // Without a status the measurement is still returned, just without instrument, model,
            // catalog or calibration fields.
            if (instrumentStatus != null)
            {
                measurement.Instrument.Add("Name", instrumentStatus.DeviceName);
                measurement.Instrument.Add("SerialNumber", instrumentStatus.SerialNumber);
                measurement.Instrument.Add("Firmware", instrumentStatus.FirmwareVersion);
                measurement.Model = instrumentStatus.AmxFullModelName;
                measurement.CatalogNumber = instrumentStatus.CatalogNumber;
                measurement.LibraryVersion = (uint)instrumentStatus.LibraryVersion;
                var calibration = instrumentStatus.CalibrationStatus;
                if (calibration != null)
                {
                    // With CalibrationStatus, Calibrated is its IsValid flag.
                    measurement.Instrument.Add("Calibrated", calibration.IsCalibrated());
                    measurement.Instrument.Add("LastCalibrated", calibration.LastCalibration);
                    measurement.CalibrationDueIn = calibration.UserCalibrationTimeLeft;
                    measurement.GreenCheckDueIn = calibration.UserGreenCheckTimeLeft;
                    measurement.LastGreenCheck = calibration.LastGreenCheck;
                }
            }
            return measurement;
        }
    }
}
