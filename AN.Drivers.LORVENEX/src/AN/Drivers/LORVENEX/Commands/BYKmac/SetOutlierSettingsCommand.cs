using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// Writes one of two fixed outlier tables while the instrument is in configuration mode. Result
    /// stays false unless the write completes without throwing.
    /// </summary>
    public sealed class SetOutlierSettingsCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region fields

        private readonly OutlierSettings _setting;

        #endregion

        #region implementation of Command

        public override string CommandDescription
        {
            get { return "Will configure the outlier settings on the device according to the CCIC or FACTORY settings."; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.OutlierSettings; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        /// <param name="settings"></param>
        public SetOutlierSettingsCommand(BYKConnection instrument, OutlierSettings settings)
            : base(instrument, 50)
        {
            _setting = settings;
        }

        public override void Execute()
        {
            int instrumentHandle = 0;
            // start timing
            var start = DateTime.Now.Ticks;
            try
            {
                Open(ref instrumentHandle);

                // begin configuration mode
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0x1F, 0x00, 0x53, 0x45, 0x52, 0x56, 0x49,
                                                                 0x43, 0x45, 0x21});


                // only the danger zone and outlier settings are different, so just abstract these two values out of the command
                switch (_setting)
                {
                    // The two tables share the leading 0x34, 0xff and the trailing bytes, and
                    // differ only in the values that follow the first two bytes.
                    case OutlierSettings.FACTORY:
                        // set to factory settings
                        NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0x34, 0xff, 0x3f, 0xb3,
                                                                    0x33, 0x33, 0x3f, 0xb3, 0x33, 0x33, 0x3f, 0x99,
                                                                    0x99, 0x9a, 0x3f, 0x4c, 0xcc, 0xcd, 0x3f, 0x00,
                                                                    0x00, 0x00, 0x3e, 0xcc, 0xcc, 0xcd});
                        break;
                    case OutlierSettings.CCIC:
                        NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0x34, 0xff, 0x40, 0xa0,
                                                                    0x00, 0x00, 0x40, 0xa0, 0x00, 0x00, 0x3f, 0xc0,
                                                                    0x00, 0x00, 0x3f, 0x4c, 0xcc, 0xcd, 0x3f, 0x00,
                                                                    0x00, 0x00, 0x3e, 0xcc, 0xcc, 0xcd});
                        break;
                    default:
                        // An unknown setting is wrapped as a BYKCommandExecutionException. The
                        // finally block still leaves configuration mode.
                        throw new NotImplementedException("OutlierSettings not implemented");
                }

                // everything went OK, the settings were written, so pass a true.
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
                // Configuration mode is left on every path, including failures, so the device is
                // not left in it. When Open failed, the handle is 0 and nothing is sent.
                if (instrumentHandle != 0)
                {
                    NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0x1F, 0x00, 0x43,
                                                             0x55, 0x53, 0x54, 0x4F, 0x4D, 0x21, 0x20});
                    Close(instrumentHandle);
                }

                // capture the executing time.
                Trace.WriteLine(String.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds));
            }
        }


        #region implementation of IResultCommand

        public bool Result { get; private set; }

        #endregion
    }
}
