/*
 * Turns stored MeasurementData records into typed instrument measurement classes, chosen by the
 * record's Type name or by an InstrumentType, and runs colour checks on sets of readings of one
 * sample. The checks average reflection curves, flag readings whose CIELAB colour strays from an
 * average by more than a per-angle threshold, and judge whether a colour is solid. The
 * MeasurementData overloads convert each record with Convert() and hand the results to the
 * MeasurementBase overloads, which do the work. Per-angle limits come from GetThresholds, and
 * Deviation and DeltaE turn colour differences into multiples of those limits. Reflection-based
 * instance creation and enum display names complete the set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using AN.Serialization.Instruments.BYK;
using AN.Serialization.Instruments.ColorCalculations;
using AN.Serialization.Instruments.Selvera;
using AN.Serialization.Instruments.Enums;
using AN.Serialization.Instruments.HunterLab;
using AN.Serialization.Instruments.MixMan;
using AN.Serialization.Instruments.NixSensor;
using AN.Serialization.Instruments.Perisens;
using AN.Serialization.Instruments.PerkinElmer;
using AN.Serialization.Instruments.Rhopoint;
using AN.Serialization.Instruments.Variable;
using AN.Serialization.Instruments.XRite;
using AN.Serialization.Measurement;

namespace AN.Serialization.Instruments
{
    /// <summary>
    /// Stateless extension helpers: every threshold dictionary and converted object is built fresh
    /// on each call, so nothing is shared between calls.
    /// </summary>
    public static class MeasurementBaseExtension
    {
        /// <summary>
        /// True only for the Predicted origin; Measured and every other origin value read as false.
        /// </summary>
        public static bool Predicted(this MeasurementBase measurementBase)
        {
            return measurementBase.OriginOfSource == OriginOfSource.Predicted;
        }

        /// <summary>
        /// Setting false always writes Measured, so any other origin value is replaced.
        /// </summary>
        public static void Predicted(this MeasurementBase measurementBase, bool predicted)
        {
            measurementBase.OriginOfSource = predicted ? OriginOfSource.Predicted : OriginOfSource.Measured;
        }

        /// <summary>
        /// Picks the concrete class by comparing the record's Type with each class's short name and
        /// returns at the first match; a null or empty Type, or a name that matches no class, gives
        /// null.
        /// </summary>
        public static MeasurementBase Convert(this MeasurementData measurementData)
        {
            if (string.IsNullOrEmpty(measurementData.Type))
            {
                return null;
            }

            // Each test compares against typeof(...).Name, the name without namespace, using
            // case-sensitive string equality. A Type written with a namespace or in other casing
            // therefore matches nothing and ends in null.
            if (measurementData.Type == typeof(AM6iMeasurement).Name)
            {
                return MeasurementBase.Convert<AM6iMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(BYKmaciMeasurement).Name)
            {
                return MeasurementBase.Convert<BYKmaciMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(AMVisionMeasurement).Name)
            {
                return MeasurementBase.Convert<AMVisionMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(AutomatchicVision2Measurement).Name)
            {
                return MeasurementBase.Convert<AutomatchicVision2Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(AM3Measurement).Name)
            {
                return MeasurementBase.Convert<AM3Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(MicroTriGloss).Name)
            {
                return MeasurementBase.Convert<MicroTriGloss>(measurementData);
            }

            if (measurementData.Type == typeof(MicroGlossManualEntry).Name)
            {
                return MeasurementBase.Convert<MicroGlossManualEntry>(measurementData);
            }

            if (measurementData.Type == typeof(DF110Measurement).Name)
            {
                return MeasurementBase.Convert<DF110Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(SelveRa500Measurement).Name)
            {
                return MeasurementBase.Convert<SelveRa500Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(SF600Measurement).Name)
            {
                return MeasurementBase.Convert<SF600Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(SelveRa800Measurement).Name)
            {
                return MeasurementBase.Convert<SelveRa800Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(SelveRa800WetMeasurement).Name)
            {
                return MeasurementBase.Convert<SelveRa800WetMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(SelveRa1000Measurement).Name)
            {
                return MeasurementBase.Convert<SelveRa1000Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(LabScanXEMeasurement).Name)
            {
                return MeasurementBase.Convert<LabScanXEMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(Ci7800Measurement).Name)
            {
                return MeasurementBase.Convert<Ci7800Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(TeleFlash445Measurement).Name)
            {
                return MeasurementBase.Convert<TeleFlash445Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(ERX145Measurement).Name)
            {
                return MeasurementBase.Convert<ERX145Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(MacBethMeasurement).Name)
            {
                return MeasurementBase.Convert<MacBethMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(MuseMeasurement).Name)
            {
                return MeasurementBase.Convert<MuseMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(IQ).Name)
            {
                return MeasurementBase.Convert<IQ>(measurementData);
            }

            if (measurementData.Type == typeof(GenericMeasurement).Name)
            {
                return MeasurementBase.Convert<GenericMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(GenericPaintMeasurement).Name)
            {
                return MeasurementBase.Convert<GenericPaintMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(Spectro2Guide45Measurement).Name)
            {
                return MeasurementBase.Convert<Spectro2Guide45Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(Spectro2GuideD8Measurement).Name)
            {
                return MeasurementBase.Convert<Spectro2GuideD8Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(Color2ViewMeasurement).Name)
            {
                return MeasurementBase.Convert<Color2ViewMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(Spectro2ProfilerMeasurement).Name)
            {
                return MeasurementBase.Convert<Spectro2ProfilerMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(NixPro2Measurement).Name)
            {
                return MeasurementBase.Convert<NixPro2Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(AmxMeasurement).Name)
            {
                return MeasurementBase.Convert<AmxMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(RmsdMeasurement).Name)
            {
                return MeasurementBase.Convert<RmsdMeasurement>(measurementData);
            }

            if (measurementData.Type == typeof(Lambda950Measurement).Name)
            {
                return MeasurementBase.Convert<Lambda950Measurement>(measurementData);
            }

            if (measurementData.Type == typeof(Spectro1Measurement).Name)
            {
                return MeasurementBase.Convert<Spectro1Measurement>(measurementData);
            }

            // Callers that chain on the result, such as FindOutliers, then pass a null reference
            // on to the MeasurementBase overloads.
            return null;
        }

        /// <summary>
        /// The enum value alone picks the class and the record's own Type is not consulted, so a
        /// record can be read as a different class than its Type names.
        /// </summary>
        public static MeasurementBase Convert(this MeasurementData measurementData, InstrumentType instrumentType)
        {
            switch (instrumentType)
            {
                // Enum names and class names differ for several entries: BykMac maps to
                // AM6iMeasurement, DC500/DC800/DC800Wet/DC1000 to the SelveRa classes, DC600 to
                // SF600Measurement, Any to GenericMeasurement and RMSD77_79G to RmsdMeasurement.
                case InstrumentType.Macbeth:
                    return MeasurementBase.Convert<MacBethMeasurement>(measurementData);
                case InstrumentType.BykMac:
                    return MeasurementBase.Convert<AM6iMeasurement>(measurementData);
                case InstrumentType.BykMacI:
                    return MeasurementBase.Convert<BYKmaciMeasurement>(measurementData);
                case InstrumentType.DF110:
                    return MeasurementBase.Convert<DF110Measurement>(measurementData);
                case InstrumentType.DC500:
                    return MeasurementBase.Convert<SelveRa500Measurement>(measurementData);
                case InstrumentType.DC600:
                    return MeasurementBase.Convert<SF600Measurement>(measurementData);
                case InstrumentType.DC800:
                    return MeasurementBase.Convert<SelveRa800Measurement>(measurementData);
                case InstrumentType.DC800Wet:
                    return MeasurementBase.Convert<SelveRa800WetMeasurement>(measurementData);
                case InstrumentType.DC1000:
                    return MeasurementBase.Convert<SelveRa1000Measurement>(measurementData);
                case InstrumentType.LabScanXE:
                    return MeasurementBase.Convert<LabScanXEMeasurement>(measurementData);
                case InstrumentType.Ci7800:
                    return MeasurementBase.Convert<Ci7800Measurement>(measurementData);
                case InstrumentType.Teleflash445:
                    return MeasurementBase.Convert<TeleFlash445Measurement>(measurementData);
                case InstrumentType.ERX145:
                    return MeasurementBase.Convert<ERX145Measurement>(measurementData);
                case InstrumentType.Muse:
                    return MeasurementBase.Convert<MuseMeasurement>(measurementData);
                case InstrumentType.AMVision:
                    return MeasurementBase.Convert<AMVisionMeasurement>(measurementData);
                case InstrumentType.AutomatchicVision2:
                    return MeasurementBase.Convert<AutomatchicVision2Measurement>(measurementData);
                case InstrumentType.AM3:
                    return MeasurementBase.Convert<AM3Measurement>(measurementData);
                case InstrumentType.RhopointIQ:
                    return MeasurementBase.Convert<IQ>(measurementData);
                case InstrumentType.MicroTriGloss:
                    return MeasurementBase.Convert<MicroTriGloss>(measurementData);
                case InstrumentType.Any:
                    return MeasurementBase.Convert<GenericMeasurement>(measurementData);
                case InstrumentType.GenericPaint:
                    return MeasurementBase.Convert<GenericPaintMeasurement>(measurementData);
                case InstrumentType.Spectro2Guide45:
                    return MeasurementBase.Convert<Spectro2Guide45Measurement>(measurementData);
                case InstrumentType.Spectro2GuideD8:
                    return MeasurementBase.Convert<Spectro2GuideD8Measurement>(measurementData);
                case InstrumentType.Color2View:
                    return MeasurementBase.Convert<Color2ViewMeasurement>(measurementData);
                case InstrumentType.Spectro2Profiler:
                    return MeasurementBase.Convert<Spectro2ProfilerMeasurement>(measurementData);
                case InstrumentType.NixPro2:
                    return MeasurementBase.Convert<NixPro2Measurement>(measurementData);
                case InstrumentType.AMX:
                    return MeasurementBase.Convert<AmxMeasurement>(measurementData);
                case InstrumentType.Lambda950:
                    return MeasurementBase.Convert<Lambda950Measurement>(measurementData);
                case InstrumentType.Spectro1:
                    return MeasurementBase.Convert<Spectro1Measurement>(measurementData);
                case InstrumentType.RMSD77_79G:
                    return MeasurementBase.Convert<RmsdMeasurement>(measurementData);
                // Enum values without a case here, MicroGlossManualEntry among them, give null
                // rather than an exception.
                default:
                    return null;
            }
        }

        /// <summary>
        /// A null list gives null. Otherwise each record is converted by its Type name, averaged by
        /// the MeasurementBase overload and turned back into a record; the ?. covers the null that
        /// overload returns when no reading has reflections.
        /// </summary>
        public static MeasurementData AverageReflection(this IList<MeasurementData> rotations)
        {
            if (rotations == null)
            {
                return null;
            }

            return rotations.Select(r => r.Convert()).ToList().AverageReflection()?.GetMeasurementData();
        }

        /// <summary>
        /// A null rotations list becomes a null list, which the MeasurementBase overload treats as
        /// empty. If the average's Type converts to nothing, Deviation gets a null reference and
        /// yields 0 for every reading, so no index is returned. Indexes are positions in rotations,
        /// counting records that failed to convert.
        /// </summary>
        public static List<int> FindOutliers(MeasurementData average,
            IList<MeasurementData> rotations,
            Dictionary<int, double> thresholds)
        {
            var rotationList = rotations?.Select(r => r.Convert()).ToList();
            return average.Convert().FindOutliers(rotationList, thresholds);
        }

        /// <summary>
        /// Same conversion as FindOutliers; the result is a position in rotations, or -1 when no
        /// reading exceeds a threshold or the average does not convert.
        /// </summary>
        public static int FindLargestOutlier(MeasurementData average,
            IList<MeasurementData> rotations,
            Dictionary<int, double> thresholds)
        {
            var rotationList = rotations?.Select(r => r.Convert()).ToList();
            return average.Convert().FindLargestOutlier(rotationList, thresholds);
        }

        /// <summary>
        /// Converts the record by its Type name first, so the instrument-specific class decides
        /// which thresholds the check uses.
        /// </summary>
        public static bool IsSolid(this MeasurementData measurementData)
        {
            return measurementData.Convert().IsSolid();
        }

        /// <summary>
        /// Averages the reflection curves of readings of one sample: each curve of the first
        /// reading that has reflections is averaged, value by value, with the curves of the same
        /// angle and tag of the other readings. The rest of the record is that first reading's,
        /// under a new UniqueId. Null when no reading has reflections.
        /// </summary>
        public static MeasurementBase AverageReflection(this IList<MeasurementBase> rotations)
        {
            // Keeps only non-null readings with at least one curve, so records that did not
            // convert drop out here. A null list or no curves at all leads to null.
            var measured = rotations?.Where(r => r?.Reflections != null && r.Reflections.Any()).ToList();
            if (measured == null || measured.Count == 0)
            {
                return null;
            }

            // The first kept reading supplies every field besides the curves; a fresh Guid gives
            // the average its own id instead of that reading's.
            var average = measured[0].GetMeasurementData();
            average.UniqueId = Guid.NewGuid();
            average.ReflectionData = measured[0].Reflections.Select(reflection =>
            {
                // Curves match on ResultingAngle and on the tag's text, so a null tag and an
                // empty-string tag compare equal. Only the first matching curve of each reading is
                // taken, and readings whose match is missing or has a different number of values
                // are left out, so the divisor per curve can be smaller than the reading count.
                var curves = measured.Select(m => m.Reflections.FirstOrDefault(r => r.ResultingAngle == reflection.ResultingAngle && $"{r.Tag}" == $"{reflection.Tag}"))
                    .Where(r => r?.ReflectionValues != null && r.ReflectionValues.Count == reflection.ReflectionValues.Count)
                    .Select(r => r.ReflectionValues).ToList();
                // Averages position by position across the matched curves. Example: curves [40,
                // 42] and [44, 46] give [42, 44].
                var curve = Enumerable.Range(0, reflection.ReflectionValues.Count).Select(i => curves.Average(c => c[i])).ToList();
                // Range start, count and step and the tag are copied from the first reading's
                // curve, so the averaged curve keeps that reading's wavelength layout.
                return new ReflectionData(reflection.ResultingAngle, curve, reflection.RangeStart, reflection.RangeCount, reflection.RangeStep, (object)reflection.Tag);
            }).ToList();
            // Converts the built record back through its Type name, giving an object of the class
            // that record names.
            return average.Convert();
        }

        /// <summary>
        /// Indexes of the readings whose colour (CIELAB) differs from the average's, at any angle
        /// of <paramref name="thresholds"/>, by more than that angle's threshold.
        /// </summary>
        public static List<int> FindOutliers(this MeasurementBase average, IList<MeasurementBase> rotations, Dictionary<int, double> thresholds)
        {
            // A deviation above 1 means the colour difference at some angle exceeds that angle's
            // threshold. Example: at 45 with threshold 0.8, a ΔE of 1.0 gives 1.25 and is flagged,
            // while a ΔE of exactly 0.8 gives 1.0 and is not. Null readings deviate 0 and are
            // never listed.
            return (rotations ?? new List<MeasurementBase>())
                .Select((rotation, index) => new { index, deviation = average.Deviation(rotation, thresholds) })
                .Where(r => r.deviation > 1)
                .Select(r => r.index)
                .ToList();
        }

        /// <summary>
        /// Index of the reading that exceeds its thresholds the most (colour difference over the
        /// angle's threshold), or -1 when none exceeds them.
        /// </summary>
        public static int FindLargestOutlier(this MeasurementBase average, IList<MeasurementBase> rotations, Dictionary<int, double> thresholds)
        {
            var largest = -1;
            // Starting at 1 means only readings beyond their threshold can win. The strict > keeps
            // the earlier index on a tie. Example: deviations 1.3, 0.9, 1.5 give index 2.
            var largestDeviation = 1d;
            // A null list makes the bound 0, so the loop does not run and -1 is returned.
            for (var i = 0; i < (rotations?.Count ?? 0); i++)
            {
                var deviation = average.Deviation(rotations[i], thresholds);
                if (deviation > largestDeviation)
                {
                    largestDeviation = deviation;
                    largest = i;
                }
            }

            return largest;
        }

        /// <summary>
        /// A solid (non-effect) colour looks the same from every angle: true when the colour at
        /// each angle of the instrument's thresholds lies within that angle's threshold of the mean
        /// colour over those angles. An IsSolid value the instrument reported is taken as is.
        /// </summary>
        public static bool IsSolid(this MeasurementBase measurement)
        {
            // A reported value wins only when the tag or instrument value exists and is not null;
            // otherwise the colours decide.
            if (measurement.TryGetTagOrInstrumentValue(GlobalConstants.IsSolid, out bool? solid) && solid.HasValue)
            {
                return solid.Value;
            }

            // GetThresholds throws NotSupportedException for types it has no angles for (Any,
            // Muse, RhopointIQ, NixPro2, MicroGlossManualEntry and unlisted values), so for those
            // IsSolid throws unless an IsSolid value was reported.
            var thresholds = measurement.Instrument.Type.GetThresholds();
            // Only angles present in the thresholds count, and when several curves share an angle,
            // only the first curve at that angle is used, so each angle weighs once in the mean.
            var colours = (measurement.Reflections ?? new List<ReflectionInfo>())
                .Where(r => thresholds.ContainsKey(r.ResultingAngle))
                .GroupBy(r => r.ResultingAngle)
                .Select(g => new { angle = g.Key, lab = new Lab(g.First()) })
                .ToList();
            // With no curve at any threshold angle there is nothing to compare, and the colour is
            // treated as not solid.
            if (colours.Count == 0)
            {
                return false;
            }

            // The mean colour is the plain arithmetic mean of L, a and b over the angles found.
            var mean = new Lab(colours.Average(c => c.lab.L), colours.Average(c => c.lab.A), colours.Average(c => c.lab.B));
            // With one threshold angle, as for DF110 at 8, the single colour equals the mean and
            // ΔE is 0, so any reading with that curve is solid. With L of 50, 48 and 46 at 25, 45
            // and 110 and equal a and b, the mean L is 48; 25 differs by 2, over its 1.2, so the
            // result is false.
            return colours.All(c => DeltaE(c.lab, mean) <= thresholds[c.angle]);
        }

        /// <summary>
        /// The largest colour difference of a reading from the reference over the thresholds'
        /// angles, as a multiple of each angle's threshold; 0 when nothing can be compared.
        /// </summary>
        private static double Deviation(this MeasurementBase reference, MeasurementBase reading, Dictionary<int, double> thresholds)
        {
            // 0 is never above 1, so a null reference, a null reading or missing curves mark
            // nothing as an outlier.
            var deviation = 0d;
            if (reference?.Reflections == null || reading?.Reflections == null)
            {
                return deviation;
            }

            // Angles present in only one of the two readings are skipped, so a reading that lacks
            // every threshold angle also deviates 0.
            foreach (var threshold in thresholds)
            {
                var expected = reference.Reflections.FirstOrDefault(r => r.ResultingAngle == threshold.Key);
                var actual = reading.Reflections.FirstOrDefault(r => r.ResultingAngle == threshold.Key);
                if (expected != null && actual != null)
                {
                    // Dividing by the threshold puts all angles on one scale. Example: ΔE 0.6 at
                    // 110 (threshold 0.4) gives 1.5 and outweighs ΔE 1.4 at 25 (threshold 1.2),
                    // which gives about 1.17; the largest ratio is kept.
                    deviation = Math.Max(deviation, DeltaE(new Lab(expected), new Lab(actual)) / threshold.Value);
                }
            }

            return deviation;
        }

        /// <summary>CIE 1976 colour difference.</summary>
        private static double DeltaE(Lab first, Lab second)
        {
            // Straight-line distance in L, a, b. Example: (50, 10, 5) against (51, 12, 7) gives
            // sqrt(1 + 4 + 4) = 3.
            return Math.Sqrt(Math.Pow(first.L - second.L, 2) + Math.Pow(first.A - second.A, 2) + Math.Pow(first.B - second.B, 2));
        }

        /// <summary>
        /// Scans every type in the assembly that defines MeasurementBase and creates the first one
        /// whose short name matches, case-sensitively. Activator needs a public parameterless
        /// constructor and throws for abstract or constructor-less types. A matching type that is
        /// not a MeasurementBase gives null through the as cast, and so does no match at all.
        /// </summary>
        public static MeasurementBase CreateInstance(string underlyingSystemType)
        {
            foreach (var type in Assembly.GetAssembly(typeof(MeasurementBase)).GetTypes())
            {
                if (type.UnderlyingSystemType.Name == underlyingSystemType)
                {
                    return Activator.CreateInstance(type) as MeasurementBase;
                }
            }

            return null;
        }

        /// <summary>
        /// Keys are the ResultingAngle values to check and values are the largest ΔE allowed there.
        /// A new dictionary is built on each call, so a caller may change it without affecting
        /// others. Types with no reflection thresholds throw NotSupportedException instead of
        /// returning an empty dictionary.
        /// </summary>
        public static Dictionary<int, double> GetThresholds(this InstrumentType instrumentType)
        {
            switch (instrumentType)
            {
                case InstrumentType.Any:
                    throw new NotSupportedException("No thresholds for instrument type Any.");
                case InstrumentType.Macbeth:
                    // Smaller thresholds at larger angles: 1.2 at -25, 0.8 at -45, 0.4 at 110.
                    return new Dictionary<int, double> {{-25, 1.2}, {-45, 0.8}, {110, 0.4}};
                // BykMac, BykMacI and AMX each build their own copy of the same six angles and
                // limits, so a change to one case leaves the others as they are.
                case InstrumentType.BykMac:
                    return new Dictionary<int, double>
                    {
                        {-15, 1.4},
                        {15, 1.4},
                        {25, 1.2},
                        {45, 0.8},
                        {75, 0.5},
                        {110, 0.4}
                    };
                case InstrumentType.BykMacI:
                    return new Dictionary<int, double>
                    {
                        {-15, 1.4},
                        {15, 1.4},
                        {25, 1.2},
                        {45, 0.8},
                        {75, 0.5},
                        {110, 0.4}
                    };
                case InstrumentType.MicroGlossManualEntry:
                    throw new NotSupportedException("MicroTriGloss does not support reflection measurements.");
                // The single-angle instruments allow ΔE 0.8 at one angle, so Deviation reduces to
                // ΔE / 0.8 for them.
                case InstrumentType.DF110:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.DC600:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.DC500:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.DC800:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.DC800Wet:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.DC1000:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.LabScanXE:
                    return new Dictionary<int, double> {{-45, 0.8}};
                case InstrumentType.Teleflash445:
                    return new Dictionary<int, double> {{45, 0.8}};
                case InstrumentType.ERX145:
                    return new Dictionary<int, double> {{45, 0.8}};
                case InstrumentType.Muse:
                    throw new NotSupportedException("Muse does not support reflection measurements.");
                case InstrumentType.Spectro1:
                    return new Dictionary<int, double> {{0, 0.8}};
                // AMVision, AutomatchicVision2 and AM3 share three angles that are a subset of the
                // six-angle lists, with the same limits at those angles.
                case InstrumentType.AMVision:
                    return new Dictionary<int, double> {{25, 1.2}, {45, 0.8}, {110, 0.4}};
                case InstrumentType.AutomatchicVision2:
                    return new Dictionary<int, double> {{25, 1.2}, {45, 0.8}, {110, 0.4}};
                case InstrumentType.AM3:
                    return new Dictionary<int, double> {{25, 1.2}, {45, 0.8}, {110, 0.4}};
                case InstrumentType.RhopointIQ:
                    throw new NotSupportedException("Rhopoint IQ does not support reflection measurements.");
                case InstrumentType.GenericPaint:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.Spectro2Guide45:
                    return new Dictionary<int, double> {{45, 0.8}};
                case InstrumentType.Spectro2GuideD8:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.Color2View:
                    return new Dictionary<int, double> {{45, 0.8}};
                case InstrumentType.Spectro2Profiler:
                    return new Dictionary<int, double> {{45, 0.8}};
                case InstrumentType.NixPro2:
                    throw new NotSupportedException("NixPro2 does not support reflection measurements.");
                case InstrumentType.AMX:
                    return new Dictionary<int, double>
                    {
                        {-15, 1.4},
                        {15, 1.4},
                        {25, 1.2},
                        {45, 0.8},
                        {75, 0.5},
                        {110, 0.4}
                    };
                case InstrumentType.Lambda950:
                    return new Dictionary<int, double> {{8, 0.8}};
                case InstrumentType.Ci7800:
                    return new Dictionary<int, double> {{8, 0.8}};

                // InstrumentType.MicroTriGloss and any value without a case end here, with the
                // value's name in the message.
                default:
                    throw new NotSupportedException($"No thresholds for instrument type {instrumentType} ");
            }
        }

        /// <summary>
        /// Looks up the enum member by its ToString() text. A value that is not a single defined
        /// member, such as a cast number, finds no member and returns that text.
        /// </summary>
        public static string DisplayName(this Enum enumValue)
        {
            MemberInfo[] memberInfo = enumValue.GetType()
                .GetMember(enumValue.ToString());
            if (memberInfo.Length == 0)
            {
                return enumValue.ToString();
            }

            object[] attributes = memberInfo[0].GetCustomAttributes(typeof(DisplayAttribute), false);
            // Returns the DisplayAttribute's Name property as written, without resource lookup,
            // which is null when the attribute sets no Name. A member without the attribute falls
            // back to ToString().
            return !attributes.Any() ? enumValue.ToString() : ((DisplayAttribute) attributes.ElementAt(0)).Name;
        }
    }
}
