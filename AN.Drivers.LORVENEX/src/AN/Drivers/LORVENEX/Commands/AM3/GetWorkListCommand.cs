/*
 * Downloads a worklist from the device over one opened handle. A first formatted request returns
 * the list header together with its first record and the record count. Follow-up requests then
 * fetch the remaining records, one per call. Each record's 93 reflectance values are split into
 * the 25, 45 and 110 geometry curves, optionally corrected through
 * BernsAndPeterson.CorrectToBYKmac, and stored with name, car make, timestamp and visual
 * coarseness in an AM3WorkListRecord.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetWorkListCommand : CustomExecutionCommand, ICommandWithResult<AM3WorkList>
    {
        /// <summary>
        /// Fixed at construction. When true, the curves from the device are stored without the
        /// correction step.
        /// </summary>
        private readonly bool _disableCorrection;

        public override string CommandDescription { get { return "Retrieves a worklist from the device."; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetWorklist; } }

        public GetWorkListCommand(BYKConnection instrument, bool disableCorrection = false)
            : base(instrument, 50)
        {
            _disableCorrection = disableCorrection;
        }

        public override void Execute()
        {
            const int maxRetryCount = 50;

            //Get results from the instrument
            var handle = 0;
            var sw = DateTime.Now.Ticks;
            try
            {
                this.Open(ref handle);

                //Get record count
                short recordCount = 0;
                // Stays null unless the first reply has an accepted field count. In that case the
                // follow-up loop is skipped and Result is set to null.
                AM3WorkList workList = null;
                //Execute the GetJobListInfoCommand
                var retVal = NativeWrapper.ExecuteFmtCommand(handle, new byte[] { 0x02, 0x10 }, maxRetryCount);
                var values = retVal.Split(new[] {'\t'});
                // Records are accepted only with 100 or 101 fields. Field 100 is read
                // only when present, so a 100-field reply yields just the first record.
                if (values.Length == 100 || values.Length == 101)
                {
                    // Header fields are stripped of spaces and quotes, so a name that contains
                    // spaces is stored joined: "My List" becomes "MyList".
                    var listName = values[0].Replace(" ", "").Replace("\"", "");
                    var name = values[1].Replace(" ", "").Replace("\"", "");
                    var date = values[2].Replace(" ", "").Replace("\"", "");
                    var time = values[3].Replace(" ", "").Replace("\"", "");
                    var carmake = values[97].Replace(" ", "").Replace("\"", "");
                    var msc = values[98].Replace(" ", "").Replace("\"", "");
                    var rc = values[99].Replace(" ", "").Replace("\"", "");

                    // The list is built from field 0 and the integer in field 99. A non-numeric
                    // field 99 throws, and the whole command fails with
                    // BYKCommandExecutionException.
                    workList = new AM3WorkList(listName, Convert.ToInt32(rc));

                    if (values.Length > 100)
                        recordCount = Convert.ToInt16(values[100]);
                    //Get spectrodata
                    var rdCol = CommandHelper.FilterReflectances(values, 4);
                    var r25 = new double[31];
                    var r45 = new double[31];
                    var r110 = new double[31];
                    Array.Copy(rdCol, 0, r25, 0, 31);
                    Array.Copy(rdCol, 31, r45, 0, 31);
                    Array.Copy(rdCol, 62, r110, 0, 31);

                    var reflectances = new Dictionary<GeometryCode, double[]>();
                    reflectances.Add(GeometryCode.Geo25, r25);
                    reflectances.Add(GeometryCode.Geo45, r45);
                    reflectances.Add(GeometryCode.Geo110, r110);

                    var bknReflectances = this._disableCorrection ? reflectances : BernsAndPeterson.CorrectToBYKmac(reflectances);

                    var wlr = new AM3WorkListRecord();
                    wlr.Timestamp = CommandHelper.StringToDate(date + " " + time);
                    // The first record is always numbered 1, and follow-up records take their
                    // numbers from the loop index.
                    wlr.WorkListRecordID = 1;
                    wlr.Name = name;
                    wlr.Carmake = carmake;
                    // -1 marks a missing or non-numeric coarseness field. Only a value that
                    // int.TryParse accepts replaces it.
                    wlr.VisualCoarseness = -1;
                    int coarseness;
                    if (!String.IsNullOrEmpty(msc) && int.TryParse(msc, out coarseness))
                    {
                        wlr.VisualCoarseness = Convert.ToInt32(msc);
                    }
                    wlr.Reflections.Add(GeometryCode.Geo25, bknReflectances[GeometryCode.Geo25]);
                    wlr.Reflections.Add(GeometryCode.Geo45, bknReflectances[GeometryCode.Geo45]);
                    wlr.Reflections.Add(GeometryCode.Geo110, bknReflectances[GeometryCode.Geo110]);

                    workList.Add(wlr);
                }

                // The follow-up requests are made only when the reported count exceeds the records
                // already in the list.
                if (workList != null && recordCount > workList.Count)
                {
                    // The loop starts at 1 because record 1 came with the header. For a
                    // recordCount of 3, it issues two follow-up requests and numbers their records
                    // 2 and 3.
                    for (var i = 1; i < recordCount; i++)
                    {
                        //Execute the GetJobListRecInfoCommand
                        retVal = NativeWrapper.ExecuteFmtCommand(handle, new byte[] { 0x03, 0x10 }, maxRetryCount);
                        values = retVal.Split(new[] { '\t' });
                        // A follow-up reply with any other field count is skipped without error.
                        // The list may then hold fewer records than reported, while the numbering
                        // still follows the loop index.
                        if (values.Length == 100 || values.Length == 101)
                        {
                            // Follow-up replies are read at the same field positions as the first
                            // record, but fields 0 and 99 are not used.
                            var name = values[1].Replace(" ", "").Replace("\"", "");
                            var date = values[2].Replace(" ", "").Replace("\"", "");
                            var time = values[3].Replace(" ", "").Replace("\"", "");
                            var carmake = values[97].Replace(" ", "").Replace("\"", "");
                            var msc = values[98].Replace(" ", "").Replace("\"", "");

                            //Get spectrodata
                            var rdCol = CommandHelper.FilterReflectances(values, 4);
                            var r25 = new double[31];
                            var r45 = new double[31];
                            var r110 = new double[31];
                            Array.Copy(rdCol, 0, r25, 0, 31);
                            Array.Copy(rdCol, 31, r45, 0, 31);
                            Array.Copy(rdCol, 62, r110, 0, 31);

                            var reflectances = new Dictionary<GeometryCode, double[]>();
                            reflectances.Add(GeometryCode.Geo25, r25);
                            reflectances.Add(GeometryCode.Geo45, r45);
                            reflectances.Add(GeometryCode.Geo110, r110);

                            var bknReflectances = this._disableCorrection ? reflectances : BernsAndPeterson.CorrectToBYKmac(reflectances);

                            var wlr = new AM3WorkListRecord();
                            wlr.Timestamp = CommandHelper.StringToDate(date + " " + time);
                            wlr.Name = name;
                            wlr.Carmake = carmake;
                            wlr.WorkListRecordID = (i + 1);
                            wlr.VisualCoarseness = -1;
                            int coarseness;
                            if (!String.IsNullOrEmpty(msc) && int.TryParse(msc, out coarseness))
                            {
                                wlr.VisualCoarseness = Convert.ToInt32(msc);
                            }
                            wlr.Reflections.Add(GeometryCode.Geo25, bknReflectances[GeometryCode.Geo25]);
                            wlr.Reflections.Add(GeometryCode.Geo45, bknReflectances[GeometryCode.Geo45]);
                            wlr.Reflections.Add(GeometryCode.Geo110, bknReflectances[GeometryCode.Geo110]);

                            workList.Add(wlr);
                        }
                    }
                }
                Result = workList;
                return;
            }
            catch (BYKConnectionException)
            {
                // BYKConnectionException is rethrown as it is. Any other exception is wrapped
                // together with this command's DriverCommand.
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(this.DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                // Called in every outcome, so the handle is passed to Close even when Open or a
                // request failed.
                this.Close(handle);
                Trace.WriteLine($"Command execution took: {new TimeSpan((DateTime.Now.Ticks - sw)).TotalSeconds} seconds");
            }
        }

        #region Implementation of ICommandWithResult<out AM3WorkList>

        public AM3WorkList Result { get; private set; }

        #endregion

    }
}
