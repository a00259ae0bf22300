/*
 * Sends a named worklist over one opened connection: first the name, then each record as its own
 * formatted command. Every payload is a two-byte header, ASCII text and a closing zero byte, and
 * records also carry their index. Result stays false unless every command ran. Connection errors
 * pass through unchanged and others are wrapped. The handle is closed and the run time traced on
 * every path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// Send an worklist to the BYKmac
    /// </summary>
    public sealed class SendWorklistCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region fields

        /// <summary>
        /// Encoded as ASCII, so characters outside ASCII are sent as '?'.
        /// </summary>
        private readonly string _worklistName;
        /// <summary>
        /// Sent in array order; each array index becomes the record number.
        /// </summary>
        private readonly string[] _worklistRecords;

        #endregion

        #region implementation of Command

        public override string CommandDescription
        {
            get { return "Will send an empty worklist to the instrument."; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.SendWorklist; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        /// <param name="worklistName"></param>
        /// <param name="worklistItems"></param>
        public SendWorklistCommand(BYKConnection instrument, string worklistName, string[] worklistItems)
            : base(instrument, 50)
        {
            _worklistName = worklistName;
            _worklistRecords = worklistItems;
        }

        public override void Execute()
        {
            // set default result
            Result = false;

            int instrumentHandle = 0;
            // start timing
            var start = DateTime.Now.Ticks;
            try
            {
                Open(ref instrumentHandle);

                //  name worklist
                var worklistnamecmd = new List<byte>(new byte[] {18, 21});
                worklistnamecmd.AddRange(Encoding.ASCII.GetBytes(_worklistName));
                worklistnamecmd.Add(0);
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, worklistnamecmd.ToArray());

                for (int i = 0; i < _worklistRecords.Length; i++)
                {
                    var cmdWorkListRecord = new List<byte>(new byte[] {19, 21});
                    // Low byte first: record 300 is sent as 44, 1. Only indexes 0–65535 fit in
                    // these two bytes.
                    cmdWorkListRecord.AddRange(new[]{(byte)(i%256),(byte)(i/256)});
                    cmdWorkListRecord.AddRange(Encoding.ASCII.GetBytes(_worklistRecords[i]));
                    cmdWorkListRecord.Add(0);

                    NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, cmdWorkListRecord.ToArray());
                }

                // everything went OK, the worklist was sent, so pass a true.
                Result = true;
            }
            catch (BYKConnectionException)
            {
                // Connection failures keep their own type instead of being wrapped below.
                throw;
            }
            catch (Exception exception)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", exception);
            }
            finally
            {
                // Runs on success and failure alike, so the connection is released even when a
                // record fails midway.
                Close(instrumentHandle);

                // capture the executing time.
                Trace.WriteLine(String.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds));
            }
        }

        #region implementation of IResultCommand

        public bool Result { get; private set; }

        #endregion
    }
}
