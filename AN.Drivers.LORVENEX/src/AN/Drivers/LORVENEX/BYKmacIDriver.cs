using System;
using System.Collections.Generic;
using AN.Drivers.LORVENEX.Commands.BYKmac;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX
{
    /// <summary>
    /// Driver for instruments that report texture values in OEM mode. Every command method follows
    /// one pattern: raise the started event, execute, raise failed on any exception, then always
    /// raise finished and return the command's Result.
    /// </summary>
    public class BYKmacIDriver : BYKShared
    {
        /// <summary>
        /// Scans for instruments with supported catalog numbers.
        /// </summary>
        /// <param name="rescan">
        /// if set to <c>true</c> forces a rescan, not using cached values.</param>
        /// <returns>Returns the instruments.</returns>
        public override IEnumerable<BYKConnection> GetInstruments(bool rescan = false)
        {
            // Only these catalogue numbers are matched during a scan; a device whose number is not
            // listed here is never returned by this driver.
            var supportedCatalogNrs = new[] {7030, 7031, 7032, 7033, 7034, 7035, 7036, 7037, 7038, 7039, 7040, 7041};

            return ScanInstruments(supportedCatalogNrs, rescan);
        }

        /// <summary>
        /// A connection counts as valid for this driver only when the device reports the OEM
        /// operation mode.
        /// </summary>
        protected override bool IsValidOperationMode(BYKConnection connection)
        {
            return GetOperationMode(connection) == OperationMode.OEM;
        }

        #region Commands

        /// <summary>
        /// Gets the OEM texture values.
        /// </summary>
        /// <returns>BYKmacOEMTexture object with OEM texture values.</returns>
        public Info.BYKmacOEMTexture GetOEMTextureValues()
        {
            var getBYKmacOEMTextureCommand = new GetBYKmacOEMTextureCommand(CurrentConnection);

            // The started event is raised before execution so listeners can pair it with the
            // finished event that always follows.
            InvokeCommandExecutionStarted(getBYKmacOEMTextureCommand.DriverCommand);

            try
            {
                getBYKmacOEMTextureCommand.Execute();
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown, so callers never see them directly; they reach
                // listeners only through the failed event, and the method still returns Result.
                InvokeCommandExecutionFailed(ex);
            }

            // Finished is raised even after a failure, so every started event is matched by
            // exactly one finished event.
            InvokeCommandExecutionFinished();

            // After a failure this returns whatever Result holds once Execute has thrown, so
            // callers must check it rather than assume success.
            return getBYKmacOEMTextureCommand.Result;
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
            // The index is unsigned, so a negative index cannot be passed in.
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

            // When Execute throws, this returns whatever the count command's Result holds at that
            // point, which is not necessarily a real count.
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
        /// Deletes work list record (panel) by the index in worklist array.
        /// Replaced by DeleteWorkListRecordByIdentifier, issues with removing by index, this command is working but is not fast.
        /// </summary>
        /// <param name="index">The record index.</param>
        /// <returns>Returns <c>true</c> if records were removed, <c>false</c> otherwise.</returns>
        [Obsolete("Replaced by DeleteWorkListRecordByIdentifier, issues with removing by index, this command is working but is not fast.")]
        public bool DeleteWorkListRecordByIndex(int index)
        {
            // Builds the worklist command with an empty name instead of null, because the worklist
            // cannot be obtained when the name is null.
            var getWorkListCommand = new GetWorkListCommand(CurrentConnection, ""); //to obtain the work list, name must not be null
            var result = false;

            // The command object here is a composite of a fetch and a delete, so the enum value is
            // passed directly instead of being read from a command's DriverCommand.
            InvokeCommandExecutionStarted(DriverCommand.DeleteWorklistRecordByIndex);

            try
            {
                getWorkListCommand.Execute();
                // When the worklist is null, the index is negative or the index is past the end,
                // nothing is deleted and the method returns false without raising the failed
                // event.
                if (getWorkListCommand.Result != null && index >= 0 && getWorkListCommand.Result.Count > index)
                {
                    // The index is turned into the record's identifier, and deletion then goes
                    // through the identifier-based command; the identifier path is the only one
                    // that removes anything.
                    var workListRecord = getWorkListCommand.Result[index];

                    var deleteWorkListRecordByIdentifierCommand = new DeleteWorkListRecordsByIdentifierCommand(CurrentConnection, workListRecord.Identifier);

                    deleteWorkListRecordByIdentifierCommand.Execute();

                    result = deleteWorkListRecordByIdentifierCommand.Result;
                }
            }
            catch (Exception ex)
            {
                InvokeCommandExecutionFailed(ex);
            }

            InvokeCommandExecutionFinished();

            // Stays false when the fetch or the delete throws, because the assignment to result is
            // skipped.
            return result;
        }

        /// <summary>
        /// Sends the worklist, worklist will be available on master.
        /// </summary>
        /// <param name="worklistName">Name of the worklist to be available on master.</param>
        /// <param name="worklistItems">The worklist items (panel names).</param>
        /// <returns>Returns <c>true</c> if worklist was sent to master, <c>false</c> otherwise.</returns>
        public bool SendWorklist(string worklistName, string[] worklistItems)
        {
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

            return deleteAllWorkListRecordsCommand.Result;
        }

        #endregion
    }
}
