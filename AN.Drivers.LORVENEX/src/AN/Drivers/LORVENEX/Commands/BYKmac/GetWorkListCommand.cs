/*
 * Downloads a complete work list over one handle. Execute opens the connection and asks for the
 * number of records with the same request bytes as GetWorkListCountCommand. It creates an empty
 * WorkList tagged with the given name and the connection's serial number. It then fetches each
 * record by index and parses it with GetWorkListRecordCommand.CreateWorkListRecord. Unlike
 * GetWorkListRecordCommand.Execute, a failure on any record is not swallowed: it aborts the whole
 * download and is wrapped in BYKCommandExecutionException.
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
    public sealed class GetWorkListCommand : CustomExecutionCommand, ICommandWithResult<WorkList>
    {
        private readonly string _worklistName;

        #region ICommand Members

        public override string CommandDescription { get { return "Retrieves a complete joblist with its measured joblist records."; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetWorklist; } }

        public WorkList Result { get; private set; }

        #endregion ICommand Members

        public GetWorkListCommand(BYKConnection instrument, string worklistName)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
            this._worklistName = worklistName;
        }

        #region public methods

        public override void Execute()
        {
            var hndl = default(int);
            var startTicks = DateTime.Now.Ticks;

            try
            {
                this.Open(ref hndl);

                var count = Convert.ToInt32(NativeWrapper.ExecuteFmtCommand(hndl, new byte[] { 0, 21 }, 50));
                // Result is assigned before the loop, so after a failure it still holds the
                // records fetched so far; a count of 0 leaves it empty.
                this.Result = new WorkList(this._worklistName, this.InstrumentConnection.SerialNumber);

                for (var p = 0; p < count; p++)
                {
                    // The index is split into the low byte p % 256 and the high byte p / 256, so
                    // record 300 is requested as { 1, 21, 44, 1 }. From 65536 on, the high byte no
                    // longer fits and Convert.ToByte throws.
                    var jobListRecord = GetWorkListRecordCommand.CreateWorkListRecord(NativeWrapper.ExecuteFmtCommand(
                                                                                        hndl,
                                                                                        new byte[] { 1, 21, Convert.ToByte(p % 256), Convert.ToByte(p / 256) },
                                                                                        50));
                    this.Result.Add(jobListRecord);
                }
            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(
                    this.DriverCommand,
                    "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.",
                    ex);
            }
            finally
            {
                // Close and the timing trace run whether the loop completes or not.
                this.Close(hndl);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - startTicks).TotalSeconds));
            }
        }

        #endregion public methods
    }
}
