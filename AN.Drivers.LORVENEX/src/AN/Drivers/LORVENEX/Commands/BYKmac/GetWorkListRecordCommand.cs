/*
 * Fetches and parses a single work list record selected by index. The request carries the index as
 * two bytes. The reply is parsed by the public static CreateWorkListRecord, which
 * GetWorkListCommand also calls for every record it downloads. That reply is a tab-separated
 * sequence of label and value pairs. It starts with a fixed block of positions for identity,
 * texture and six 31-point spectra, followed by fields located by searching for their labels.
 * Execute swallows any failure and only traces its message, so a bad record leaves Result unset
 * instead of stopping the caller.
 */
using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class GetWorkListRecordCommand : SingleCommand, ICommandWithResult<WorkListRecord>
    {
        /// <summary>
        /// GetCommandObject splits this index into two bytes, so only values below 65536 can be
        /// sent.
        /// </summary>
        private readonly uint _index;

        #region ICommand Members

        public override string CommandDescription { get { return "Retrieves a specific worklist records based on the index number."; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetWorklistRecord; } }

        public WorkListRecord Result { get; private set; }

        #endregion ICommand Members

        public GetWorkListRecordCommand(BYKConnection instrument, uint index)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
            this._index = index;
        }

        /// <summary>
        /// Any exception, including a connection failure, is written to the trace and dropped.
        /// Result then keeps its previous value, which is null for a new instance, so callers must
        /// check it.
        /// </summary>
        public override void Execute()
        {
            try
            {
                base.Execute();
            }
            catch (Exception ex)
            {
                // This command can be executed for each row from the job list
                // Some rows can miss information and the execution would fail
                // We need to handle and ignore this exception, otherwise we would loose the worklist comparison
                Trace.WriteLine(ex.Message);
            }
        }

        #region base method implementation

        protected override byte[] GetCommandObject()
        {
            // Low byte first, then high byte: index 300 becomes { 1, 21, 44, 1 }. An index of
            // 65536 or more makes the high byte exceed 255, and Convert.ToByte throws.
            return new byte[] { 1, 21, Convert.ToByte(this._index % 256), Convert.ToByte(this._index / 256) };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // Errors from CreateWorkListRecord are wrapped here with the raw reply and are
                // then caught and traced by Execute.
                this.Result = CreateWorkListRecord(commandResult);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        /// <summary>
        /// In the fixed part, each Validate call is given the label expected at an even index, and
        /// the value is read from the following odd index. Fields 8 to 43 are never read. This
        /// method catches nothing, so any exception from the NativeWrapper helpers reaches the
        /// caller, which decides whether it is fatal.
        /// </summary>
        public static WorkListRecord CreateWorkListRecord(string commandResult)
        {
            var items = commandResult.Split('\t');
            var workListRecord = new WorkListRecord();

            // 0
            NativeWrapper.Validate(items, 0, "Name");
            workListRecord.Name = NativeWrapper.ItemToString(items, 1);

            // 2
            NativeWrapper.Validate(items, 2, "Timestamp");
            workListRecord.Timestamp = NativeWrapper.ItemToDateTime(items, 3);

            // 4
            NativeWrapper.Validate(items, 4, "Identifier");
            workListRecord.Identifier = NativeWrapper.ItemToInt(items, 5);

            // 6
            NativeWrapper.Validate(items, 6, "n");
            workListRecord.Rotations = NativeWrapper.ItemToInt(items, 7);

            // 44
            NativeWrapper.Validate(items, 44, "Gl25");
            workListRecord.Glints25 = NativeWrapper.ItemToDouble(items, 45);

            // 46
            NativeWrapper.Validate(items, 46, "Gl45");
            workListRecord.Glints45 = NativeWrapper.ItemToDouble(items, 47);

            // 48
            NativeWrapper.Validate(items, 48, "Gl75");
            workListRecord.Glints75 = NativeWrapper.ItemToDouble(items, 49);

            // 50
            NativeWrapper.Validate(items, 50, "DC");
            workListRecord.DiffuseCoarseness = NativeWrapper.ItemToDouble(items, 51);

            // 52
            NativeWrapper.Validate(items, 52, "C");
            workListRecord.Coarseness = NativeWrapper.ItemToDouble(items, 53);

            // 54
            NativeWrapper.Validate(items, 54, "Spectra -15");
            // Each spectrum block is one label plus 31 values, 32 fields in all, which is why the
            // labels step by 32 from 54 to 214; the last spectral value is at index 245. Every
            // block is read with 0.01 passed as the factor.
            workListRecord.Reflections.Add(GeometryCode.GeoMin15, NativeWrapper.ItemsToReflectionArray(items, 55, 31, 0.01));

            // 86
            NativeWrapper.Validate(items, 86, "Spectra 15");
            workListRecord.Reflections.Add(GeometryCode.GeoPlus15, NativeWrapper.ItemsToReflectionArray(items, 87, 31, 0.01));

            // 118
            NativeWrapper.Validate(items, 118, "Spectra 25");
            workListRecord.Reflections.Add(GeometryCode.Geo25, NativeWrapper.ItemsToReflectionArray(items, 119, 31, 0.01));

            // 150
            NativeWrapper.Validate(items, 150, "Spectra 45");
            workListRecord.Reflections.Add(GeometryCode.Geo45, NativeWrapper.ItemsToReflectionArray(items, 151, 31, 0.01));

            // 182
            NativeWrapper.Validate(items, 182, "Spectra 75");
            workListRecord.Reflections.Add(GeometryCode.Geo75, NativeWrapper.ItemsToReflectionArray(items, 183, 31, 0.01));

            // 214
            NativeWrapper.Validate(items, 214, "Spectra 110");
            workListRecord.Reflections.Add(GeometryCode.Geo110, NativeWrapper.ItemsToReflectionArray(items, 215, 31, 0.01));

            // From here positions are no longer fixed. This label is searched for, and the next
            // labels are expected at consecutive pairs after it. If the search returns 246, COL is
            // checked at 248, pin sensitivity at 250 and temperature at 252.
            var currentPos = NativeWrapper.GetPosition(items, "QCal check CAM");
            NativeWrapper.Validate(items, currentPos, "QCal check CAM");
            workListRecord.QCalCheckCAM = NativeWrapper.ItemToDateTime(items, currentPos + 1);
            currentPos += 2;

            NativeWrapper.Validate(items, currentPos, "QCal check COL");
            workListRecord.QCalCheckCOL = NativeWrapper.ItemToDateTime(items, currentPos + 1);
            currentPos += 2;

            NativeWrapper.Validate(items, currentPos, "Pin sensitivity");
            workListRecord.PinCheckEnabled = NativeWrapper.ItemToBool(items, currentPos + 1);
            currentPos += 2;

            // Temperature is optional: when Check does not confirm the label, SurfaceTemperature
            // keeps its default and parsing continues.
            if (NativeWrapper.Check(items, currentPos, "Temperature C"))
            {
                workListRecord.SurfaceTemperature = NativeWrapper.ItemToDouble(items, currentPos + 1);
            }

            // The sparkle section is located by its own search, so its place does not depend on
            // whether the temperature pair was present. A result of zero or less is treated as
            // absent, and every field from here on is left at its default.
            currentPos = NativeWrapper.GetPosition(items, "Sparkle_Grade 15");
            if (currentPos > 0)
            {
                double sparkleValue;

                // The cursor advances by two only after a value is read, so a missing entry leaves
                // it where the following label is expected. If Grade 15 sits at 300 and Grade 45
                // is absent, Grade 75 is passed position 302.
                if (NativeWrapper.GetDoubleValue(items, "Sparkle_Grade 15", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingGrade15 = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Sparkle_Grade 45", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingGrade45 = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Sparkle_Grade 75", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingGrade75 = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Sparkle_area 15", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingArea15 = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Sparkle_area 45", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingArea45 = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Sparkle_area 75", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingArea75 = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Sparkle_int 15", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingIntensity15 = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Sparkle_int 45", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingIntensity45 = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Sparkle_int 75", currentPos, out sparkleValue))
                {
                    workListRecord.SparklingIntensity75 = sparkleValue;
                    currentPos += 2;
                }

                // The same sparkleValue variable also carries the Graininess, Fluoro and Int
                // Emission reads and is overwritten on each call.
                if (NativeWrapper.GetDoubleValue(items, "Graininess diffuse", currentPos, out sparkleValue))
                {
                    workListRecord.Graininess = sparkleValue;
                    currentPos += 2;
                }

                if (NativeWrapper.GetDoubleValue(items, "Fluoro", currentPos, out sparkleValue))
                {
                    workListRecord.Fluoro = sparkleValue;
                    currentPos += 2;
                }

                // Nothing is read after this field, so the cursor is not advanced.
                if (NativeWrapper.GetDoubleValue(items, "Int Emission", currentPos, out sparkleValue))
                {
                    workListRecord.IntEmission = sparkleValue;
                }
            }

            // PinsPressed is not read from the reply; it mirrors the pin sensitivity flag parsed
            // above.
            workListRecord.PinsPressed = workListRecord.PinCheckEnabled;

            return workListRecord;
        }

        #endregion
    }
}
