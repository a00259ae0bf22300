/*
 * Converts instrument measurements to and from JSON strings. Serialize passes the measurement's
 * data object to MeasurementDataSerializer. Deserialize first parses the string into a dynamic
 * object only to find a type tag, then parses the whole string again into the matching concrete
 * measurement class. Three tags are tried in order: a top-level Type name, an UnderlyingSystemType
 * name, and a numeric Type nested under Instrument. Every member is static and no state is shared
 * between calls. The two byte-array overloads are marked obsolete as errors and only throw.
 */
using AN.Serialization.Instruments.BYK;
using AN.Serialization.Instruments.Selvera;
using AN.Serialization.Instruments.HunterLab;
using AN.Serialization.Instruments.MixMan;
using AN.Serialization.Instruments.NixSensor;
using AN.Serialization.Instruments.Perisens;
using AN.Serialization.Instruments.PerkinElmer;
using AN.Serialization.Instruments.Rhopoint;
using AN.Serialization.Instruments.Variable;
using AN.Serialization.Instruments.XRite;
using AN.Serialization.Measurement;
using Newtonsoft.Json;

namespace AN.Serialization.Instruments
{
    using System;

    /// <summary>
    /// Provides serialization/deserialization functionality for measurement data.
    /// </summary>
    public static class MeasurementSerializer
    {
        /// <summary>
        /// Serializes the specified measurement using JSON.
        /// </summary>
        /// <param name="measurement">The measurement to be serialized.</param>
        /// <returns>A serialized object string.</returns>
        public static string Serialize(this MeasurementBase measurement)
        {
            // The JSON produced here is whatever the measurement's data object serializes to.
            // Deserialize can only rebuild a concrete measurement from it if that JSON carries a
            // Type, UnderlyingSystemType or Instrument.Type field.
            return MeasurementDataSerializer.Serialize(measurement.GetMeasurementData());
        }

        /// <summary>
        /// No longer supported, because the compressed format relied on BinaryFormatter.
        /// </summary>
        /// <param name="measurement">The measurement to be serialized.</param>
        /// <returns>Never returns; always throws <see cref="NotSupportedException"/>.</returns>
        [Obsolete("This method uses BinaryFormatter, see https://learn.microsoft.com/en-us/dotnet/standard/serialization/binaryformatter-security-guide.", true)]
        public static byte[] SerializeAndCompress(this MeasurementBase measurement)
        {
            // Because the Obsolete attribute is set to error, any compiled call fails to build.
            // The throw covers calls that still reach this method at run time, for example through
            // reflection.
            throw new NotSupportedException("This method uses BinaryFormatter, see https://learn.microsoft.com/en-us/dotnet/standard/serialization/binaryformatter-security-guide.");
        }

