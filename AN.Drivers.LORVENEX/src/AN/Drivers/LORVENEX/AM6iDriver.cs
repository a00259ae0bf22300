using System;
using System.Collections.Generic;
using AN.Drivers.LORVENEX.Commands.BYKmac;
using AN.Drivers.LORVENEX.Drivers;

namespace AN.Drivers.LORVENEX
{
    /// <summary>
    /// Driver for AM6i instruments. It uses the same started, execute, failed, finished pattern as
    /// the other drivers, and every failure is reported through events instead of being thrown.
    /// </summary>
    public class AM6iDriver : BYKShared
    {
        private readonly int[] _supportedCatalogNrs;
        /// <summary>
        /// Initializes a new instance of the <see cref="AM6iDriver"/> class.
        /// </summary>
        /// <param name="allowCatalogNr6340">if set to <c>true</c> allows support for catalog number 6340.</param>
        public AM6iDriver(bool allowCatalogNr6340 = false)
        {
            // Catalogue number 6340 is matched only when the caller opts in; by default the scan
            // covers three catalogue numbers.
            _supportedCatalogNrs = allowCatalogNr6340 ? new[] { 6330, 6363, 6362, 6340 } : new[] { 6330, 6362, 6363 };
        }

        /// <summary>
        /// Scans for instruments with supported catalog numbers.
        /// </summary>
        /// <param name="rescan">
        /// if set to <c>true</c> forces a rescan, not using cached values.</param>
        /// <returns>Returns the instruments.</returns>
        public override IEnumerable<BYKConnection> GetInstruments(bool rescan = false)
        {
            return ScanInstruments(_supportedCatalogNrs, rescan);
        }

        protected override bool IsValidOperationMode(BYKConnection connection)
        {
            // A connection is accepted only when the device reports the AM6i operation mode.
            return GetOperationMode(connection) == Enums.OperationMode.AM6i;
        }

        #region Commands

        /// <summary>
        /// Gets the FENBELIX texture values.
        /// </summary>
        /// <returns>BYKmacTexture object with texture values from AM6i.</returns>
        public Info.BYKmacTexture GetFENBELIXTextureValues()
        {
            // The texture command is executed against CurrentConnection as it stands at the time
            // of the call.
            var getBYKmacTextureCommand = new GetBYKmacTextureCommand(CurrentConnection);

            InvokeCommandExecutionStarted(getBYKmacTextureCommand.DriverCommand);

            try
            {
                getBYKmacTextureCommand.Execute();
            }
            catch (Exception ex)
            {
                // The exception is swallowed after it is reported, so the caller receives Result
                // even when the command failed.
                InvokeCommandExecutionFailed(ex);
            }

            // Finished is raised on both the success path and the failure path.
            InvokeCommandExecutionFinished();

            return getBYKmacTextureCommand.Result;
        }

        /// <summary>
        /// Gets the work list with specified name.
        /// </summary>
        /// <param name="name">The name of the worklist you want to retrieve.</param>
        /// <returns>Returns the worklist, if found.</returns>
        public Info.WorkList GetWorkList(string name)
        {
            var getWorkListCommand = new GetWorkListCommand(CurrentConnection, name);

            InvokeCommandExecutionStarted(getWorkListCommand.DriverCommand);

            try
            {
                getWorkListCommand.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }

            InvokeCommandExecutionFinished();

            return getWorkListCommand.Result;
        }

        /// <summary>
        /// Gets the work list record for the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>Returns the work list record if any.</returns>
        public Info.WorkListRecord GetWorkListRecord(uint index)
        {
            // Because the index is unsigned, a negative value cannot reach the command.
            var getWorkListRecordCommand = new GetWorkListRecordCommand(CurrentConnection, index);

            InvokeCommandExecutionStarted(getWorkListRecordCommand.DriverCommand);

            try
            {
                getWorkListRecordCommand.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }

            InvokeCommandExecutionFinished();

            return getWorkListRecordCommand.Result;
        }

        /// <summary>
        /// Gets the number of work list records.
        /// </summary>
        /// <returns></returns>
        public int GetWorkListRecordsCount()
        {
            var getWorkListCountCommand = new GetWorkListCountCommand(CurrentConnection);

            InvokeCommandExecutionStarted(getWorkListCountCommand.DriverCommand);

            try
            {
                getWorkListCountCommand.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }

            InvokeCommandExecutionFinished();

            return getWorkListCountCommand.Result;
        }

        /// <summary>
        /// Deletes work list records (panels) by the identifier.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>Returns <c>true</c> if records were removed, <c>false</c> otherwise.</returns>
        public bool DeleteWorkListRecordByIdentifier(int identifier)
        {
            var deleteWorkListRecordByIdentifierCommand = new DeleteWorkListRecordsByIdentifierCommand(CurrentConnection, identifier);

            InvokeCommandExecutionStarted(deleteWorkListRecordByIdentifierCommand.DriverCommand);

            try
            {
                deleteWorkListRecordByIdentifierCommand.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }

            InvokeCommandExecutionFinished();

            return deleteWorkListRecordByIdentifierCommand.Result;
        }

        /// <summary>
        /// Sends the worklist, worklist will be available on master.
        /// </summary>
        /// <param name="worklistName">Name of the worklist to be available on master.</param>
        /// <param name="worklistItems">The worklist items (panel names).</param>
        /// <returns>Returns <c>true</c> if worklist was sent to master, <c>false</c> otherwise.</returns>
        public bool SendWorklist(string worklistName, string[] worklistItems)
        {
            // The name and items are passed to the command unchanged; no checks are made on them
            // here.
            var sendWorklistCommand = new SendWorklistCommand(CurrentConnection, worklistName, worklistItems);

            InvokeCommandExecutionStarted(sendWorklistCommand.DriverCommand);

            try
            {
                sendWorklistCommand.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }

            InvokeCommandExecutionFinished();
            // Returns false or a partial Result when sending failed, and the cause is reported
            // only through the failed event.
            return sendWorklistCommand.Result;
        }

        /// <summary>
        /// Deletes all previously sent work lists.
        /// </summary>
        /// <returns>Returns <c>true</c> if records were removed, <c>false</c> otherwise.</returns>
        public bool DeleteAllWorkListRecords()
        {
            var deleteAllWorkListRecordsCommand = new DeleteAllWorkListRecordsCommand(CurrentConnection);

            InvokeCommandExecutionStarted(deleteAllWorkListRecordsCommand.DriverCommand);


            try
            {
                deleteAllWorkListRecordsCommand.Execute();
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }

            InvokeCommandExecutionFinished();
            // The caller must check the returned value, since any failure during the delete is
            // reported only through the event.
            return deleteAllWorkListRecordsCommand.Result;
        }

        #endregion
    }
}
