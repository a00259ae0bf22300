/*
 * Sends a list of car-make entries to the instrument, one native message per entry, over a handle
 * opened for this call. Result is set once every entry has gone. Each reply gives the number of
 * free slots left, which is checked against the entries still to send, so the run stops as soon as
 * the device cannot take the rest. The handle is closed and the elapsed time traced whatever the
 * outcome.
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

    internal sealed class SendCarListCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region Fields
        private readonly string[] _carlist;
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
        /// A null or empty list is rejected here, so Execute can always read the first entry.
        /// </summary>
        public SendCarListCommand(BYKConnection instrument, string[] carlist) : base(instrument, 50)
        {
            if (carlist == null
               || carlist.Length == 0)
                throw new BYKCommandArgumentException(DriverCommand, "worklistItemCarmakes",
                   "List of worklist items carmakes was empty");

            _carlist = carlist;
        }

        public override void Execute()
        {
            // Cleared first so that a run which fails does not keep true from an earlier run.
            Result = false;
            int instrumentHandle = default(int);
            var t1 = DateTime.Now.Ticks;

            try
            {
                Open(ref instrumentHandle);

                int carlistSlots;
                string formatResult;

                // Each entry is forced to 20 characters and sent after a fixed one-character
                // prefix; the native call returns the device's free slot count.
                var itemName = CommandHelper.FillSpaces(_carlist[0], 20);

                carlistSlots = NativeWrapper.ExecuteAndHandleFormattedCommand(instrumentHandle,
                        "င" + itemName,
                        out formatResult);

                // The items still pending are compared against the slots left after each send;
                // with 5 items and 4 slots left after the first, the remaining 4 still fit.
                if (_carlist.Length - 1 > carlistSlots)
                {
                    throw new BYKCommandExecutionException(DriverCommand,
                       string.Format("Not enough free slots available on device, {0} slots left while trying to send {1}.",
                          carlistSlots, _carlist.Length));
                }

                for (var i = 1; i < _carlist.Length; i++)
                {
                    itemName = CommandHelper.FillSpaces(_carlist[i], 20);

                    carlistSlots = NativeWrapper.ExecuteAndHandleFormattedCommand(instrumentHandle,
                            "င" + itemName,
                            out formatResult);

                    // On the last entry nothing is pending, so this check passes unless the
                    // reported count is negative.
                    if (_carlist.Length - 1 - i > carlistSlots)
                    {
                        throw new BYKCommandExecutionException(DriverCommand,
                           string.Format("Not enough free slots available on device, {0} slots left while trying to send {1}.",
                              carlistSlots, _carlist.Length));
                    }
                }
                Result = true;
            }
            catch (BYKConnectionException)
            {
                // Connection failures reach the caller unchanged; any other exception is wrapped
                // below with the original as the inner exception.
                throw;
            }
            catch (Exception exception)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", exception);
            }
            finally
            {
                // Runs on success and failure alike, so the handle opened above is released and
                // the duration in seconds is traced.
                Close(instrumentHandle);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - t1).TotalSeconds));
            }
        }

        #region ICommandResult Members

        public bool Result { get; private set; }

        #endregion
    }
}
