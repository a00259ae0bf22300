using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// Forces the device to do a QCAL
    /// 
    /// This is done because BYK decided NOT to expose the SetQCLFlags which will force the instrument to perform a qcal.
    /// Image taken 12 cycles after a QCAL triggers a QCAL.
    /// Forcing the next QCAL to be in 48 hours will force the device to do a qcal.
    /// </summary>
    public sealed class SetQcalFlagsCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region implementation of Command

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.SetQcalFlags; }
        }

        public override string CommandDescription
        {
            get { return "This command will set the QCAL flags on the device."; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        public SetQcalFlagsCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        public override void Execute()
        {
            int instrumentHandle = 0;
            // start timing
            var start = DateTime.Now.Ticks;
            try
            {
                Open(ref instrumentHandle);

                // get instrument date time
                var instrumentDateTime =
                    ToDateTime(NativeWrapper.ExecuteFmtCommand(instrumentHandle, new byte[] {0x1A, 0x00}));

                // add 2 days to our instrument dat time, because we want to fool the instrument to do a QCAL after 48 hours
                instrumentDateTime = instrumentDateTime.AddDays(2);

                // The date bytes use the same order as SetInstrumentDateTimeCommand: seconds,
                // minutes, hours, zero, day, month, year minus 2000.
                var cmd = new byte[]
                              {
                                0x0A, 0x01,
                                CommandHelper.convertToBCD(instrumentDateTime.Second), 

                                CommandHelper.convertToBCD(instrumentDateTime.Minute),
                                CommandHelper.convertToBCD(instrumentDateTime.Hour),
                                0x00,
                                CommandHelper.convertToBCD(instrumentDateTime.Day),
                                CommandHelper.convertToBCD(instrumentDateTime.Month),
                                CommandHelper.convertToBCD(instrumentDateTime.Year - 2000)
                              };

                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, cmd);

                // write the same date as the camera QCAL approval date
                cmd[0] = 0x9C;
                cmd[1] = 0x00;
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, cmd);

                // everything went OK, the QCAL flags were set, so pass a true.
                Result = true;
            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", exception);
            }
            finally
            {
                Close(instrumentHandle);

                // capture the executing time.
                Trace.WriteLine(String.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds));
            }
        }

        /// <summary>
        /// Reads fixed positions: day at 0, month at 3, two-digit year at 6, hour at 9, minute at
        /// 12, second at 15. For example, "15.03.24 10:20:30" gives 2024-03-15 10:20:30. Separator
        /// characters are not checked. A shorter string throws ArgumentOutOfRangeException.
        /// </summary>
        private DateTime ToDateTime(string commandResult)
        {
            // skip a leading double quote
            int offset = commandResult.StartsWith("\"") ? 1 : 0;
            var year = Convert.ToInt32("20" + commandResult.Substring(6+offset,2));
            var month = Convert.ToInt32(commandResult.Substring(3+offset, 2));
            var day = Convert.ToInt32(commandResult.Substring(0+offset, 2));
            var hour = Convert.ToInt32(commandResult.Substring(9+offset, 2));
            var minute = Convert.ToInt32(commandResult.Substring(12+offset, 2));
            var second = Convert.ToInt32(commandResult.Substring(15+offset, 2));
            return new DateTime(year, month, day, hour, minute, second);
        }

        #region implementation of IResultCommand

        public bool Result { get; private set; }

        #endregion
    }
}
