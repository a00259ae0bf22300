/*
 * Sends a named worklist to the instrument, one native message per item, each carrying the
 * worklist name, the item name and its car make as fixed-width text. After every send, the reply
 * is read as the device's remaining free slots and compared with the items still to go; the run
 * aborts when they will not fit. Missing car makes are replaced by empty strings in the
 * constructor, so Execute can index both arrays in step. The native handle is opened and closed
 * within Execute.
 */
namespace AN.Drivers.LORVENEX.Commands.AM3
{
    #region Using Directives
    using System.Diagnostics;
    using System;
    using Base;
    using Drivers;
    using Enums;
    using Exceptions;
    #endregion

    internal sealed class SendWorklistCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region Fields
        private readonly string _worklistName;
        private readonly string[] _worklistItemNames;
        private readonly string[] _worklistItemCarmakes;
        #endregion

        #region Properties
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
        /// The name and the item list must be non-empty. A null or empty car-make array is replaced
        /// by one empty string per item, which later pads to 20 spaces. A non-empty car-make array
        /// must hold at least as many entries as there are names; otherwise Execute fails with an
        /// index error wrapped in BYKCommandExecutionException.
        /// </summary>
        public SendWorklistCommand(BYKConnection instrument, string worklistName, string[] worklistItemNames, string[] worklistItemCarmakes = null)
            : base(instrument, 50)
        {
            if (string.IsNullOrEmpty(worklistName))
                throw new BYKCommandArgumentException(DriverCommand, "worklistName",
                                                      "Worklist name was empty");

            if (worklistItemNames == null
                   || worklistItemNames.Length == 0)
                throw new BYKCommandArgumentException(DriverCommand, "worklistItemNames",
                   "List of worklist items names was empty");

            if (worklistItemCarmakes == null
               || worklistItemCarmakes.Length == 0)
            {
                worklistItemCarmakes = new string[worklistItemNames.Length];

                for (var i = 0; i < worklistItemCarmakes.Length; i++)
                {
                    worklistItemCarmakes[i] = string.Empty;
                }
            }

            _worklistName = worklistName;
            _worklistItemNames = worklistItemNames;
            _worklistItemCarmakes = worklistItemCarmakes;
        }

        public override void Execute()
        {
            // Cleared first so a failed run does not keep true from an earlier one.
            Result = false;
            int instrumentHandle = default(int);
            var t1 = DateTime.Now.Ticks;

            try
            {
                Open(ref instrumentHandle);

                int worklistSlots;
                string formatResult;

                // Fields are fixed width: the name is cut or padded to 8 characters, and the item
                // and car make to 20 each, so every message is a one-character prefix plus 48
                // characters; e.g. "WL1" becomes "WL1" followed by five spaces, and that same name
                // is repeated in every message.
                var worklistName = CommandHelper.FillSpaces(_worklistName, 8);
                var itemName = CommandHelper.FillSpaces(_worklistItemNames[0], 20);
                var carmake = CommandHelper.FillSpaces(_worklistItemCarmakes[0], 20);

                worklistSlots = NativeWrapper.ExecuteAndHandleFormattedCommand(instrumentHandle,
                        "က" + worklistName + itemName + carmake,
                        out formatResult);

                // As with the car list, the items still to send are compared against the slots
                // remaining after each send.
                if (_worklistItemNames.Length - 1 > worklistSlots)
                {
                    throw new BYKCommandExecutionException(DriverCommand,
                       string.Format("Not enough free slots available on device, {0} slots left while trying to send {1}.",
                          worklistSlots, _worklistItemNames.Length));
                }

                for (var i = 1; i < _worklistItemNames.Length; i++)
                {
                    itemName = CommandHelper.FillSpaces(_worklistItemNames[i], 20);
                    carmake = CommandHelper.FillSpaces(_worklistItemCarmakes[i], 20);

                    worklistSlots = NativeWrapper.ExecuteAndHandleFormattedCommand(instrumentHandle,
                            "က" + worklistName + itemName + carmake,
                            out formatResult);

                    // Same pending-versus-slots test as above, with one fewer item pending on each
                    // pass; on the last item it passes unless the reported count is negative.
                    if (_worklistItemNames.Length - 1 - i > worklistSlots)
                    {
                        throw new BYKCommandExecutionException(DriverCommand,
                           string.Format("Not enough free slots available on device, {0} slots left while trying to send {1}.",
                              worklistSlots, _worklistItemNames.Length));
                    }
                }
                Result = true;
            }
            catch (BYKConnectionException)
            {
                // Connection failures pass through unchanged; everything else is wrapped below
                // with the original as the inner exception.
                throw;
            }
            catch (Exception exception)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", exception);
            }
            finally
            {
                // Closes the handle and traces the elapsed seconds whether or not the send
                // succeeded.
                Close(instrumentHandle);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - t1).TotalSeconds));
            }
        }

        #region ICommandResult Members

        public bool Result { get; private set; }
        #endregion
    }
}