        /// <summary>
        /// Deserializes the specified measurement from a serialized JSON object string.
        /// </summary>
        /// <param name="serializedMeasurementData">The serialized JSON object string.</param>
        /// <returns>The deserialized measurement object.</returns>
        public static MeasurementBase Deserialize(string serializedMeasurementData)
        {
            // Holds the string form of whichever tag is being matched. It is reused by all three
            // stages below.
            string idInBase = null;
            // Parsed as dynamic only so the tag fields can be read. Each concrete type is built
            // from the original string, so a successful call parses the text twice. This parse and
            // the whole first stage sit outside the try block, so their exceptions reach the
            // caller instead of turning into null.
            dynamic mObject = JsonSerializerHelper.DeserializeContent(serializedMeasurementData, null);
            
            // The PascalCase key is read first and the camelCase key is the fallback, so either
            // casing is accepted. If both are present, the PascalCase value wins.
            object typeInBase = mObject["Type"];
            if (typeInBase == null)
            {
                typeInBase = mObject["type"];
            }

            // Once a top-level Type is present, this stage is final. A name that matches none of
            // the classes below returns null, and UnderlyingSystemType and Instrument are never
            // tried.
            if (typeInBase != null)
            {
                // The tag is compared through its string form against each class's simple name,
                // using ordinal, case-sensitive string equality. For example, a Type of
                // "DF110Measurement" selects DF110Measurement, while "df110measurement" or a
                // namespace-qualified name matches nothing.
                idInBase = $"{typeInBase}";
                if (idInBase == typeof(AM6iMeasurement).Name)
                {
                    // This stage builds through MeasurementBase.Deserialize<T>. The other two
                    // stages call JsonConvert.DeserializeObject<T> directly with no explicit
                    // settings, so the same text can take a different reading path depending on
                    // which tag it carries.
                    return MeasurementBase.Deserialize<AM6iMeasurement>(serializedMeasurementData);
                }

                // Each class is referenced by its simple name through the using directives, so the
                // names are distinct. The order of these checks therefore does not change which
                // type is chosen. A new measurement class needs an entry in each of the three
                // stages to be recognised by every tag.
                if (idInBase == typeof(BYKmaciMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<BYKmaciMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(AMVisionMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<AMVisionMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(AutomatchicVision2Measurement).Name)
                {
                    return MeasurementBase.Deserialize<AutomatchicVision2Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(AM3Measurement).Name)
                {
                    return MeasurementBase.Deserialize<AM3Measurement>(serializedMeasurementData);
                }

                // Some classes lack the Measurement suffix, for example MicroTriGloss,
                // MicroGlossManualEntry and IQ. The tag must carry exactly those names.
                if (idInBase == typeof(MicroTriGloss).Name)
                {
                    return MeasurementBase.Deserialize<MicroTriGloss>(serializedMeasurementData);
                }

                if (idInBase == typeof(MicroGlossManualEntry).Name)
                {
                    return MeasurementBase.Deserialize<MicroGlossManualEntry>(serializedMeasurementData);
                }

                if (idInBase == typeof(DF110Measurement).Name)
                {
                    return MeasurementBase.Deserialize<DF110Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(SelveRa500Measurement).Name)
                {
                    return MeasurementBase.Deserialize<SelveRa500Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(SF600Measurement).Name)
                {
                    return MeasurementBase.Deserialize<SF600Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(SelveRa800Measurement).Name)
                {
                    return MeasurementBase.Deserialize<SelveRa800Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(SelveRa800WetMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<SelveRa800WetMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(SelveRa1000Measurement).Name)
                {
                    return MeasurementBase.Deserialize<SelveRa1000Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(LabScanXEMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<LabScanXEMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(Ci7800Measurement).Name)
                {
                    return MeasurementBase.Deserialize<Ci7800Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(TeleFlash445Measurement).Name)
                {
                    return MeasurementBase.Deserialize<TeleFlash445Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(ERX145Measurement).Name)
                {
                    return MeasurementBase.Deserialize<ERX145Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(MacBethMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<MacBethMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(MuseMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<MuseMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(IQ).Name)
                {
                    return MeasurementBase.Deserialize<IQ>(serializedMeasurementData);
                }

                // GenericMeasurement is matched only by its exact name here. In this stage it is
                // not a catch-all for unknown names; that fallback exists only in the numeric
                // Instrument stage.
                if (idInBase == typeof(GenericMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<GenericMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(GenericPaintMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<GenericPaintMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(Spectro2Guide45Measurement).Name)
                {
                    return MeasurementBase.Deserialize<Spectro2Guide45Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(Spectro2GuideD8Measurement).Name)
                {
                    return MeasurementBase.Deserialize<Spectro2GuideD8Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(Color2ViewMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<Color2ViewMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(Spectro2ProfilerMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<Spectro2ProfilerMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(NixPro2Measurement).Name)
                {
                    return MeasurementBase.Deserialize<NixPro2Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(AmxMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<AmxMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(RmsdMeasurement).Name)
                {
                    return MeasurementBase.Deserialize<RmsdMeasurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(Lambda950Measurement).Name)
                {
                    return MeasurementBase.Deserialize<Lambda950Measurement>(serializedMeasurementData);
                }

                if (idInBase == typeof(Spectro1Measurement).Name)
                {
                    return MeasurementBase.Deserialize<Spectro1Measurement>(serializedMeasurementData);
                }

                // This null is returned outside the try block and has nothing to do with
                // exceptions. It only means a Type tag was present but named no listed class.
                return null;
            }

            // Everything from here runs inside the try. Any exception, including the
            // ArgumentException thrown below, a missing-member error on the dynamic object, or a
            // JsonConvert failure, ends in the catch and returns null.
            try
            {
                // Reached only when neither casing of a top-level Type key exists. The same
                // PascalCase-then-camelCase order applies.
                object underlyingSystemType = mObject["UnderlyingSystemType"];
                if (underlyingSystemType == null)
                {
                    underlyingSystemType = mObject["underlyingSystemType"];
                }

                // The class names here are the same as in the first stage. Unlike the first stage,
                // an unmatched name does not return: control falls through to the Instrument
                // check.
                if (underlyingSystemType != null)
                {
                    idInBase = $"{underlyingSystemType}";
                    if (idInBase == typeof(AM6iMeasurement).Name)
                    {
                        // From here on, concrete objects come straight from JsonConvert rather
                        // than the MeasurementBase helper, as noted for the first stage.
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<AM6iMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(BYKmaciMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<BYKmaciMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(AMVisionMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<AMVisionMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(AutomatchicVision2Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<AutomatchicVision2Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(AM3Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<AM3Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(MicroTriGloss).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<MicroTriGloss>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(MicroGlossManualEntry).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<MicroGlossManualEntry>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(DF110Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<DF110Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(SelveRa500Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<SelveRa500Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(SF600Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<SF600Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(SelveRa800Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<SelveRa800Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(SelveRa800WetMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<SelveRa800WetMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(SelveRa1000Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<SelveRa1000Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(LabScanXEMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<LabScanXEMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(Ci7800Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Ci7800Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(TeleFlash445Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<TeleFlash445Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(ERX145Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<ERX145Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(MacBethMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<MacBethMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(MuseMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<MuseMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(IQ).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<IQ>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(GenericMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<GenericMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(GenericPaintMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<GenericPaintMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(Spectro2Guide45Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Spectro2Guide45Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(Spectro2GuideD8Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Spectro2GuideD8Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(Color2ViewMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Color2ViewMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(Spectro2ProfilerMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Spectro2ProfilerMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(NixPro2Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<NixPro2Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(AmxMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<AmxMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(RmsdMeasurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<RmsdMeasurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(Lambda950Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Lambda950Measurement>(serializedMeasurementData);
                    }

                    if (idInBase == typeof(Spectro1Measurement).Name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Spectro1Measurement>(serializedMeasurementData);
                    }

                }

                // Declared dynamic so the nested Type can be indexed the same way as the root
                // object. This stage is tried whether or not an UnderlyingSystemType key existed,
                // as long as no earlier match returned.
                dynamic instrument = mObject["Instrument"];
                if (instrument == null)
                {
                    instrument = mObject["instrument"];
                }

                if (instrument != null)
                {
                    // The nested key follows the same casing rule: PascalCase first, then
                    // camelCase.
                    object instrumentType = instrument["Type"];
                    if (instrumentType == null)
                    {
                        instrumentType = instrument["type"];
                    }

                    // If Instrument exists but carries no Type in either casing, control skips the
                    // switch and reaches the ArgumentException below.
                    if (instrumentType != null)
                    {
                        // Unlike the name tags, this one is numeric. Its string form goes through
                        // Convert.ToInt32 and is cast to InstrumentType. For example, a JSON value
                        // 7 becomes "7", then 7, then whichever enum member has that value. Text
                        // that is not an integer, such as "abc" or "7.5", makes Convert.ToInt32
                        // throw, and the catch turns that into null.
                        idInBase = $"{instrumentType}";
                        switch ((InstrumentType)Convert.ToInt32(idInBase))
                        {
                            case InstrumentType.Macbeth:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<MacBethMeasurement>(serializedMeasurementData);
                            // Enum member names differ from class names, so this mapping has to be
                            // kept in step by hand. For example, BykMac yields AM6iMeasurement,
                            // DC600 yields SF600Measurement, RMSD77_79G yields RmsdMeasurement and
                            // RhopointIQ yields IQ.
                            case InstrumentType.BykMac:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<AM6iMeasurement>(serializedMeasurementData);
                            case InstrumentType.BykMacI:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<BYKmaciMeasurement>(serializedMeasurementData);
                            case InstrumentType.MicroTriGloss:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<MicroTriGloss>(serializedMeasurementData);
                            case InstrumentType.MicroGlossManualEntry:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<MicroGlossManualEntry>(serializedMeasurementData);
                            case InstrumentType.DF110:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<DF110Measurement>(serializedMeasurementData);
                            case InstrumentType.DC500:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<SelveRa500Measurement>(serializedMeasurementData);
                            case InstrumentType.DC600:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<SF600Measurement>(serializedMeasurementData);
                            case InstrumentType.DC800:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<SelveRa800Measurement>(serializedMeasurementData);
                            case InstrumentType.DC800Wet:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<SelveRa800WetMeasurement>(serializedMeasurementData);
                            case InstrumentType.DC1000:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<SelveRa1000Measurement>(serializedMeasurementData);
                            case InstrumentType.LabScanXE:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<LabScanXEMeasurement>(serializedMeasurementData);
                            case InstrumentType.Ci7800:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<Ci7800Measurement>(serializedMeasurementData);
                            case InstrumentType.Teleflash445:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<TeleFlash445Measurement>(serializedMeasurementData);
                            case InstrumentType.ERX145:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<ERX145Measurement>(serializedMeasurementData);
                            case InstrumentType.Muse:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<MuseMeasurement>(serializedMeasurementData);
                            case InstrumentType.AMVision:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<AMVisionMeasurement>(serializedMeasurementData);
                            case InstrumentType.AutomatchicVision2:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<AutomatchicVision2Measurement>(serializedMeasurementData);
                            case InstrumentType.AM3:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<AM3Measurement>(serializedMeasurementData);
                            case InstrumentType.Spectro2Guide45:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<Spectro2Guide45Measurement>(serializedMeasurementData);
                            case InstrumentType.Spectro2GuideD8:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<Spectro2GuideD8Measurement>(serializedMeasurementData);
                            case InstrumentType.Color2View:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<Color2ViewMeasurement>(serializedMeasurementData);
                            case InstrumentType.Spectro2Profiler:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<Spectro2ProfilerMeasurement>(serializedMeasurementData);
                            case InstrumentType.NixPro2:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<NixPro2Measurement>(serializedMeasurementData);
                            case InstrumentType.AMX:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<AmxMeasurement>(serializedMeasurementData);
                            case InstrumentType.RMSD77_79G:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<RmsdMeasurement>(serializedMeasurementData);
                            case InstrumentType.Lambda950:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<Lambda950Measurement>(serializedMeasurementData);
                            // GenericPaint maps to GenericPaintMeasurement. The plain
                            // GenericMeasurement class is reached only through the default branch
                            // below.
                            case InstrumentType.GenericPaint:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<GenericPaintMeasurement>(serializedMeasurementData);
                            case InstrumentType.RhopointIQ:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<IQ>(serializedMeasurementData);
                            case InstrumentType.Spectro1:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<Spectro1Measurement>(serializedMeasurementData);
                            // Casting an int to an enum never fails, so integers with no listed
                            // case, including values no member defines, land here. As a result,
                            // once a numeric instrument type parses, this stage always returns an
                            // object unless JsonConvert itself throws.
                            default:
                                return Newtonsoft.Json.JsonConvert.DeserializeObject<GenericMeasurement>(serializedMeasurementData);
                        }
                    }
                }

                // Reached when no tag led to a return: no top-level Type, no UnderlyingSystemType
                // that named a listed class, and no Instrument carrying a Type. The catch below
                // swallows this at once, so callers never see it; they receive null, and the
                // message built from the whole input is discarded.
                throw new ArgumentException("argument invalid: " + serializedMeasurementData, nameof(serializedMeasurementData));
            }
            catch (Exception)
            {
                // Within this block, null covers every failure: missing tags, a non-numeric
                // instrument type, and any error while building the concrete object. Together with
                // the unknown-name null in the first stage, callers must check the result for null
                // rather than rely on exceptions. Malformed JSON in the first parse is the
                // exception, because it is thrown before the try.
                return null;
            }
        }

        /// <summary>
        /// No longer supported, because the compressed format relied on BinaryFormatter.
        /// </summary>
        /// <param name="compressedSerializedMeasurementData">The compressed serialized bytes.</param>
        /// <returns>Never returns; always throws <see cref="NotSupportedException"/>.</returns>
        [Obsolete("This method uses BinaryFormatter, see https://learn.microsoft.com/en-us/dotnet/standard/serialization/binaryformatter-security-guide.", true)]
        public static MeasurementBase Deserialize(byte[] compressedSerializedMeasurementData)
        {
            // Like the byte-array serializer, this overload is an obsolete error and only throws.
            // No compressed input can be read through this class.
            throw new NotSupportedException("This method uses BinaryFormatter, see https://learn.microsoft.com/en-us/dotnet/standard/serialization/binaryformatter-security-guide.");
        }
    }
}
